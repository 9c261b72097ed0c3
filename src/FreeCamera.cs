/*
 * Cheat fly mode: while Enabled is set, Shift+0 toggles free flight. Flight brings the player
 * camera to the front, makes the physics walker kinematic, stops headbob and hides menu, subtitle
 * and task text. While flying, Update moves the player transform along the camera's forward and
 * right axes from Rewired input. Disable restores the camera, walker, reticule and headbob
 * settings but leaves the hidden text hidden.
 */
using UnityEngine;
using Rewired;

[System.Serializable]
public class FreeCamera : MonoBehaviour {
	public float lookSpeed = 15f;
	public float moveSpeed = 15f;
	public float rotationX = 0F;
	public float rotationY = 0F;
	public bool Enabled = false;
	
	private bool isEnabled = false;
	private Camera cam;
	private Transform camTransform;
	private Transform player;
	private PlayerManager playerManager;
	private PhysicsFPSWalker physicsFPSWalker;
	private Headbob headbob;
	private MenuUIHandler menuUIHandler;
	private RoboticVoice roboticVoice;
	private PlayerVocalAudio playerVocalAudio;
	private GameTask gameTask;
	private Player replayer;
	
	// Use this for initialization
	public virtual void Awake () {
		// We're trying to 'fly' the player around as if the camera isn't restricted by gravity, etc. like PlayerControl is.through PhysicsFPSWalker
		player = (Transform)GameObject.FindWithTag ("Player").GetComponent (typeof(Transform));
		playerManager = (PlayerManager)player.GetComponent (typeof(PlayerManager));
		camTransform = (Transform)player.Find ("Neck/PlayerCamera").GetComponent (typeof(Transform));
		cam = (Camera)playerManager.GetPlayerGameCamera ();
		headbob = (Headbob)playerManager.GetHeadbob ();
		menuUIHandler = (MenuUIHandler)playerManager.GetMenuUIHandler ();
		playerVocalAudio = (PlayerVocalAudio)playerManager.GetPlayerVocalAudio ();
		GameDataManager gameDataManager = GameDataManager.GetInstance ();
		gameTask = (GameTask)gameDataManager.GetTransform ().GetComponent (typeof(GameTask));
		GameObject playerDataManager = GameObject.FindWithTag ("PlayerDataManager");
		roboticVoice = (RoboticVoice)playerDataManager.GetComponent (typeof(RoboticVoice));
		physicsFPSWalker = (PhysicsFPSWalker)playerManager.GetPhysicsFPSWalker ();
		
		replayer = ReInput.players.GetPlayer (0);
	}

	float lastDepth;
	private float mod;
    public virtual void Enable() {
		this.isEnabled = true;
		// Stored so Disable can put the depth back. Calling Disable without an earlier Enable sets
		// the depth to 0.
		this.lastDepth = this.cam.depth;
		this.cam.depth = 1000;//bring to front
		this.playerManager.SetBypassReticules (true);
		this.physicsFPSWalker.SetIsKinematic (true);
		this.headbob.SetDoHeadbob (false);
		
		// Make sure other text stuff is hidden
		if (this.menuUIHandler && this.menuUIHandler.IsMenuActive ())
			this.menuUIHandler.HideMenu ();
		if (this.roboticVoice && this.roboticVoice.HasSubtitles ())
			this.roboticVoice.HideSubtitles ();
		if (this.playerVocalAudio && this.playerVocalAudio.HasSubtitles ())
			this.playerVocalAudio.HideSubtitles ();
		if (this.gameTask) {
			this.gameTask.HideProgressText ();
			this.gameTask.HideCurrentPuzzleClue ();
		}
	}

	public virtual void Disable() {
		this.isEnabled = false;
		this.cam.depth = this.lastDepth;
		this.playerManager.SetBypassReticules (false);
		this.physicsFPSWalker.SetIsKinematic (false);
		this.headbob.SetDoHeadbob (true);
	}

	// Only allows changes if Enabled from game perspective (edit mode) and enabled in game (cheat on)
	public virtual void Update () {
		if (Enabled) {
			if(Input.GetKeyDown(KeyCode.Alpha0) && Input.GetKey(KeyCode.LeftShift)) { // CHEAT: Toggle free-flying (Shift-0)
				if(isEnabled)
					Disable();
				else
					Enable();
			}
			
			if(isEnabled) {
				// Holding Rewired button action 12 multiplies speed by 6.5.
				if (replayer.GetButton(12)) {
					mod = 6.5f;
				} else {
					mod = 1f;
				}
				
				// Axis 2 moves along the camera's facing and axis 3 moves sideways. The step isn't
				// scaled by deltaTime, so it applies once per frame: moveSpeed 15 at full axis
				// moves 15 units a frame, or 97.5 with the boost.
				Vector3 movement = this.camTransform.forward * this.moveSpeed * this.replayer.GetAxis(2) * mod;
				movement += this.camTransform.right * this.moveSpeed * this.replayer.GetAxis (3) * mod;
				this.player.position = this.player.position + movement;
			}
		}
	}

	public virtual void Main(){}
}
