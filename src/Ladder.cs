/*
 * Attaches the tagged player to a ladder that runs between the child transforms TopPosition and
 * BottomPosition. ActivateLadder switches climbing on, and Update then starts MovePlayerToPosition
 * once, which makes the rigidbody kinematic, freezes the keyboard and eases the player to the
 * nearer end. After that, Update moves the player along the ladder with input, plays a footstep
 * each step interval and asks DoReleasePlayer whether to let go. A release starts AddPlayerForce
 * and calls ExitLadder. The flags isClimbing, isPlayerInPosition, isMovingPlayer and
 * isAddingPlayerForce are shared between Update and the coroutines so that each phase starts only
 * once.
 */
using Rewired;
using System;
using System.Collections;
using System.Text;
using UnityEngine;

[System.Serializable]
public class Ladder : MonoBehaviour
{
	/// <summary>
	/// Target speed in world units per second; ladderSpeed eases toward it, or toward 1.5 times it
	/// while button 12 is held.
	/// </summary>
	public float LadderClimbSpeed = 0.699999988f;

	public float TopReleaseForce = 10f;

	/// <summary>
	/// Seconds taken by MovePlayerToPosition to ease the player onto the ladder.
	/// </summary>
	public float InLadderPositionDuration = 1f;

	[Tooltip("How long it takes for each step to take place")]
	public float DurationPerStep = 0.5f;

	[Tooltip("If the player is climbing up, should they disembark automatically if in the bottom position. For ladders high up on rock faces, make this false")]
	public bool AutoExitOnTop = true;

	[Tooltip("The amount of force to add at the top of the ladder when exiting")]
	public float AutoExitOnTopModifier = 100f;

	[Tooltip("If the player is climbing down, should they disembark automatically if in the bottom position. For ladders high up on rock faces, make this false")]
	public bool AutoExitOnBottom = true;

	private UnityEngine.Transform _transform;

	private UnityEngine.Transform topPosition;

	private UnityEngine.Transform bottomPosition;

	private UnityEngine.Transform player;

	private PlayerManager playerManager;

	private Rewired.Player replayer;

	private PhysicsFPSWalker physicsFPSWalker;

	private PlayerHelmet playerHelmet;

	private PlayerAudio playerAudio;

	private PlayerVocalAudio playerVocalAudio;

	private PlayerUI playerUI;

	/// <summary>
	/// Time since the last step; every time it passes DurationPerStep, ladderSpeed drops back to 0.
	/// </summary>
	private float counter;

	private bool isMoving;

	/// <summary>
	/// Adds up only the time spent moving, and is reset only by MovePlayerToPosition; automatic
	/// exits need it to pass 1 second.
	/// </summary>
	private float isMovingCounter;

	private bool isClimbing;

	private bool isAddingPlayerForce;

	private bool isPlayerInPosition;

	private bool isMovingPlayer;

	private float ladderSpeed;

	public virtual void Awake()
	{
		_transform = transform;
		// FindWithTag returns null when no object has the Player tag, so this line throws in that
		// case.
		player = (UnityEngine.Transform)UnityEngine.GameObject.FindWithTag("Player").GetComponent(typeof(UnityEngine.Transform));
		playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
		playerHelmet = playerManager.GetPlayerHelmet();
		playerAudio = playerManager.GetPlayerAudio();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		playerUI = playerManager.GetPlayerUI();
		replayer = ReInput.players.GetPlayer(0);
		// The ladder needs direct children named TopPosition and BottomPosition; Find returns null
		// without them and the cast call throws.
		topPosition = (UnityEngine.Transform)((UnityEngine.Component)_transform.Find("TopPosition")).GetComponent(typeof(UnityEngine.Transform));
		bottomPosition = (UnityEngine.Transform)((UnityEngine.Component)_transform.Find("BottomPosition")).GetComponent(typeof(UnityEngine.Transform));
	}

	public virtual UnityEngine.Transform GetClosestPlayerPosition()
	{
		float sqrMagnitude = (player.position - topPosition.position).sqrMagnitude;
		float sqrMagnitude2 = (player.position - bottomPosition.position).sqrMagnitude;
		// Uses squared distances, so no square root is needed. A tie goes to the bottom: with 4
		// and 4, the `<` test fails and bottomPosition is returned.
		return (!(sqrMagnitude < sqrMagnitude2)) ? bottomPosition : topPosition;
	}

	public virtual IEnumerator Activate()
	{
		ActivateLadder();
		yield return null;
	}

