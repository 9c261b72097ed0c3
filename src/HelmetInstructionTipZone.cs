/// <summary>
/// Shows a helmet tip when the player's own collider enters this trigger, optionally only once as
/// recorded in player data. Awake gets the data manager. Start finds the player collider and helmet
/// and moves the zone to Ignore Raycast. OnTriggerEnter checks the once-only key, and
/// ShowHelmetInstructionTip turns the tip type into helmet text. OnDrawGizmos outlines the zone in
/// the editor.
/// </summary>
[System.Serializable]
public class HelmetInstructionTipZone : UnityEngine.MonoBehaviour
{
	[UnityEngine.Tooltip("The text to show at the bottom of the screen")]
	public HelmetInstructionTipType InstructionTipType;
	[UnityEngine.Tooltip("The name, or player data key, used to track whether this is only triggered once")]
	public string OnlyOncePDKName;

	private UnityEngine.Transform _transform;
	private GameDataManager gameDataManager;
	private PlayerHelmet playerHelmet;
	private UnityEngine.Collider playerCollider;
	private UnityEngine.Collider gizmosCollider;
	
	public virtual void Awake ()
    {
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
	}

	public virtual void Start ()
    {
		UnityEngine.Transform playerTransform = (UnityEngine.Transform) UnityEngine.GameObject.FindWithTag("Player").GetComponent(typeof(UnityEngine.Transform));
		PlayerManager playerManager = (PlayerManager) playerTransform.GetComponent(typeof(PlayerManager));
		playerCollider = playerManager.GetPlayerCollider();
		playerHelmet = playerManager.GetPlayerHelmet();
		gameObject.layer = UnityEngine.LayerMask.NameToLayer("Ignore Raycast");
	}

	public virtual void OnTriggerEnter (UnityEngine.Collider col) {
		// The reference comparison accepts only the player's main collider, not other colliders
		// tagged Player.
		if (col.CompareTag("Player") && (object)col == (object)playerCollider)
			if (!string.IsNullOrEmpty(OnlyOncePDKName))
            {
				// Only the key's presence is tested; an empty name makes the tip show on every
				// entry.
				if (!gameDataManager.HasPlayerDataKey(OnlyOncePDKName))
                {
					gameDataManager.SetPlayerData(OnlyOncePDKName, true);
					ShowHelmetInstructionTip();
				}
			}
            else ShowHelmetInstructionTip();
	}
	
	public virtual void ShowHelmetInstructionTip ()
	{
		// The crouch text includes the current binding from InputHandler; tip types other than
		// Crouch and Climb show nothing.
		if (InstructionTipType == HelmetInstructionTipType.Crouch)
			playerHelmet.SetHelmetInstructions(("Tip: Press " + (InputHandler.GetInputTypeDescription(RewiredConsts.Action.Crouch) + " to crouch")), 4);
		else if (InstructionTipType == HelmetInstructionTipType.Climb)
			playerHelmet.SetHelmetInstructions("Tip: Press forward to walk over obstacle", 4);
	}
	
	public virtual void OnDrawGizmos ()
    {
		UnityEngine.Gizmos.color = UnityEngine.Color.white;
		float alpha = 0.12f;
		UnityEngine.Color tempColor = UnityEngine.Gizmos.color;
		tempColor.a = alpha;
		UnityEngine.Gizmos.color = tempColor;
		// Cached lazily because gizmos are drawn in the editor, where Awake has not run.
		if (!gizmosCollider) gizmosCollider = (UnityEngine.Collider) transform.GetComponent(typeof(UnityEngine.Collider));
		// Extents doubled give the bounds size, centred on the transform: extents (1, 0.5, 2) draw
		// a 2×1×4 box.
		if (gizmosCollider) UnityEngine.Gizmos.DrawWireCube(transform.position, new UnityEngine.Vector3(gizmosCollider.bounds.extents.x * 2, gizmosCollider.bounds.extents.y * 2, gizmosCollider.bounds.extents.z * 2));
		UnityEngine.Gizmos.DrawIcon(transform.position, "HelmetInstructionTipZone.png", true);
	}

	public virtual void Main ()
	{
	}
}
