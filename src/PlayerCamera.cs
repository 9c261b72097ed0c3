/*
 * Keeps the player's gallery of imported photographs and movies and shows it in an in-helmet menu.
 * The ordered list of media names is saved through the game data manager; AddToGallery appends to
 * it, and LoadplayerMedia rebuilds the matching PlayerMedia list from Resources a frame at a time.
 * Update reads input while the panel is active, moves navIndex, and calls
 * LoadPhotographByNavIndex, which draws the texture, counter and description. Showing the menu
 * starts a load, and hiding it clears the loaded media and stops any running load. Scene loads
 * re-fetch managers, restart the load and begin a four-second wait before movies may restart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class PlayerCamera : MonoBehaviour
{
    public AudioClip NavigateMenuSound;
    public AudioClip OpenSound;
    public AudioClip CloseSound;
    public AudioClip ClickSound;
    public AudioClip ErrorSound;

    public Camera MenuCamera;

    public UnityEngine.UI.RawImage PhotoImage;

    public TMPro.TextMeshProUGUI PhotoCounterText;
    public TMPro.TextMeshProUGUI DescriptionText;
    public UnityEngine.UI.Image CameraReticule;
    public Transform PhotoPanel;

    /// <summary>
    /// Reticule colours used by FlashCameraReticule: the fade colour is the default colour with
    /// alpha set to zero.
    /// </summary>
    Color defaultCameraReticuleColor;
    Color fadeCameraReticuleColor;

    public Color PhotoImageColor;
    public Color PhotoImageEmptyColor;

    public TMPro.TextMeshProUGUI InstructionText;

    public Vector3 ZoomedLocalPosition = new Vector3(200, -10, -110);

    private Rewired.Player replayer;
    AudioSource cameraAudio;
    AudioSource menuAudio;

    /// <summary>
    /// Loaded media for the open gallery, rebuilt by LoadplayerMedia and emptied by
    /// HidePlayerCameraMenu; LoadPhotographByNavIndex indexes it with navIndex.
    /// </summary>
    List<PlayerMedia> playerMedia = new List<PlayerMedia>();
    /// <summary>
    /// Saved, ordered names of every imported item; its count drives navigation and the "N of M"
    /// counter.
    /// </summary>
    List<string> photographNames = new List<string>();
    /// <summary>
    /// navIndex is the item on screen; navIndexFav is the saved favourite index, restored in Start
    /// and written when the favourite button is held.
    /// </summary>
    int navIndex = 0;
    int navIndexFav = 0;

    PlayerManager playerManager;
    PlayerDatagraph playerDatagraph;
    ObjectiveManager objectiveManager;
    PlayerHistory playerHistory;
    PlayerAttributes playerAttributes;
    PlayerHelmet playerHelmet;
    GameDataManager gameDataManager;

    Vector3 zoomPhotoStartPosition;

    Transform _transform;

    /// <summary>
    /// Set only after WaitToInitialize has run its full four seconds; until then, selecting a movie
    /// shows it without restarting it.
    /// </summary>
    bool initialized = false;
    bool isShowingImportedMessage = false;

    bool isZoomed = false;
    float favTime = 0;

    /// <summary>
    /// Stops a second RestartMovie from starting while one is between Stop and Play.
    /// </summary>
    bool isRestartingMovie = false;

    /// <summary>
    /// Prevents overlapping WaitToInitialize coroutines when scenes load in quick succession.
    /// </summary>
    bool isInitializing = false;

    /// <summary>
    /// The total is counted from Resources by LoadEngineerDossierCount; the imported count is
    /// recomputed from photographNames each time the menu opens.
    /// </summary>
    int engineerDossierTotalCount = 0;
    int engineerDossierImportedCount = 0;

    int dataPacketImportedCount = 0;

    /// <summary>
    /// Guards LoadplayerMedia so that only one load runs, and keeps its handle so
    /// HidePlayerCameraMenu can stop it.
    /// </summary>
    bool isLoading = false;
    Coroutine loadRoutine;

    /// <summary>
    /// The menu counts as open exactly when the photo panel object is active.
    /// </summary>
    public virtual bool IsMenuOpen()
    {
        return PhotoPanel.gameObject.activeSelf;
    }

    /// <summary>
    /// Two separate audio sources are created so that menu navigation sounds do not cut off the
    /// click, error or movie audio on the camera source.
    /// </summary>
    public virtual void Awake()
    {
        _transform = transform;

        replayer = Rewired.ReInput.players.GetPlayer(0);

        AudioManager audioManager = AudioManager.GetInstance();
        cameraAudio = audioManager.AddAudioSource(transform.gameObject, LowPassFilterLayer.Helmet, "_camera");

        // Remove doppler
        cameraAudio.dopplerLevel = 0;

        menuAudio = audioManager.AddAudioSource(transform.gameObject, LowPassFilterLayer.Helmet, "_menu");
        menuAudio.dopplerLevel = 0;

        // The unzoomed position is captured here, before any zoom, so DoUnzoom can return to it.
        zoomPhotoStartPosition = PhotoImage.transform.localPosition;

        defaultCameraReticuleColor = CameraReticule.color;
        fadeCameraReticuleColor = defaultCameraReticuleColor;
        fadeCameraReticuleColor.a = 0;

        // This subscription lasts beyond one scene; OnSceneLoaded removes it when a death, exit or
        // escape-load scene loads.
        SceneManager.sceneLoaded += new UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, LoadSceneMode>(OnSceneLoaded);
    }

    public virtual void OnDestroy() {}

    /// <summary>
    /// The panel starts hidden and the reticule disabled; both are shown only by
    /// ShowPlayerCameraMenu and FlashCameraReticule.
    /// </summary>
    public virtual void Start()
    {
        PhotoPanel.gameObject.SetActive(false);

        cameraAudio.clip = ClickSound;
        cameraAudio.minDistance = 0.3F;
        cameraAudio.volume = 0.3f;

        menuAudio.volume = 0.7f;

        // Relies on a fixed hierarchy: the PlayerManager and ObjectiveManager are three levels up,
        // and PlayerHelmet is a sibling under the direct parent.
        Transform parentTransform = _transform.parent.parent.parent;

        playerManager = (PlayerManager)parentTransform.GetComponent(typeof(PlayerManager));
        objectiveManager = (ObjectiveManager)parentTransform.GetComponent(typeof(ObjectiveManager));

        playerDatagraph = playerManager.GetPlayerDatagraph();

        playerHelmet = (PlayerHelmet)_transform.parent.Find("PlayerHelmet").GetComponent(typeof(PlayerHelmet));
        playerHistory = (PlayerHistory)parentTransform.Find("PlayerHistory").GetComponent(typeof(PlayerHistory));
        playerAttributes = playerManager.GetPlayerAttributes();

        gameDataManager = playerManager.GetGameDataManager();
        // The current list is passed as the default, so with no saved entry the gallery starts
        // empty.
        photographNames = gameDataManager.GetPlayerData(GetGalleryPlayerDataKey(), photographNames);

        // The favourite index is stored under the gallery key with a "_fav" suffix.
        navIndexFav = gameDataManager.GetPlayerData(GetGalleryPlayerDataKey() + "_fav", navIndexFav);

        Debug.Log("PlayerCamera: initialized with " + photographNames.Count + " photographName entries");

        CameraReticule.enabled = false;

        StartCoroutine(LoadEngineerDossierCount());
    }
    
    /// <summary>
    /// Counts every Texture2D in GalleryImages whose name IsEngineerDossier accepts, yielding one
    /// frame per object to spread the work; until it finishes, engineerDossierTotalCount is still
    /// rising.
    /// </summary>
    IEnumerator LoadEngineerDossierCount()
    {
        object[] texObjects = Resources.LoadAll("GalleryImages/", typeof(Texture2D));

        if (texObjects != null && texObjects.Length > 0)
        {
            foreach (object texObject in texObjects)
            {
                if (texObject is Texture2D && IsEngineerDossier(((Texture2D)texObject).name))
                {
                    engineerDossierTotalCount++;
                }

                yield return null;
            }

            Debug.Log("PlayerCamera: found " + engineerDossierTotalCount + " dossiers");
        }
        else
        {
            Debug.Log("PlayerCamera: no gallery images found");
        }
    }

    string GetGalleryPlayerDataKey()
    {
        return "photo_gallery_images";
    }

    /// <summary>
    /// Matches by texture reference, not by name, and skips null entries and entries without a
    /// photograph.
    /// </summary>
    public virtual bool HasPlayerMedia(Texture2D t)
    {
        foreach (PlayerMedia pm in playerMedia)
        {
            if (pm != null && pm.GetPhotograph())
            {
                if (pm.GetPhotograph() == t)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public virtual PlayerMedia GetNewPlayerMedia(Texture2D t)
    {
        return new PlayerMedia(t);
    }

    public virtual PlayerMedia GetNewPlayerMediaForMovie(MovieTexture t)
    {
        return new PlayerMedia(t);
    }

    public virtual IEnumerator ShowDossierImportMessage()
    {
        yield return StartCoroutine(playerHelmet.SetLeftConsoleText(PlayerHelmet.ResolveDossierConsoleText, 5.5f));
    }

    /// <summary>
    /// Imports textures and movies, counting each new entry; textures are checked against
    /// photographNames only when they are dossiers, and movies are always checked by name. Returns
    /// the number added, or 0 without any sound if the camera audio is still playing.
    /// </summary>
    public virtual int AddToGallery(Texture2D[] textures, MovieTexture[] movies)
    {
        int count = 0;

        // While a click, error or movie clip is playing, the whole import is skipped.
        if (!cameraAudio.isPlaying)
        {
            if (textures != null)
            {
                // Walks each array from its last element to its first, so items are appended in
                // reverse order of the array.
                for (int i = textures.Length; i-- > 0;)
                {

                    // Check for previous entry of photograph
                    bool doImport = true;

                    // Only dossiers are de-duplicated here; other textures are added even if their
                    // name is already listed.
                    if (IsEngineerDossier(textures[i].name) && photographNames.Contains(textures[i].name))
                    {
                        doImport = false;
                    }

                    if (doImport)
                    {
                        if (IsEngineerDossier(textures[i].name))
                        {
                            // The first dossier ever imported sets a saved flag and shows the
                            // dossier console message once per save.
                            if (!gameDataManager.HasPlayerDataValue("imported_evidence_dossier"))
                            {
                                gameDataManager.SetPlayerData("imported_evidence_dossier", true);
                                StartCoroutine(ShowDossierImportMessage());
                            }

                            // Dossiers add 2.5 resolve and data packets 2.0; other media add none.
                            playerAttributes.UpdateResolve(2.5f);
                        }
                        else if (IsDataPacket(textures[i].name.ToLower()))
                        {
                            playerAttributes.UpdateResolve(2.0f);
                        }

                        count++;
                        PlayerMedia pm = GetNewPlayerMedia(textures[i]);

                        playerMedia.Add(pm);
                        photographNames.Add(textures[i].name);
                    }
                }
            }

            if (movies != null)
            {
                for (int i = movies.Length; i-- > 0;)
                {
                    // Check for previous entry of photograph
                    if (!photographNames.Contains(movies[i].name))
                    {
                        count++;

                        PlayerMedia pm = GetNewPlayerMediaForMovie(movies[i]);
                        playerMedia.Add(pm);
                        photographNames.Add(pm.GetName());
                    }
                }
            }

            // A successful import clicks, flashes the reticule and saves the name list; a call
            // that adds nothing plays the error sound instead.
            if (count > 0)
            {
                cameraAudio.clip = ClickSound;
                cameraAudio.Play();
                StartCoroutine(FlashCameraReticule());

                gameDataManager.SetPlayerData(GetGalleryPlayerDataKey(), photographNames);


                // Don't set if player is in the first dream
                if (SceneManager.GetActiveScene().name != "LandingSite")
                    gameDataManager.SetPlayerData("imported_media", true);

                // The count message shows only while the examine camera is up, and a second one is
                // not queued while one is on screen.
                if (playerManager.IsShowingExamineCamera() && !isShowingImportedMessage)
                {
                    StartCoroutine(ShowImportedMessage(count));
                }
            }
            else
            {
                PlayErrorSound();
            }
        }

        return count;
    }

    /// <summary>
    /// The flag blocks new messages for the 3.5 seconds the console text is shown.
    /// </summary>
    public virtual IEnumerator ShowImportedMessage(int count)
    {
        isShowingImportedMessage = true;

        ConsoleText ct = new ConsoleText("Imported " + count + " Media Assets", "imported_media", ConsoleTextSound.None);
        yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 3.5f));

        isShowingImportedMessage = false;
    }

    public virtual void PlayErrorSound()
    {
        cameraAudio.clip = ErrorSound;
        cameraAudio.Play();
    }

    /// <summary>
    /// Zoom only moves the image to ZoomedLocalPosition; its scale is not changed.
    /// </summary>
    public virtual void DoZoom()
    {
        isZoomed = true;
        PhotoImage.transform.localPosition = ZoomedLocalPosition;
    }

    public virtual void DoUnzoom()
    {
        isZoomed = false;
        PhotoImage.transform.localPosition = zoomPhotoStartPosition;
    }

    /// <summary>
    /// Builds the help line from the same action ids that Update reads, using different previous,
    /// next and exit bindings for keyboard and for controller.
    /// </summary>
    public virtual void UpdateInstructionText()
    {
        StringBuilder sb = new StringBuilder();

        if (InputHandler.GetControllerType() == Rewired.ControllerType.Keyboard)
        {
            sb.Append(InputHandler.GetInputTypeDescription(32));

            sb.Append(InputHandler.GetInputTypeDescription(33));

            sb.Append(" Navigate ");
            sb.Append(InputHandler.GetInputTypeDescription(1));
            sb.Append(" Zoom ");

            sb.Append(InputHandler.GetInputTypeDescription(17));
            sb.Append(" Favorite (Hold) ");

            sb.Append(InputHandler.GetInputTypeDescription(24));
            sb.Append(" Exit");
        }
        else
        {
            sb.Append(InputHandler.GetInputTypeDescription(15));
            sb.Append(" Navigate ");

            sb.Append(InputHandler.GetInputTypeDescription(1));
            sb.Append(" Zoom ");

            sb.Append(InputHandler.GetInputTypeDescription(17));
            sb.Append(" Favorite (Hold) ");

            sb.Append(InputHandler.GetInputTypeDescription(0));
            sb.Append(" Exit");
        }

        InstructionText.text = sb.ToString();
    }

    /// <summary>
    /// Hiding clears playerMedia, so the next ShowPlayerCameraMenu always reloads the media from
    /// Resources.
    /// </summary>
    public virtual void HidePlayerCameraMenu()
    {
        PhotoPanel.gameObject.SetActive(false);
        CameraReticule.enabled = false;
        PhotoImage.color = PhotoImageEmptyColor;
        PhotoImage.texture = null;

        playerMedia.Clear();

        // Stopping the load part-way would leave isLoading true, so it is reset here to let the
        // next open start a fresh load.
        if (loadRoutine != null)
            StopCoroutine(loadRoutine);
        isLoading = false;

        if (cameraAudio.isPlaying)
            cameraAudio.Stop();
    }

    /// <summary>
    /// Case-sensitive; callers lower-case the name first where it may contain capitals.
    /// </summary>
    public virtual bool IsDataPacket(string name)
    {
        return name.StartsWith("letter_");
    }
    /// <summary>
    /// Returns false for any name that starts with one of the listed prefixes, even if it ends in
    /// "_dossier"; otherwise the "_dossier" suffix decides. For example, "edna_dossier" gives false
    /// and "x_dossier" gives true.
    /// </summary>
    public virtual bool IsEngineerDossier(string name)
    {
        string[] engineerNames = { "edna", "sebastian", "blake", "brigit", "gemma", "leif", "nasr", "nataliya" };

        for (int i = 0, imax = engineerNames.Length; i < imax; i++)
        {
            if (name.StartsWith(engineerNames[i]))
            {
                return false;
            }
        }

        return name.EndsWith("_dossier");
    }

    /// <summary>
    /// Opening the menu recounts imported dossiers and data packets, unlocks the dossier
    /// achievement if due, resets zoom and starts a load unless one is already running.
    /// </summary>
    public virtual void ShowPlayerCameraMenu()
    {
        UpdateInstructionText();
        PhotoPanel.gameObject.SetActive(true);

        engineerDossierImportedCount = 0;
        dataPacketImportedCount = 0;

        if (photographNames != null && photographNames.Count > 0)
        {
            // The view opens on the newest entry: with 6 names, navIndex becomes 5.
            navIndex = photographNames.Count - 1;

            foreach (string graphName in photographNames)
            {
                if (IsEngineerDossier(graphName))
                {
                    engineerDossierImportedCount++;

                }

                if (IsDataPacket(graphName.ToLower()))
                {
                    dataPacketImportedCount++;
                }
            }
            
        }
        else
        {
            navIndex = 0;
        }

        // Requires a non-zero total; the saved flag makes the Steam achievement fire only once per
        // save, and only when Steam is initialized.
        if (engineerDossierImportedCount == engineerDossierTotalCount && engineerDossierTotalCount > 0) 
        {
            if (!gameDataManager.HasPlayerDataValue("imported_all_dossiers"))
            {
                gameDataManager.SetPlayerData("imported_all_dossiers", true);

                if (SteamManager.Initialized)
                {
                    Steamworks.SteamUserStats.SetAchievement("Imported_Engineer_Dossiers");
                    Steamworks.SteamUserStats.StoreStats();
                }
            }
        }
            

        DoUnzoom();

        if (!isLoading)
            loadRoutine = StartCoroutine(LoadplayerMedia());
    }

    public virtual bool IsValidUIAction(UIAction action)
    {
        bool isValid = false;

        return isValid;
    }

    public virtual IEnumerator HandleUIAction(UIAction action)
    {
        if (action == UIAction.ImportMedia)
        {
        }

        yield return null;
    }

    /// <summary>
    /// Input is handled only while the panel is active, except the F10 screenshot key, which works
    /// at any time.
    /// </summary>
    public virtual void Update()
    {
        
        if (PhotoPanel.gameObject.activeSelf)
        {
            bool isPrevious = false;
            bool isNext = false;
            if (InputHandler.GetControllerType() == Rewired.ControllerType.Keyboard)
            {
                isPrevious = replayer.GetNegativeButtonDown(32);
                isNext = replayer.GetButtonDown(33);
            }
            else
            {
                isPrevious = replayer.GetNegativeButtonDown(15);
                // On a controller one axis-like action gives both directions: negative for
                // previous, positive for next.
                isNext = replayer.GetButtonDown(15);
            }

            if (isPrevious)
            {
                if (cameraAudio.isPlaying) cameraAudio.Stop();

                menuAudio.clip = NavigateMenuSound;
                menuAudio.Play();

                navIndex--;

                // Navigation wraps around: with 4 names, moving back from 0 gives 3, and moving on
                // from 3 gives 0.
                if (navIndex < 0)
                    navIndex = (photographNames.Count - 1);

                LoadPhotographByNavIndex();
            }
            else if (isNext)
            {
                if (cameraAudio.isPlaying) cameraAudio.Stop();

                menuAudio.clip = NavigateMenuSound;
                menuAudio.Play();

                navIndex++;

                if (navIndex > photographNames.Count - 1)
                    navIndex = 0;

                LoadPhotographByNavIndex();
            }

            // Zoom
            if (replayer.GetButtonDown(1))
            {
                menuAudio.clip = NavigateMenuSound;
                menuAudio.Play();

                if (!isZoomed) DoZoom();
                else DoUnzoom();
            }

            // Favorite
            if (replayer.GetButtonDown(17))
                favTime = Time.time;

            if (replayer.GetButtonUp(17))
            {
                // A tap of up to 1.5 seconds jumps to the favourite and a longer hold saves the
                // current item. For example, a press at 10.0 and release at 10.8 jumps, while a
                // release at 12.0 saves.
                if ((Time.time - favTime) <= 1.5f)
                {

                    menuAudio.clip = NavigateMenuSound;
                    menuAudio.Play();

                    navIndex = navIndexFav;
                    LoadPhotographByNavIndex();
                }
                else
                {
                    PhotoCounterText.text = "Saved as Favorite";

                    menuAudio.clip = NavigateMenuSound;
                    menuAudio.Play();

                    // The counter text set above stays until the next LoadPhotographByNavIndex
                    // rewrites it.
                    navIndexFav = navIndex;
                    gameDataManager.SetPlayerData(GetGalleryPlayerDataKey() + "_fav", navIndexFav);
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.F10))
        {
            CaptureScreenshot();
        }
    }

    /// <summary>
    /// Looks up the lower-cased name in the capture datagraph and returns its orange title plus one
    /// line per description, or "No data found" when there are no descriptions. Dossiers and data
    /// packets get an added progress line, such as "3 of 8 Data Packets Found".
    /// </summary>
    string GetDatagraphData(string name)
    {
        Debug.Log("PlayerCamera: get datagraph data for " + name);
        StringBuilder sb = new StringBuilder();

        int descriptionCount = 0;
        name = name.ToLower();
        
        if (playerDatagraph.getCaptureDatagraph().HasDatagraphObject(name))
        {
            DatagraphObject dob = playerDatagraph.getCaptureDatagraph().GetDatagraphObject(name);
            sb.Append("<color=orange>");
            sb.Append(dob.name);
            sb.Append("</color>");
            sb.Append("\n");

            foreach (string description in dob.descriptions)
            {
                sb.Append(description);
                sb.Append("\n");
                descriptionCount++;
            }
        }

        if (descriptionCount == 0)
            sb.Append("No data found");

        if (IsEngineerDossier(name))
        {
            sb.Append("\n\n");
            sb.Append(engineerDossierImportedCount.ToString());
            sb.Append(" of ");
            sb.Append(engineerDossierTotalCount.ToString());
            sb.Append(" Evidence Dossier(s) Found");
            sb.Append("\n\n");
        }

        if (IsDataPacket(name))
        {
            sb.Append("\n\n");
            sb.Append(dataPacketImportedCount.ToString());
            sb.Append(" of 8 Data Packets Found");
            sb.Append("\n\n");
        }


            return sb.ToString();
    }

    /// <summary>
    /// Stopping and waiting one frame before Play makes the movie start from its beginning, with
    /// its audio clip on the camera source.
    /// </summary>
    public virtual IEnumerator RestartMovie(MovieTexture mov)
    {
        isRestartingMovie = true;
        mov.Stop();
        yield return null;
        mov.Play();
        cameraAudio.clip = mov.audioClip;
        cameraAudio.Play();
        isRestartingMovie = false;
    }

    /// <summary>
    /// Shows the entry at navIndex. The index is checked against both lists because playerMedia is
    /// built separately and can be shorter, for example when a name loads neither a texture nor a
    /// movie.
    /// </summary>
    public virtual void LoadPhotographByNavIndex()
    {
        if (photographNames.Count > 0)
        {
            bool mediaLoaded = false;

            PhotoImage.color = PhotoImageColor;

            if (navIndex < playerMedia.Count && navIndex < photographNames.Count)
            {
                // A photograph takes priority; a movie is used only when the entry has no
                // photograph.
                if (playerMedia[navIndex].HasPhotograph())
                {
                    PhotoImage.texture = playerMedia[navIndex].GetPhotograph();
                    mediaLoaded = true;
                }
                else if (playerMedia[navIndex].HasMovie())
                {
                    MovieTexture mov = playerMedia[navIndex].GetMovie();
                    PhotoImage.texture = mov;

                    // During the four seconds after a scene load, or while a restart is under way,
                    // the movie texture is shown without restarting it.
                    if (!isRestartingMovie && initialized)
                        StartCoroutine(RestartMovie(mov));

                    mediaLoaded = true;
                }

                if (mediaLoaded)
                {
                    DescriptionText.text = GetDatagraphData(photographNames[navIndex]);

                    // Viewing this one named image sets a saved flag the first time it is seen.
                    if (photographNames[navIndex] == "Surv_Bioreserve_Q7" && !gameDataManager.HasPlayerDataKey("viewed_bioreserve_images"))
                        gameDataManager.SetPlayerData("viewed_bioreserve_images", true);
                }

                // The counter is 1-based: navIndex 2 of 7 names reads "3 of 7".
                PhotoCounterText.text = (navIndex + 1) + " of " + photographNames.Count;
            }
            else
            {
                PhotoCounterText.text = "No media found";
            }
        }
        else
        {
            DescriptionText.text = "No data found";
            PhotoCounterText.text = "No media found";
            PhotoImage.color = PhotoImageEmptyColor;
        }
    }

    /// <summary>
    /// Runs for every scene load while subscribed. It re-acquires the managers and the input
    /// player, and restarts the init wait and the media load.
    /// </summary>
    public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {
        // After these scenes the component stops listening for scene loads.
        if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame")
            SceneManager.sceneLoaded -= new UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, LoadSceneMode>(OnSceneLoaded);

        if (
            loadedScene.name != "Death" && 
            loadedScene.name != "ExitGame" && 
            loadedScene.name != "Introduction" &&
            loadedScene.name != "EscapeLoadGame"
           )
        {

            // Covers a scene load that arrives before Start has set playerManager.
            if (!playerManager)
                playerManager = (PlayerManager)transform.parent.parent.parent.GetComponent(typeof(PlayerManager));

            gameDataManager = playerManager.GetGameDataManager();
            replayer = Rewired.ReInput.players.GetPlayer(0);

            initialized = false;

            if (!isInitializing)
                StartCoroutine(WaitToInitialize());

            if (!isLoading)
                loadRoutine = StartCoroutine(LoadplayerMedia());
        }
    }

    /// <summary>
    /// For four seconds after a scene load, LoadPhotographByNavIndex will not restart movies.
    /// </summary>
    public virtual IEnumerator WaitToInitialize()
    {
        isInitializing = true;
        initialized = false;
        yield return new WaitForSeconds(4);
        initialized = true;
        isInitializing = false;
    }

    public virtual List<string> GetCurrentPhotographNames()
    {
        return gameDataManager.GetPlayerData(GetGalleryPlayerDataKey(), photographNames);
    }

    /// <summary>
    /// Rebuilds the gallery from the saved names. It removes repeated dossier names and saves the
    /// result, then loads each name as a texture and as a movie, one frame per attempt. It ends by
    /// showing the newest entry.
    /// </summary>
    public virtual IEnumerator LoadplayerMedia()
    {
        isLoading = true;
        PhotoCounterText.text = "Loading media...";
        DoUnzoom();

        List<string> rawPhotographNames = new List<string>();

        // The names are copied before photographNames is cleared, so the loop never reads a list
        // that is being emptied, even if the stored data and the field are the same list.
        foreach (string _rn in GetCurrentPhotographNames())
        {
            rawPhotographNames.Add(_rn);
        }

        // De-dupe any repeat entries
        photographNames.Clear();

        foreach (string rn in rawPhotographNames)
        {
            bool _doImport = true;

            // As in AddToGallery, only dossier names are de-duplicated; other repeats are kept.
            if (IsEngineerDossier(rn) && photographNames.Contains(rn))
            {
                Debug.Log("PlayerCamera: skipping dup engineer dossier " + rn);
                _doImport = false;
            }

            if (_doImport)
            {
                Debug.Log("PlayerCamera: adding entry " + rn);
                photographNames.Add(rn);
            }
        }

        gameDataManager.SetPlayerData(GetGalleryPlayerDataKey(), photographNames);

        Debug.Log("PlayerCamera: de-duped for " + photographNames.Count + " photographName entries");
        playerMedia.Clear();

        foreach (string n in photographNames)
        {
            // First, try to load file as texture2D
            Texture2D tex = Resources.Load("GalleryImages/" + n) as Texture2D;

            PlayerMedia pm1 = GetNewPlayerMedia(tex);

            if (pm1.HasPhotograph())
            {
                bool doImport = true;

                // A dossier texture already present by reference is not added twice.
                if (IsEngineerDossier(n) && HasPlayerMedia(tex))
                    doImport = false;

                if (doImport)
                    playerMedia.Add(pm1);
            }

            yield return null;

            // Second, try to load file as movie 
            MovieTexture mov = Resources.Load("Movies/" + n) as MovieTexture;

            PlayerMedia pm2 = GetNewPlayerMediaForMovie(mov);

            if (pm2.HasMovie()) playerMedia.Add(pm2);
            yield return null;
        }

        // The view lands on the last entry again, just as when the menu opens.
        if (photographNames != null && photographNames.Count > 0)
        {
            navIndex = photographNames.Count - 1;
        }
        else
        {
            navIndex = 0;
        }

        LoadPhotographByNavIndex();

        isLoading = false;
    }
    
    /// <summary>
    /// Shows the reticule at full colour and fades its alpha to zero over 0.7 seconds, then
    /// disables it.
    /// </summary>
    public virtual IEnumerator FlashCameraReticule()
    { 
        CameraReticule.color = defaultCameraReticuleColor;
        CameraReticule.enabled = true;

        float startTime = Time.time;
        float timeDiff = Time.time - startTime;

        float amount = 0.0f;
        float duration = 0.7f;

        while (timeDiff < duration)
        {

            timeDiff = Time.time - startTime;

            amount = timeDiff / duration;

            // Weight the amount towards the end
            // 6 * x^5 - 15 * x^4 + 10 * x^3
            amount = amount * amount * amount * ((amount) * (6 * amount - 15) + 10); 

            // On the last frame timeDiff can exceed the duration, and Color.Lerp clamps the weight
            // to 1.
            CameraReticule.color = Color.Lerp(defaultCameraReticuleColor, fadeCameraReticuleColor, amount);
            yield return null;
        }

        CameraReticule.enabled = false;
    }

    /// <summary>
    /// Saves a PNG named with the current time to the user's Documents folder.
    /// </summary>
    public static void CaptureScreenshot()
    {
        string ts = DateTime.Now.ToString("yyyy-MM-dd-hhmmss");
        string directory = StringUtility.GetStringBuilder(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "/cyririx_screenshot_", ts, "_src.png").ToString();

        // The screenshot is rendered at four times the screen resolution.
        int scale = 4;
        ScreenCapture.CaptureScreenshot(directory, scale);
    }
}