	public virtual void ActivateLadder()
	{
		// This is a toggle, so activating the ladder again while climbing releases the player
		// through ExitLadder's cleanup and restores physics.
		if (isClimbing)
		{
			ExitLadder();
			physicsFPSWalker.GetRigidbody().isKinematic = false;
			isPlayerInPosition = false;
			return;
		}
		// isClimbing is false at this point, so this always sets it to true and leaves
		// isPlayerInPosition false, which makes Update start MovePlayerToPosition on the next
		// frame.
		isClimbing = !isClimbing;
		isPlayerInPosition = false;
	}

	public virtual void Update()
	{
		if (!isClimbing)
		{
			return;
		}
		if (isPlayerInPosition)
		{
			if (replayer.GetButton(12))
			{
				// Lerp with t = deltaTime closes about a sixtieth of the gap per frame at 60 fps.
				// From 0, after 0.5 s the speed is about 0.4 × 0.7 ≈ 0.28, and then the step reset
				// brings it back to 0.
				ladderSpeed = Mathf.Lerp(ladderSpeed, LadderClimbSpeed * 1.5f, Time.deltaTime);
			}
			else
			{
				ladderSpeed = Mathf.Lerp(ladderSpeed, LadderClimbSpeed, Time.deltaTime);
			}
			counter += Time.deltaTime;
			if (replayer.GetButton(2))
			{
				// MoveTowards stops exactly on the end position, so holding the button cannot
				// carry the player past either end.
				player.position = Vector3.MoveTowards(player.position, topPosition.position, Time.deltaTime * ladderSpeed);
				physicsFPSWalker.SetClimbingLadder(true);
				isMoving = true;
			}
			else if (replayer.GetNegativeButton(2))
			{
				player.position = Vector3.MoveTowards(player.position, bottomPosition.position, Time.deltaTime * ladderSpeed);
				physicsFPSWalker.SetClimbingLadder(true);
				isMoving = true;
			}
			else
			{
				physicsFPSWalker.SetClimbingLadder(false);
				isMoving = false;
			}
			if (isMoving)
			{
				isMovingCounter += Time.deltaTime;
			}
			if (counter > DurationPerStep)
			{
				ladderSpeed = 0f;
				counter = 0f;
				if (isMoving)
				{
					playerAudio.SetCustomColliderName("Ladder");
					playerAudio.PlayFootstep();
				}
			}
			UnityEngine.Transform closestPlayerPosition = GetClosestPlayerPosition();
			// This is the same condition DoReleasePlayer uses for an automatic exit: moving for
			// more than 1 s and close to the nearer end.
			bool flag = isMovingCounter > 1f && isMoving && IsCloseEnough(player.position, closestPlayerPosition.position);
			if (flag || replayer.GetButtonDown(10))
			{
				// Button 1 is tested only on frames when the automatic-exit condition holds or
				// button 10 was just pressed, so the door is opened only when leaving.
				if (replayer.GetButtonDown(1) && playerUI.HasItemSlotActions() && playerUI.GetItemSlotActions().Length == 1)
				{
					physicsFPSWalker.SetClimbingLadder(false);
					if (playerUI.GetItemSlotActions()[0].GetUIAction() == UIAction.Open)
					{
						if (playerManager.GetDisplayKeyOption() != null && playerManager.GetDisplayKeyOption().GetStandardDoor())
						{
							StartCoroutine(playerManager.GetDisplayKeyOption().GetStandardDoor().Activate());
						}
					}
				}
			}
			// The isAddingPlayerForce guard keeps a second force coroutine from starting while one
			// is still waiting for its frame.
			if (DoReleasePlayer(closestPlayerPosition) && !isAddingPlayerForce)
			{
				StartCoroutine(AddPlayerForce(closestPlayerPosition.position));
				ExitLadder();
			}
		}
		else if (!isMovingPlayer)
		{
			StartCoroutine(MovePlayerToPosition());
		}
	}

	public virtual IEnumerator AddPlayerForce(Vector3 endPos)
	{
		isAddingPlayerForce = true;
		physicsFPSWalker.GetRigidbody().isKinematic = false;
		yield return null;
		// The upward part is scaled by AutoExitOnTopModifier before TopReleaseForce is applied.
		// With the defaults the impulse is forward*10 + up*1000, and it is applied only when the
		// player is at the top of the ladder.
		if (IsCloseEnough(player.position, topPosition.position))
		{
			// The yield above lets the rigidbody become non-kinematic before the impulse is
			// applied.
			physicsFPSWalker.GetRigidbody().AddForce((player.forward + Vector3.up * AutoExitOnTopModifier) * TopReleaseForce, ForceMode.Impulse);
		}
		isAddingPlayerForce = false;
	}

