/*
 * Builds a Datagraph from two layer masks and registers it with the JSON manager through
 * DatagraphJSON. It also adds a click sound on the player. ShowDatagraph resets the graph index,
 * fetches data for a transform and item, and sends it to the helmet text. HideDatagraph clears
 * that text. While shown, Update refreshes the current focus and item about every half second. A
 * sceneLoaded handler refreshes scene references and unsubscribes on exit scenes.
 */
using UnityEngine;

/*
	PlayerDatagraph.cs
*/
public class PlayerDatagraph : MonoBehaviour {
	public AudioClip DatagraphMenuSound;
	public LayerMask ClueLayerMask;
	public LayerMask BlockDatagraphLayerMask;
	private Transform _transform;

	private AudioSource datagraphClickAudio;

	private PlayerManager playerManager;
	private PlayerVocalAudio playerVocalAudio;
	private PlayerInventory playerInventory;
	private PlayerHistory playerHistory;
	private PlayerUI playerUI;
	private Rewired.Player replayer;

	private GameDataManager gameDataManager;
	private Datagraph datagraph;
	private int datagraphResultCount;

	private Transform cameraTransform;

	private float reticuleAlpha = 0.9f;
	private float maxReticuleAlpha = 0.9f;

	private bool isActive = false;

	private PlayerHelmet playerHelmet;
	private DatagraphJSON datagraphJSON = new DatagraphJSON();
	private JSONManager jsonManager;
	private Transform focus;
	private InventoryItem inventoryItem;
	/// <summary>
	/// -1 forces a refresh on the first active Update.
	/// </summary>
	private float counter = -1;

	public void Awake() {
		_transform = transform;

		// Datagraph receives this component and the two masks set in the inspector.
		datagraph = new Datagraph(this, ClueLayerMask, BlockDatagraphLayerMask);
		replayer = Rewired.ReInput.players.GetPlayer(0);

		playerManager = _transform.GetComponent<PlayerManager>();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		playerInventory = playerManager.GetPlayerInventory();
		playerHelmet = playerManager.GetPlayerHelmet();
		playerHistory = playerManager.GetPlayerHistory();
		playerUI = playerManager.GetPlayerUI();

		jsonManager = GameObject.FindWithTag("GameDataManager").GetComponent<JSONManager>();
		gameDataManager = playerManager.GetGameDataManager();
		AudioManager audioManager = AudioManager.GetInstance();
		datagraphClickAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Helmet, "_datagraphclick");
		datagraphJSON.datagraph = datagraph;
		// datagraph is assigned before registration, so the listener already holds the graph when
		// added.
		jsonManager.AddJSONListener(datagraphJSON);

		UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public void OnDestroy() {
	}

	public void Start () {
		// Replaces the helmet obtained from PlayerManager in Awake with the one under
		// Neck/PlayerCamera.
		playerHelmet = _transform.Find("Neck/PlayerCamera").Find("PlayerHelmet").GetComponent<PlayerHelmet>();

		// With playOnAwake off, the clip sounds only through PlayIndexChange.
		datagraphClickAudio.playOnAwake = false;
		datagraphClickAudio.clip = DatagraphMenuSound;

		cameraTransform = _transform.Find("Neck/PlayerCamera").GetComponent<Transform>();
	}

	public PlayerHelmet GetPlayerHelmet() {
		// Looks the helmet up again if the cached reference is null or destroyed.
		if (!playerHelmet) playerHelmet = transform.Find("Neck/PlayerCamera").Find("PlayerHelmet").GetComponent<PlayerHelmet>();
		return playerHelmet;
	}

	public void OnSceneLoaded(UnityEngine.SceneManagement.Scene loadedScene, UnityEngine.SceneManagement.LoadSceneMode mode) {
		// Loading Death, ExitGame or EscapeLoadGame removes this handler, so later loads no longer
		// reach it.
		if (loadedScene.name == "Death" ||
			loadedScene.name == "ExitGame" ||
			loadedScene.name == "EscapeLoadGame") UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;

		// Other scenes, except Introduction, refresh the data manager and the player-0 input. The
		// CullingManager is passed along only if an object with that name exists.
		if (loadedScene.name != "Death" &&
			loadedScene.name != "ExitGame" &&
			loadedScene.name != "Introduction" &&
			loadedScene.name != "EscapeLoadGame") {

			if (!playerManager) playerManager = _transform.GetComponent<PlayerManager>();
			gameDataManager = playerManager.GetGameDataManager();
			if (GameObject.Find("CullingManager")) datagraph.SetCullingManager(GameObject.Find("CullingManager").GetComponent<CullingManager>());

			replayer = Rewired.ReInput.players.GetPlayer(0);
		}
	}

	public Datagraph getCaptureDatagraph() {
		return datagraph;
	}

	public void PlayIndexChange() {
		datagraphClickAudio.Play();
	}

	public PlayerManager GetPlayerManager() {
		if (!playerManager) playerManager = _transform.GetComponent<PlayerManager>();
		return playerManager;
	}

	public void ShowDatagraph(Transform t, InventoryItem inventoryItem) {
		// Resets the index before fetching data, so each showing starts from the first entry.
		datagraph.ResetIndex();

		DatagraphData dg = datagraph.GetDatagraphData(t, inventoryItem);
		playerHelmet.SetDatagraphText(dg, true);

		isActive = true;
	}

	public bool IsActive() {
		return isActive;
	}

	public void HideDatagraph() {
		// Passing null clears the helmet's datagraph text.
		playerHelmet.SetDatagraphText(null, true);
		isActive = false;
	}

	public void Update () {
		if (isActive) {
			// The counter resets to 0 and then gains deltaTime each frame. At 60 fps it passes 0.5
			// after about 31 frames (about 0.52 s) and triggers the next refresh. Hiding does not
			// reset it.
			if (counter < 0 || counter > 0.5f) {
				counter = 0;

				focus = null;
				inventoryItem = null;
				// Priority order is examine-camera focus first, then a non-tablet examine object
				// with its item, then the UI option. A tablet leaves both null.
				if (playerManager.IsShowingExamineCamera() && playerManager.GetExamineFocusTransform()) {
					focus = playerManager.GetExamineFocusTransform();
				} else if (playerManager.HasExamineObject()) {
					if (!playerManager.GetExamineObject().IsTablet()) {
						focus = playerManager.GetExamineObject().GetTransform();
						inventoryItem = playerManager.GetExamineObject().GetInventoryItem();
					}
				} else if (playerUI.IsFromOption()) {
					focus = playerUI.GetFromOptionTransform();
					inventoryItem = playerUI.GetFromOptionInventoryItem();
				}
			}

			counter += Time.deltaTime;
		}
	}
}
