/*
 * Runs a nine-throw ball toss. A coroutine polls every quarter second to see the player pick up
 * and release the ball, then scores each settled throw against the nearest unscored flag by ground
 * distance. The average distance is shown, and lower is better. After nine throws it rates the
 * result, saves the lowest average under "vr2_score" and waits for button 0 to reset and restart
 * the watcher.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Rewired;

[Serializable]
public class NinesGameManager : MonoBehaviour {

	public Transform[] Flags;
	public Transform NinesBall;
	public Text ScoreText;
	public AudioClip VRApplause;

	public Transform NinesBallSpawn;

	private Transform _transform;
	private GameDataManager gameDataManager;
	private PlayerManager playerManager;
	private Transform player;

	private Rigidbody ninesBallRigidbody;
	private Vector3 ninesBallStartPosition;
	private AudioSource ninesAudio;
	/// <summary>
	/// Filled in Flags order in Awake, so index i holds the text under Flags[i].
	/// </summary>
	private List<Text> ninesPoleText = new List<Text>();
	private Collider ballCollider;
	private float highScore;
	private Player replayer;

	private int flagNum = -1;
	/// <summary>
	/// Has one slot per flag, so Flags is expected to hold at most nine entries; true means that
	/// flag has already received a throw.
	/// </summary>
	private bool[] flagScored = new bool[9];
	private List<float> distances = new List<float> ();

	public virtual void Awake()
	{
		_transform = transform;

		replayer = ReInput.players.GetPlayer(0);

		player = (Transform) GameObject.FindWithTag ("Player").GetComponent (typeof(Transform));
		playerManager = (PlayerManager)player.GetComponent (typeof(PlayerManager));

		ninesBallRigidbody = (Rigidbody)NinesBall.GetComponent (typeof(Rigidbody));
		ninesBallStartPosition = NinesBallSpawn.position;

		gameDataManager = GameDataManager.GetInstance ();

		foreach (Transform flag in Flags) {
			Text scoreText = (Text)flag.GetComponentInChildren (typeof(Text));
			scoreText.text = string.Empty;
			ninesPoleText.Add (scoreText);
		}

		AudioManager audioManager = AudioManager.GetInstance ();
		ninesAudio = audioManager.AddAudioSource (_transform.gameObject, LowPassFilterLayer.Default, "_nines");
		ninesAudio.clip = VRApplause;
	}

	// Use this for initialization
	public virtual void Start()
	{
		ScoreText.text = "<color=yellow>Instructions</color>: Throw the ball as close to each pole as possible.\n0 of 9 throws completed.";
		ScoreText.text += "\nHold [<color=orange>E</color>] to exit.";

		highScore = gameDataManager.GetPlayerData ("vr2_score", (float)0);

		this.NinesBall.position = ninesBallStartPosition;

		StartCoroutine (WatchNinesBall());
	}

	public Vector3 GetFlatPosition(Vector3 v)
	{
		return new Vector3 (v.x, (float)0, v.z);
	}

	public void IncrementFlagPole()
	{
		foreach (Transform flag in Flags) {
			flag.gameObject.SetActive (false);
		}
		// Hides every flag, then shows only the next one; because flagNum starts at -1, the first
		// call shows Flags[0].
		flagNum++;
		Flags [flagNum].gameObject.SetActive (true);
	}

	public int FindClosestFlagPole()
	{
		// Squared distances are compared, so a flag farther than about 3162 units (the square root
		// of 1e7) from the ball is never picked.
		float bestScore = 1e+07f;
		int bestIndex = -1;
		int i = 0;
		foreach (Transform flag in Flags) {
			if (!flagScored [i]) {
				if ((flag.position - NinesBall.position).sqrMagnitude < bestScore) {
					bestScore = (flag.position - NinesBall.position).sqrMagnitude;
					bestIndex = i;
				}
			}
			i++;
		}
		// Marking the winner keeps any flag from being scored twice; with nine flags, the
		// nine-throw limit leaves an unscored flag for every call.
		flagScored [bestIndex] = true;
		return bestIndex;
	}

	public IEnumerator WatchNinesBall()
	{
		// True from the moment the ball is seen as the player's examine object until its throw is
		// scored.
		bool hasBall = false;
		while (true) {
			if (!hasBall && playerManager.HasExamineObject()) {
				// see if the ball is in the player's hand
				if (playerManager.CompareExamineObject (this.NinesBall)) {
					hasBall = true;
				}
			}else if (hasBall && !playerManager.HasExamineObject()) {
				// only score the throw when:
				// The ball is slow enough
				// The ball is no longer above it's starting position
				if ( this.NinesBall.position.y < ninesBallStartPosition.y &&
					ninesBallRigidbody.velocity.sqrMagnitude < 0.25f &&
					ninesBallRigidbody.angularVelocity.sqrMagnitude  < 0.25f
					) {

					// Rechecked every 0.25 s until the ball is below its spawn height with speed
					// under 0.5 (squared 0.25); until then hasBall stays true.
					flagNum = FindClosestFlagPole();
					// Flattening both points ignores height, so only ground distance counts; a
					// throw under 7 units triggers applause.
					float distance = Vector3.Distance (GetFlatPosition(this.NinesBall.position), GetFlatPosition(Flags[flagNum].position));
					if (distance < 7f) {
						ninesAudio.Play ();
					}
					distances.Add (distance);
					ninesPoleText [flagNum].text = distance.ToString ("f2");

					// Example: throws of 2.5, 4.0 and 6.5 give an average of 4.33; distances is
					// never empty here because a distance was just added.
					float avg = GetAverageScore ();
					if (distances.Count < 9) {
						ScoreText.text = "Avg Score: " + avg.ToString ("f2") + "\n" + distances.Count + " of 9 throws completed.";
						if (highScore > 0) {
							ScoreText.text += "\nBest Score: " + highScore.ToString ("f2");		
						}
						ScoreText.text += "\n<color=yellow>Instructions</color>: Hold [<color=orange>E</color>] to exit.";
						StartCoroutine (ResetBall ());
					}else{
						ScoreText.text = "Final Score: " + avg.ToString ("f2");

						if (avg < 3f) {
							ScoreText.text += "\nNo one is this good.  You must have cheated! :)";
							ninesAudio.Play ();
						} else if (avg < 7f) {
							ScoreText.text += "\nExcellent display of skill!";
							ninesAudio.Play ();
						} else if (avg < 12f) {
							ScoreText.text += "\nVery Good display of being above average!";
						} else if (avg < 16f) {
							ScoreText.text += "\nNot Bad!  You must be distracted.";
						} else {
							ScoreText.text += "\nIt's only a game. :(";
						}

						// A stored 0 means no score has been saved yet, since Start reads 0 as the
						// default; otherwise only a lower average replaces it.
						if (avg < this.highScore || Mathf.Approximately (this.highScore, (float)0)) {
							this.gameDataManager.SetPlayerData ("vr2_score", avg);
							this.highScore = avg;
						}

						if (highScore > 0) {
							ScoreText.text += "\nBest Score: " + highScore.ToString ("f2");		
						}
						ScoreText.text += "\n<color=yellow>Instructions</color>: Press [<color=orange>Tab</color>] to play again. Hold [<color=orange>E</color>] to exit.";

						// Leaving the loop ends watching and hands control to WaitToRestart.
						break;
					}
					hasBall = false;
				}
			}
			yield return new WaitForSeconds (0.25f);
		}
		StartCoroutine (WaitToRestart ());
	}

	public IEnumerator WaitToRestart()
	{
		while (true) {
			if (replayer.GetButtonDown(0)) {
				ResetGame();
				break;
			}
			yield return null;
		}
	}
		
	public void ResetGame()
	{
		ScoreText.text = "<color=yellow>Instructions</color>: Throw the ball as close to each pole as possible.\n0 of 9 throws completed.";
		ScoreText.text += "\nHold [<color=orange>E</color>] to exit.";
		// A fresh array clears which flags were scored, and flagNum returns to -1.
		flagScored = new bool[9];
		flagNum = -1;
		distances.Clear ();

		foreach (Transform flag in Flags) {
			Text scoreText = (Text)flag.GetComponentInChildren (typeof(Text));
			scoreText.text = string.Empty;
		}
		this.NinesBall.position = ninesBallStartPosition;

		// Both coroutines restart here because the previous WatchNinesBall exited its loop after
		// the ninth throw.
		StartCoroutine (ResetBall ());
		StartCoroutine (WatchNinesBall());
	}

	public IEnumerator ResetBall()
	{
		// The ball is moved and its velocities are zeroed only after reactivation, so it starts
		// the next throw at rest at the spawn point.
		NinesBall.gameObject.SetActive (false);
		yield return new WaitForSeconds (0.25f);
		NinesBall.gameObject.SetActive (true);
		this.NinesBall.position = ninesBallStartPosition;
		ninesBallRigidbody.velocity = Vector3.zero;
		ninesBallRigidbody.angularVelocity = Vector3.zero;
	}

	public float GetAverageScore()
	{
		float score = 0;
		foreach (float d in distances) {
			score += d;
		}
		// Plain mean of all recorded distances; with no distances this is 0/0, which yields NaN.
		return score / distances.Count;
	}

	public virtual void Main()
	{
		
	}
}