	public virtual bool DoReleasePlayer(UnityEngine.Transform endPos)
	{
		// If the single UI action is Use and it targets a different ladder, the player leaves this
		// one with no push, and false keeps Update from starting AddPlayerForce.
		if (replayer.GetButtonDown(1) && playerUI.HasItemSlotActions() && playerUI.GetItemSlotActions().Length == 1 && playerUI.GetItemSlotActions()[0].GetUIAction() == UIAction.Use && playerManager.GetDisplayKeyOption() != null && playerManager.GetDisplayKeyOption().HasLadder() && playerManager.GetDisplayKeyOption().GetLadder() != this)
		{
			playerVocalAudio.SetLanding();
			ExitLadder();
			return false;
		}
		bool flag2 = isMovingCounter > 1f;
		if (flag2)
		{
			flag2 = isMoving;
		}
		if (flag2)
		{
			flag2 = IsCloseEnough(player.position, endPos.position);
		}
		if (flag2)
		{
			// endPos is the nearest end, so these checks pick the top or bottom case, and each can
			// be turned off by its Inspector flag.
			if (AutoExitOnTop && IsCloseEnough(topPosition.position, endPos.position))
			{
				return true;
			}
			if (AutoExitOnBottom && IsCloseEnough(bottomPosition.position, endPos.position))
			{
				return true;
			}
		}
		// Without an automatic exit, the player leaves only when button 10 is pressed this frame.
		return replayer.GetButtonDown(10);
	}

	public virtual IEnumerator MovePlayerToPosition()
	{
		isMovingPlayer = true;
		counter = 0f;
		isMovingCounter = 0f;
		isMoving = false;
		ladderSpeed = LadderClimbSpeed;
		if (!physicsFPSWalker.IsGrounded())
		{
			playerAudio.PlayJumpGrabMetalSound();
		}
		playerManager.FreezeKeyboard();
		physicsFPSWalker.GetRigidbody().isKinematic = true;
		StringBuilder stringBuilder = new StringBuilder();
		// Builds the helmet hint from the descriptions of input 2, which moves the player along
		// the ladder, and input 10, which releases.
		stringBuilder.Append(InputHandler.GetInputTypeDescription(2).ToString());
		stringBuilder.Append(" Up/Down ");
		stringBuilder.Append(InputHandler.GetInputTypeDescription(10).ToString());
		stringBuilder.Append(" Off");
		playerHelmet.ReleaseHelmetInstructions();
		playerHelmet.HoldHelmetInstructions(stringBuilder.ToString());
		playerVocalAudio.PlayVocalAudioType(PlayerVocalAudioType.ThrowBreath);
		UnityEngine.Transform bestPos = GetClosestPlayerPosition();
		float duration = InLadderPositionDuration;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0f;
		Vector3 start = player.position;
		Vector3 end = bestPos.position;
		// If the duration is zero or negative, the loop never runs and the player is not moved.
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Smootherstep 6t⁵−15t⁴+10t³ gives ease-in and ease-out: t = 0.25 gives about 0.104,
			// and t = 0.5 gives 0.5. On the last frame t can go past 1, and Vector3.Lerp clamps it
			// to the end.
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			player.position = Vector3.Lerp(start, end, amount);
			yield return null;
		}
		counter = 0f;
		// Starting from 0 makes climbing speed build up from rest.
		ladderSpeed = 0f;
		isPlayerInPosition = true;
		isMovingPlayer = false;
	}

	public virtual void ExitLadder()
	{
		// The rigidbody's kinematic flag is left unchanged here; ActivateLadder and AddPlayerForce
		// clear it themselves.
		playerAudio.SetCustomColliderName(null);
		physicsFPSWalker.SetClimbingLadder(false);
		playerManager.UnfreezeKeyboard();
		playerHelmet.ReleaseHelmetInstructions();
		isClimbing = false;
	}

	public virtual bool IsCloseEnough(Vector3 v1, Vector3 v2)
	{
		// Each axis matches if the values are equal after rounding to one decimal, or else after
		// rounding to a whole number. For example, 2.04 and 2.46 give 2.0 and 2.5, which differ,
		// but both round to 2, so they match. 2.4 and 2.6 match at neither level. Math.Round uses
		// round-half-to-even.
		bool flag = Math.Round(v1.x, 1) == Math.Round(v2.x, 1);
		bool flag2 = Math.Round(v1.y, 1) == Math.Round(v2.y, 1);
		bool flag3 = Math.Round(v1.z, 1) == Math.Round(v2.z, 1);
		if (!flag)
		{
			flag = Math.Round(v1.x) == Math.Round(v2.x);
		}
		if (!flag2)
		{
			flag2 = Math.Round(v1.y) == Math.Round(v2.y);
		}
		if (!flag3)
		{
			flag3 = Math.Round(v1.z) == Math.Round(v2.z);
		}
		return flag && flag2 && flag3;
	}

	public virtual void Main()
	{
	}
}
