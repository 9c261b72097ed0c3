/*
 * Drives a first-person player's audio in Unity: it loads clip sets from Resources folders,
 * creates its own audio sources, and plays footsteps, landings, clothing rustle, sliding, dragging
 * and narrative cues. Awake must run before anything plays, because it fills every clip field and
 * builds every source. Start then sets footstep volumes and fetches the walker that Update and
 * UpdateFootstepClips query. Each frame, Update plays clothing rustle while the player moves and,
 * about ten times a second, picks FootstepClips again from the surface, shoe state and running
 * state. PlayFootstep, which this class never calls itself, steps back and forth through that
 * array via HandleFootstepIndex, while trigger volumes on the audio layer, a custom surface name
 * and scene loads adjust which surface is used.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Rewired;

/// <summary>
/// Component that must sit on the player object next to a PhysicsFPSWalker, since Start fetches
/// that walker from its own transform and every movement-dependent method dereferences it.
/// </summary>
[Serializable]
public class PlayerAudio : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake so that creating the audio sources and finding the walker do not go through
    /// the transform property again.
    /// </summary>
    private Transform _transform;

    // Player Audio
    private AudioSource footstepAudio;
    /// <summary>
    /// Plays walking rustle and crouch one-shots; its volume is rewritten on every
    /// PlayClothingAudio call.
    /// </summary>
    private AudioSource clothingAudio;
    /// <summary>
    /// Carries the looping ear-ringing clip; it is on the Narration filter layer and has Doppler
    /// turned off, so the player's own movement does not bend its pitch.
    /// </summary>
    private AudioSource earAudio;
    private AudioSource legAudio;
    private AudioSource bodyAudio;
    /// <summary>
    /// Only PlaySlide, StopSlide and IsPlayingSlide use it, so a slide loop never cuts off a
    /// footstep or body sound.
    /// </summary>
    private AudioSource slidingAudio;
    private AudioSource armAudio;
    private AudioSource narrativeAudio;
    /// <summary>
    /// Holds the investigate loop, kept apart from the one-shot sources so starting or stopping the
    /// loop does not touch other cues.
    /// </summary>
    private AudioSource narrativeAudioBackground;
    /// <summary>
    /// Preferred source for one-shot cues; when it is already busy, GetNarrativeAudioSource falls
    /// back to narrativeAudio so two cues can overlap.
    /// </summary>
    private AudioSource narrativeAudioEffects;

    private PhysicsFPSWalker physicsWalker;
    private PlayerHelmet playerHelmet;
    public float WalkRate = 0.6f;
    public LayerMask FootstepLayerMask;
    [Tooltip("The default volume when walking")]
    public float FootstepDefaultVolume = 0.5f;
    /// <summary>
    /// Base volume for clothing rustle; PlayClothingAudio scales it by 0.6 or 1.25 depending on
    /// helmet and running state.
    /// </summary>
    public float ClothingAudioVolume = 0.15f;
    [Tooltip("The volume for sand footsteps since they stick out quite a bit more than others")]
    public float SandFootstepVolume = 0.25f;
    private AudioClip[] EarRinging;
    private AudioClip[] BarefeetFootsteps;
    private AudioClip[] PlasticFootsteps;
    private AudioClip[] GroundFootsteps;
    private AudioClip[] WaterFootsteps;
    private AudioClip[] MetalFootsteps;
    private AudioClip[] CushionFootsteps;
    private AudioClip[] WoodFootsteps;
    private AudioClip[] SandFootsteps;
    private AudioClip[] GlassFootsteps;
    private AudioClip[] LadderFootsteps;
    private AudioClip[] RunningBarefeetFootsteps;
    private AudioClip[] PlasticRunFootsteps;
    private AudioClip[] GroundRunFootsteps;
    private AudioClip[] WaterRunFootsteps;
    private AudioClip[] MetalRunFootsteps;
    private AudioClip[] CushionRunFootsteps;
    private AudioClip[] WoodRunFootsteps;
    private AudioClip[] SandRunFootsteps;
    private AudioClip[] GlassRunFootsteps;
    private AudioClip[] LandBarefeet;
    private AudioClip[] LandPlastic;
    private AudioClip[] LandGround;
    private AudioClip[] LandWater;
    private AudioClip[] LandMetal;
    private AudioClip[] LandCushion;
    private AudioClip[] LandWood;
    private AudioClip[] LandSand;
    private AudioClip[] LandGlass;
    private AudioClip[] LandLadder;
    private AudioClip[] ProneMovement;
    private AudioClip[] SlideLong;	    // Long Slide audio array
    private AudioClip[] SlideShort;     // Short Slide audio array
    private AudioClip[] DragConcrete;   // Drag Concrete audio array
    private AudioClip[] DragGround;     // Drag Ground audio array
    private AudioClip[] Crouch;
    private AudioClip[] ClothesWalking;
    private AudioClip[] GrassWalking;
    private AudioClip[] ArmThrow;
    private AudioClip[] SlowMotionSoundFX;
    private AudioClip[] GrabExamineSound;
    private AudioClip PuzzleSound;
    private AudioClip PuzzleClueSound;
    private AudioClip PuzzleClueSoundComplete;
    private AudioClip ConcentrateSound;
    private AudioClip ConcentrateMenuSound;
    private AudioClip ConcentrateSelectSound;
    private AudioClip PuzzleAcuitySound;
    private AudioClip FullScreenTextSound;
    private AudioClip FallSound;
    private AudioClip JumpGrabMetal;
    private AudioClip InvestigateEnableSound;
    private AudioClip InvestigateDisableSound;
    private AudioClip InvestigateLoopSound;
    [Tooltip("How much should the PhysicsFPSWalker ForceCorrectionSpeed be modified by ice")]
    public float FrictionIceModifier = 0.5f;
    /// <summary>
    /// Clip set that PlayFootstep steps through; it stays null until UpdateFootstepClips first
    /// runs, and until then PlayFootstep does nothing.
    /// </summary>
    private AudioClip[] FootstepClips;

    AudioClip deathSoundFX;

    private PlayerInventory playerInventory;
    private PlayerImageEffects playerImageEffects;
    private PlayerAttributes playerAttributes;
    private PlayerVocalAudio playerVocalAudio;

    /// <summary>
    /// Set from outside through SetCustomColliderName; any non-empty value overrides every surface
    /// lookup in UpdateFootstepClips, and scene loads clear it.
    /// </summary>
    private string customColliderName = null;
    /// <summary>
    /// Holds 0 until UpdateFootstepClips first runs, and 1 or FrictionIceModifier after that.
    /// </summary>
    private float groundFrictionModifier = 0;
    /// <summary>
    /// Layer index from LayerMask.NameToLayer; the trigger handlers react only to colliders on this
    /// layer.
    /// </summary>
    private int playerAudioLayer = 0;
    /// <summary>
    /// The most recent trigger on the audio layer that had a physics material; only this collider's
    /// exit clears a grass or sand flag.
    /// </summary>
    private Collider lastLayerCollider = null;

    private bool isWalkingInGrass = false;
    private bool isWalkingOnSand = false;

    /// <summary>
    /// Seconds since the footstep clip set was last picked; Update resets it once it passes 0.1.
    /// </summary>
    private float footstepCounter = 0;

    private bool playFootsteps = true;
    /// <summary>
    /// Position in FootstepClips for the next footstep; PlayFootstep clamps it whenever the array
    /// has shrunk under it.
    /// </summary>
    private int footstepIndex = 0;
    /// <summary>
    /// Direction of the back-and-forth walk through FootstepClips: true counts up, false counts
    /// down.
    /// </summary>
    private bool doIncrement = true;
    private bool waitForLand = false;

    public virtual AudioClip[] GetCurrentFootstepClips()
    {
        return FootstepClips;
    }

    /// <summary>
    /// Loads every AudioClip under Resources/Audio/PlayerAudio/&lt;directoryName&gt; and keeps
    /// those whose names start with the given prefix, in the order LoadAll returns them. Each call
    /// loads the whole folder again. An empty folder throws a UnityException. A folder with clips
    /// but no match returns an empty array, and callers that index [0] or pick at random then fail.
    /// </summary>
    public virtual AudioClip[] LoadAudioClipsByFilenameFilter(string directoryName, string name)
    {
        List<AudioClip> clipList = new List<AudioClip>();
        UnityEngine.Object[] clips = Resources.LoadAll("Audio/PlayerAudio/" + directoryName, typeof(AudioClip));
        if (null == clips || 0 == clips.Length) {
            throw new UnityException("No AudioClips loaded for " + directoryName + "/" + name);
        }
        foreach (AudioClip clip in clips) {
            // A plain prefix test, so "Slide Down Long" also matches any clip whose name continues
            // past that text.
            if (clip.name.StartsWith(name)) {
                clipList.Add(clip);
            }
        }
        return clipList.ToArray();
    }

    /// <summary>
    /// Fills every clip field from Resources; Awake calls it before any other setup. If a load
    /// throws, the fields after it stay unset and the rest of Awake does not run.
    /// </summary>
    public virtual void LoadAllAudioClips()
    {
        // Loads Ear Ringing lines
        EarRinging = LoadAudioClipsByFilenameFilter("Ear", "Ear Ringing");

        // Loads the Audio Clips for Barefeet walking
        BarefeetFootsteps = LoadAudioClipsByFilenameFilter("Barefeet", "soft_barefoot");	

        // Loads the Audio Clips for Plastic walking
        PlasticFootsteps = LoadAudioClipsByFilenameFilter("Plastic", "Footsteps, Walking");	

        // Loads the Audio Clips for Ground walking
        GroundFootsteps = LoadAudioClipsByFilenameFilter("Ground", "STEPS Dirt, Walk");	

        // Loads the Audio Clips for Water walking
        WaterFootsteps = LoadAudioClipsByFilenameFilter("Water", "STEPS Water, Walk");

        // Loads the Audio Clips for Metal walking
        MetalFootsteps = LoadAudioClipsByFilenameFilter("Metal", "Steps Metal, Walk");

        // Loads the Audio Clips for Cushion walking
        CushionFootsteps = LoadAudioClipsByFilenameFilter("Cushion", "Walk Cushion");

        // Loads the Audio Clips for Wood walking
        WoodFootsteps = LoadAudioClipsByFilenameFilter("Wood", "STEPS Wood, Dense, Walk");

        // Loads the Audio Clips for Sand walking
        SandFootsteps = LoadAudioClipsByFilenameFilter("Sand", "STEPS Sand, Walk");

        // Loads the Audio Clips for Glass walking
        GlassFootsteps = LoadAudioClipsByFilenameFilter("Glass", "STEPS Wood, Dense, Walk");	 

        // Loads the Audio Clips for Ladder walking
        LadderFootsteps = LoadAudioClipsByFilenameFilter("Ladder", "Ladder_Step");			
        
        // Loads the Audio Clips for running barefoot
        RunningBarefeetFootsteps = LoadAudioClipsByFilenameFilter("Barefeet", "soft_barefoot");	
        
        // Loads the Audio Clips for running plastic
        PlasticRunFootsteps = LoadAudioClipsByFilenameFilter("Plastic", "Footsteps, Running");

        // Loads the Audio Clips for running ground
        GroundRunFootsteps = LoadAudioClipsByFilenameFilter("Ground", "STEPS Dirt, Run");

        // Loads the Audio Clips for running water
        WaterRunFootsteps = LoadAudioClipsByFilenameFilter("Water", "STEPS Water, Walk");

        // Loads the Audio Clips for running metal
        MetalRunFootsteps =	LoadAudioClipsByFilenameFilter("Metal", "Steps Metal, Run");

        // Loads the Audio Clips for running cushion
        CushionRunFootsteps = LoadAudioClipsByFilenameFilter("Cushion", "Walk Cushion");	
        
        // Loads the Audio Clips for running wood
        WoodRunFootsteps = LoadAudioClipsByFilenameFilter("Wood", "STEPS Wood, Dense, Walk");	

        // Loads the Audio Clips for running sand
        SandRunFootsteps = LoadAudioClipsByFilenameFilter("Sand", "STEPS Sand, Run");

        // Loads the Audio Clips for running glass
        GlassRunFootsteps =	LoadAudioClipsByFilenameFilter("Glass", "STEPS Wood, Dense, Walk");

        // Sets the landing sounds to the running sounds
        LandBarefeet = RunningBarefeetFootsteps;	
        // Each Land array refers to the same array object as the footstep field on its right; no
        // new clips load, so PlayLand picks from those sets.
        LandPlastic = PlasticRunFootsteps;		    
        LandGround = GroundFootsteps;	            
        LandWater = WaterRunFootsteps;		        
        LandMetal = MetalRunFootsteps;	
        LandCushion = CushionRunFootsteps;		    
        LandWood = WoodRunFootsteps;	
        LandSand = SandFootsteps;			        
        LandGlass = SandRunFootsteps;	            
        LandLadder = LadderFootsteps;	
        // Loads the ProneMovement Audio Clips	
        ProneMovement = LoadAudioClipsByFilenameFilter("Misc", "Prone Move");		
        // Loads the Slide Audio Clips	
        SlideLong = LoadAudioClipsByFilenameFilter("Misc", "Slide Down Long");		
        // Loads the Slide Audio Clips	
        SlideShort = LoadAudioClipsByFilenameFilter("Misc", "Slide Down Short");
        // Loads the Concrete Drag Audio Clips	
        DragConcrete = LoadAudioClipsByFilenameFilter("Misc", "Drag Concrete");
        // Loads the Ground Drag Audio Clips		
        DragGround = LoadAudioClipsByFilenameFilter("Misc", "Drag Concrete");
        // Loads the Crouch Audio Clips	
        Crouch = LoadAudioClipsByFilenameFilter("Misc", "Crouching");
        // Loads the Player clothes walking Audio Clips
        ClothesWalking = LoadAudioClipsByFilenameFilter("Misc", "Player Clothes Walking");
        // Loads the grass walking Audio Clips
        GrassWalking = LoadAudioClipsByFilenameFilter("Grass", "Player Clothes Walking Grass");
        // Loads the player arm throwing Audio Clips
        ArmThrow = LoadAudioClipsByFilenameFilter("Misc", "Player Throw");
        // Loads the player slow motion Audio Clips
        SlowMotionSoundFX = LoadAudioClipsByFilenameFilter("Misc", "TIME_WARP_Stop_04");
        // Loads the player ledge grab examine audio
        GrabExamineSound = LoadAudioClipsByFilenameFilter("Misc", "GrabExamineSound");
        
        // Loads the player grabbing metal audio
        JumpGrabMetal = LoadAudioClipsByFilenameFilter("Misc", "Jump Grab Metal")[0];
        // Loads the player concentration mode audio
        ConcentrateSound = LoadAudioClipsByFilenameFilter("Misc", "ConcentrateSound")[0];
        ConcentrateMenuSound = LoadAudioClipsByFilenameFilter("Misc", "ConcentrateMenuSound")[0];
        ConcentrateSelectSound = LoadAudioClipsByFilenameFilter("Misc", "ConcentrateSelectSound")[0];

        // Loads the player puzzle audio
        PuzzleSound = LoadAudioClipsByFilenameFilter("Misc", "PuzzleStart")[0];
        PuzzleClueSound = LoadAudioClipsByFilenameFilter("Misc", "PuzzleClueStart")[0];
        PuzzleClueSoundComplete = LoadAudioClipsByFilenameFilter("Misc", "PuzzleClueComplete")[0];
        PuzzleAcuitySound = LoadAudioClipsByFilenameFilter("Misc", "PuzzleComplete")[0];

        // Load the falling audio
        FallSound = LoadAudioClipsByFilenameFilter("Misc", "FallSound")[0];

        // Load the fullscreen/narrative text audio
        FullScreenTextSound = LoadAudioClipsByFilenameFilter("Misc", "FullScreenTextSound")[0];

        // Load the investigate audio
        InvestigateEnableSound = LoadAudioClipsByFilenameFilter("Misc", "InvestigateEnableSound")[0];
        InvestigateDisableSound = LoadAudioClipsByFilenameFilter("Misc", "InvestigateDisableSound")[0];
        InvestigateLoopSound = LoadAudioClipsByFilenameFilter("Misc", "InvestigateLoopSound")[0];

        // Palyer Death Sound
        deathSoundFX = LoadAudioClipsByFilenameFilter("Misc", "DeathSoundFX")[0];
    }


    // Use this for initialization
    public virtual void Awake()
    {
        // Runs first so that the audio sources below can attach to this component's own game
        // object.
        _transform = transform;

        // Load the audioclips
        LoadAllAudioClips();

        // Get references
        Transform playerTransform = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        PlayerManager playerManager = (PlayerManager)playerTransform.GetComponent(typeof(PlayerManager));
        playerInventory = playerManager.GetPlayerInventory();
        playerVocalAudio = playerManager.GetPlayerVocalAudio();
        playerImageEffects = playerManager.GetPlayerImageEffects();
        playerAttributes = playerManager.GetPlayerAttributes();

        // NameToLayer returns -1 for an undefined layer name, and then no collider's layer matches
        // in the trigger handlers.
        playerAudioLayer = LayerMask.NameToLayer("PlayerAudioLayer");

        // Instantiate Audio Sources
        AudioManager audioManager = AudioManager.GetInstance();
        // Each category gets its own AudioSource on this object, so a footstep, a rustle and a
        // narrative cue can sound at the same time without replacing each other's clip.
        footstepAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Player, "_footsteps");
        clothingAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Player, "_clothing");
        earAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Narration, "_ear");
        legAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Player, "_leg");
        bodyAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Player, "_body");
        armAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Player, "_arm");
        narrativeAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Narration, "_narrative");
        narrativeAudioBackground = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Narration, "_narrative_background");
        narrativeAudioEffects = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Narration, "_narrative_effects");
        slidingAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Player, "_sliding");
        // Narrative sources skip the source's effects and reverb zones, so cues sound the same
        // wherever the player stands.
        narrativeAudio.bypassEffects = true;
        narrativeAudio.bypassReverbZones = true;
        narrativeAudioBackground.bypassEffects = true;
        narrativeAudioBackground.bypassReverbZones = true;
        narrativeAudioEffects.bypassEffects = true;
        narrativeAudioEffects.bypassReverbZones = true;

        playerHelmet = playerManager.GetPlayerHelmet();

        // Sets a starting level; PlayClothingAudio writes the volume again before every rustle.
        clothingAudio.volume = ClothingAudioVolume;

        earAudio.dopplerLevel = 0;

        // Handle this so we can safely remove our OnDestroy later
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public virtual void VerifyAudioFiles()
    {

    }

    public virtual void OnDestroy()
    {
    }

    public virtual AudioClip GetPuzzleSoundFX()
    {
        return PuzzleSound;
    }

    /// <summary>
    /// Coroutine that starts a random ear-ringing clip and fades it out over 14 seconds; it does
    /// nothing while earAudio is already playing. Starting volume is random in [0.32, 0.43] and
    /// pitch in [0.9, 1.0], since the float Random.Range includes both ends.
    /// </summary>
    public virtual IEnumerator StartRingingEars()
    {
        if (!earAudio.isPlaying)
        {
            // The integer Random.Range excludes its upper bound, so the index stays within
            // 0..Length-1; an empty array makes this index throw.
            earAudio.clip = EarRinging[UnityEngine.Random.Range(0, EarRinging.Length)];
            earAudio.volume = UnityEngine.Random.Range(0.32f, 0.43f);
            earAudio.pitch = UnityEngine.Random.Range(0.9f, 1.0f);
            earAudio.loop = true;
            earAudio.Play();

            float duration = 14; //in seconds
            float startTime = Time.time;
            float timeDiff = Time.time - startTime;
            float amount = 0;
            float start = earAudio.volume;
            float end = 0;
            // Linear fade, one step per frame. For example, a start of 0.4 with timeDiff at 7 s
            // gives amount 0.5 and volume 0.2. The loop ends on the first frame where timeDiff
            // reaches 14, with volume at or near 0.
            while (timeDiff < duration) {
                timeDiff = Time.time - startTime;
                amount = timeDiff / duration;
                earAudio.volume = Mathf.Lerp(start, end, amount);
                yield return null;
            }
        }
    }

    // Use this for initialization
    public virtual void Start()
    {
        // Walking and landing sources start at the same default; PlayFootstep later sets
        // footstepAudio to the current surface volume.
        footstepAudio.volume = FootstepDefaultVolume;
        legAudio.volume = FootstepDefaultVolume;

        // Fetched here rather than in Awake, so Update and UpdateFootstepClips need Start to have
        // run before they touch physicsWalker.
        physicsWalker = (PhysicsFPSWalker)_transform.GetComponent(typeof(PhysicsFPSWalker));
    }

    /// <summary>
    /// Value set by the last UpdateFootstepClips: 1 normally, or FrictionIceModifier (0.5 by
    /// default) on ice with shoes.
    /// </summary>
    public virtual float GetGroundFrictionModifier()
    {
        return groundFrictionModifier;
    }

    /// <summary>
    /// Passing null or "" removes the override, since UpdateFootstepClips ignores empty names.
    /// </summary>
    public virtual void SetCustomColliderName(string name)
    {
        customColliderName = name;
    }

    /// <summary>
    /// Picks FootstepClips and groundFrictionModifier from the current surface. The surface name
    /// comes, in priority order, from prone state, then a sand trigger, then the collider under the
    /// feet while stepping over an obstacle, then the ground raycast; a custom name overrides all
    /// four. For example, wearing shoes, running and an "Ice" material gives GroundRunFootsteps
    /// with modifier 0.5.
    /// </summary>
    public virtual void UpdateFootstepClips()
    {
        string colliderName = "Ground";

        if (physicsWalker.IsProne())
        {
            colliderName = "Prone";
        }
        else if (isWalkingOnSand)
        {
            colliderName = "Sand";
        }
        else if (physicsWalker.GetPlayerDirection().IsSteppingOverObstacle())
        {
            // While stepping over an obstacle, the feet raycast is used instead of the ground
            // raycast, since the ground hit may be the floor beside the obstacle.
            RaycastHit finalFootstepHit = physicsWalker.GetPlayerDirection().GetFeetHit();
            if (finalFootstepHit.collider) {
                Collider col = finalFootstepHit.collider;
                if (col) {
                    if (col.sharedMaterial) {
                        // Material names are matched exactly, case included, against the switch
                        // labels below; any unlisted name falls to the default clips.
                        colliderName = col.sharedMaterial.name;
                    }
                    else {
                        // With no physics material, the fallback is "Ground" in caves, "Plastic"
                        // indoors, and "Ground" everywhere else, the same as in
                        // GetBestGroundColliderName.
                        if (playerVocalAudio.IsCaveLevel()) {
                            colliderName = "Ground";
                        } else if (playerHelmet.IsIndoors()) {
                            colliderName = "Plastic";
                        } else {
                            colliderName = "Ground";
                        }
                    }
                }
            }
            else {
                if (playerVocalAudio.IsCaveLevel()) {
                    colliderName = "Ground";
                } else if (playerHelmet.IsIndoors()) {
                    colliderName = "Plastic";
                } else {
                    colliderName = "Ground";
                }
            }
        }
        else
        {
            colliderName = GetBestGroundColliderName();
        }

        if (!String.IsNullOrEmpty(customColliderName))
        {
            colliderName = customColliderName;
        }

        // Reset ground friction modifier
        groundFrictionModifier = 1.0f;

        // Without shoes there are fewer sets to choose from: ladder first, then any running gait,
        // then water and sand for walking. Ice gives no friction change here.
        if (!playerInventory.HasShoes())		// Barefoot
        {
            if (colliderName == "Ladder")
            {
                FootstepClips = LadderFootsteps;
            }
            else if (physicsWalker.IsRunning())
            {
                FootstepClips = RunningBarefeetFootsteps;
            }
            else
            {
                switch (colliderName)
                {
                    case "Water":
                        FootstepClips = WaterRunFootsteps;					
                        break;
                    case "Sand":
                        FootstepClips = SandRunFootsteps;
                        break;
                    default:
                        FootstepClips = BarefeetFootsteps;
                        break;
                }						
            }
        }
        else
        {
            // With shoes, the running and walking switches cover the same surface names and differ
            // only in run or walk clip sets. Ice and Concrete use the Ground sets.
            if (physicsWalker.IsRunning())			// Player is running
            {
                switch (colliderName)
                {
                    case "Ice":
                        FootstepClips = GroundRunFootsteps;
                        groundFrictionModifier = FrictionIceModifier;
                        break;
                    case "Concrete":
                        FootstepClips = GroundRunFootsteps;
                        break;
                    case "Ground":
                        FootstepClips = GroundRunFootsteps;
                        break;
                    case "Sand":
                        FootstepClips = SandRunFootsteps;
                        break;
                    case "Metal":
                        FootstepClips = MetalRunFootsteps;
                        break;
                    case "Water":
                        FootstepClips = WaterRunFootsteps;
                        break;
                    case "Cushion":
                        FootstepClips = CushionRunFootsteps;
                        break;
                    case "Wood":
                        FootstepClips = WoodRunFootsteps;
                        break;
                    case "Plastic":
                        FootstepClips = PlasticRunFootsteps;
                        break;
                    case "Prone":
                        FootstepClips = ProneMovement;
                        break;
                    case "Glass":
                        FootstepClips = GlassRunFootsteps;
                        break;
                    case "Ladder":
                        FootstepClips = LadderFootsteps;
                        break;
                    default:
                        FootstepClips = GroundRunFootsteps;
                        break;
                }
            }
            else	// Player is walking
            {
                switch (colliderName)
                {
                    case "Ice":
                        FootstepClips = GroundFootsteps;
                        groundFrictionModifier = FrictionIceModifier;
                        break;
                    case "Concrete":
                        FootstepClips = GroundFootsteps;
                        break;
                    case "Ground":
                        FootstepClips = GroundFootsteps;
                        break;
                    case "Sand":
                        FootstepClips = SandFootsteps;
                        break;
                    case "Metal":
                        FootstepClips = MetalFootsteps;
                        break;
                    case "Water":
                        FootstepClips = WaterFootsteps;
                        break;
                    case "Cushion":
                        FootstepClips = CushionFootsteps;
                        break;
                    case "Wood":
                        FootstepClips = WoodFootsteps;
                        break;
                    case "Plastic":
                        FootstepClips = PlasticFootsteps;
                        break;
                    case "Prone":
                        FootstepClips = ProneMovement;
                        break;
                    case "Glass":
                        FootstepClips = GlassFootsteps;
                        break;
                    case "Ladder":
                        FootstepClips = LadderFootsteps;
                        break;
                    default:
                        FootstepClips = GroundFootsteps;
                        break;
                }

            }
        }
    }

    ///////////////////////////////////////////
    ///  Trigger handling for custom colliders
    ///////////////////////////////////////////

    public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode) {
        if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" ||
            loadedScene.name == "EscapeLoadGame") {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
        SetCustomColliderName(null);
        isWalkingInGrass = false;
        isWalkingOnSand = false;
        lastLayerCollider = null;
    }

    /// <summary>
    /// Only audio-layer triggers with a physics material count. "Grass" and "Sand" set their flags,
    /// while any other material name only becomes lastLayerCollider.
    /// </summary>
    public virtual void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == playerAudioLayer) {
            if (col.sharedMaterial) {
                string name = col.sharedMaterial.name;
                if (name == "Grass") {
                    isWalkingInGrass = true;
                } else if (name == "Sand") {
                    isWalkingOnSand = true;
                }
                lastLayerCollider = col;
            }
        }
    }

    /// <summary>
    /// A flag is cleared only when the collider leaving is the one most recently entered. For
    /// example, entering grass volume A and then sand volume B makes B the last collider, so
    /// leaving A keeps isWalkingInGrass true.
    /// </summary>
    public virtual void OnTriggerExit(Collider col)
    {
        if (col.gameObject.layer == playerAudioLayer && col == lastLayerCollider) {
            if (col.sharedMaterial) {
                string name = col.sharedMaterial.name;
                if (name == "Grass") {
                    isWalkingInGrass = false;
                } else if (name == "Sand") {
                    isWalkingOnSand = false;
                }
            }
        }
    }

    /// <summary>
    /// Plays directly on narrativeAudioEffects at full volume, replacing any clip that source was
    /// playing.
    /// </summary>
    public virtual void PlayDeathSoundFX()
    {
        narrativeAudioEffects.clip = deathSoundFX;
        narrativeAudioEffects.volume = 1f;
        narrativeAudioEffects.Play();
    }


    /**
	 * Plays a clothing audio slice at the current moment.
	 */
    private void PlayClothingAudio(AudioClip clip)
    {
        clothingAudio.volume = ClothingAudioVolume;

        // handle different movement states and noise output
        if (playerHelmet.HasHelmet()) {
            if (playerHelmet.IsClosed()) {
                clothingAudio.volume = ClothingAudioVolume * 0.6f;
            }
        } else if (physicsWalker.IsRunning()) {
            clothingAudio.volume = ClothingAudioVolume * 1.25f;
        }
        clothingAudio.clip = clip;
        clothingAudio.Play();
    }

    /// <summary>
    /// Clothing rustle starts only once the previous clip ends, so rustles never overlap. Grass
    /// rustle comes before suit rustle, and with neither, nothing plays.
    /// </summary>
    public virtual void Update()
    {
        // do footstep sounds
        if (physicsWalker.IsWalking() || physicsWalker.GetPlayerDirection().IsSteppingOverObstacle())
        {
            if (!clothingAudio.isPlaying)
            {
                // Custom clink
                if (isWalkingInGrass) {
                    PlayClothingAudio(GrassWalking[UnityEngine.Random.Range(0, GrassWalking.Length)]);
                } else if (playerInventory.HasSuit()) {
                    PlayClothingAudio(ClothesWalking[UnityEngine.Random.Range(0, ClothesWalking.Length)]);
                }
            }
            
        }

        // Reset the footsteps sound so it is faster and more realistic.
        if (footstepCounter > 0.1f)
        {
            footstepCounter = 0;
            UpdateFootstepClips();
        }
        footstepCounter += Time.deltaTime;
    }


    /// <summary>
    /// Toggles whether footstep audio should be played
    /// </summary>
    /// <param name="doPlay">Do play</param>
    public virtual void PlayFootstepAudio(bool doPlay)
    {
        playFootsteps = doPlay;
    }

    /**
	 * Handle footstep index state management (where we ping pong our way through the footstep audio files)
	 */
    public virtual void HandleFootstepIndex()
    {
        // A one-clip set has length minus one equal to 0. The index then steps 0, 1, and
        // PlayFootstep clamps it back to 0 before the next lookup.
        if (footstepIndex == FootstepClips.Length - 1 && footstepIndex > 0)
        {
            doIncrement = false;
        } else if (footstepIndex > FootstepClips.Length - 1) {
            footstepIndex = 0;
            doIncrement = true;
        } else if (footstepIndex <= 0) {
            doIncrement = true;
        }

        if (doIncrement) {
            footstepIndex++;
        } else {
            footstepIndex--;
        }
    }


    /// <summary>
    /// Gets the volume of the footstep audio
    /// </summary>
    /// <returns>float</returns>
    public virtual float GetCurrentFootstepVolume()
    {
        float vol = FootstepDefaultVolume;
        if (isWalkingOnSand) {
            vol = SandFootstepVolume;
        }
        return vol;
    }

    public virtual bool DoPlayFootsteps()
    {
        return playFootsteps;
    }

    /// <summary>
    /// Plays the next footstep in the footstep array
    /// </summary>
    public virtual void PlayFootstep()
    {
        if (null != FootstepClips && FootstepClips.Length > 0) {
            // Handles a set that shrank after a surface change: an index of 4 against three clips
            // plays clip 2, and the walk then turns downward.
            if (footstepIndex >= FootstepClips.Length) {
                footstepIndex = FootstepClips.Length - 1;
            }
            footstepAudio.clip = FootstepClips[footstepIndex];
            footstepAudio.volume = GetCurrentFootstepVolume();
            footstepAudio.Play();
            HandleFootstepIndex();
        }
    }

    public virtual void PlaySlowMotionSoundFX()
    {
        PlaySlowMotionSoundFX(1.0f);
    }

    /// <summary>
    /// A negative pitch plays the clip backward. timeSamples is set to the last sample so that
    /// reverse playback starts from the end instead of stopping at once. The reversed version plays
    /// at 0.7 volume, and forward at 1.0.
    /// </summary>
    public virtual void PlaySlowMotionSoundFX(float pitch)
    {
        if (null != SlowMotionSoundFX && SlowMotionSoundFX.Length > 0)
        {
            narrativeAudioEffects.clip = SlowMotionSoundFX[UnityEngine.Random.Range(0, SlowMotionSoundFX.Length)];
            narrativeAudioEffects.pitch = pitch;
            if (pitch < 0) {
                narrativeAudioEffects.timeSamples = narrativeAudioEffects.clip.samples - 1;
                narrativeAudioEffects.volume = 0.7f;
            } else {
                narrativeAudioEffects.volume = 1.0f;
            }
            narrativeAudioEffects.Play();
        }
    }

    /// <summary>
    /// Uses narrativeAudioEffects unless it is busy, then narrativeAudio. Both may be busy, in
    /// which case the one-shot adds onto narrativeAudio.
    /// </summary>
    private AudioSource GetNarrativeAudioSource() {
        return narrativeAudioEffects.isPlaying ? narrativeAudio : narrativeAudioEffects;
    }

    public virtual void PlayGrabExamineSoundFX()
    {
        UnityEngine.Debug.Log ("PlayerAudio: playing grab examine sound effect");
        AudioSource source = GetNarrativeAudioSource();

        // No empty-array check here, unlike PlayArmThrow; the clip set must hold at least one
        // clip.
        source.PlayOneShot(GrabExamineSound[UnityEngine.Random.Range(0, GrabExamineSound.Length)], 1);
    }

    public virtual void PlayPuzzleCompleteSoundFX()
    {
        AudioSource source = GetNarrativeAudioSource();
        // PlayOneShot's second argument scales the source's current volume, so these cues also
        // depend on what the last Play call set that volume to.
        source.PlayOneShot(PuzzleAcuitySound, 0.5f);
    }

    public virtual void PlayPuzzleSoundFX()
    {
        AudioSource source = GetNarrativeAudioSource();
        source.PlayOneShot(PuzzleSound, 0.8f);
    }

    public virtual void PlayPuzzleClueSoundFX()
    {
        AudioSource source = GetNarrativeAudioSource();
        source.PlayOneShot(PuzzleClueSound, 0.45f);
    }

    public virtual void PlayPuzzleClueCompleteSoundFX()
    {
        AudioSource source = GetNarrativeAudioSource();
        source.PlayOneShot(PuzzleClueSoundComplete, 0.45f);
    }

    public virtual void PlayInvestigateEnableSound()
    {
        AudioSource source = GetNarrativeAudioSource();
        source.PlayOneShot(InvestigateEnableSound, 0.35f);
    }

    public virtual void PlayJumpGrabMetalSound()
    {
        AudioSource source = GetNarrativeAudioSource();
        source.PlayOneShot(JumpGrabMetal, 0.45f);
    }

    public virtual void PlayFallSound()
    {
        AudioSource source = GetNarrativeAudioSource();
        source.PlayOneShot(FallSound, 0.45f);
    }

    public virtual void PlayInvestigateDisableSound()
    {
        AudioSource source = GetNarrativeAudioSource();
        source.PlayOneShot(InvestigateDisableSound, 0.35f);
    }

    /// <summary>
    /// Pitch 0.8 lowers and slows the loop; because the background source has its own clip,
    /// one-shot cues on the other narrative sources play over it.
    /// </summary>
    public virtual void StartPlayingInvestigateLoopSound()
    {
        narrativeAudioBackground.clip = InvestigateLoopSound;
        narrativeAudioBackground.pitch = 0.8f;
        narrativeAudioBackground.volume = 0.14f;
        narrativeAudioBackground.loop = true;
        narrativeAudioBackground.Play();
    }

    public virtual void StopPlayingInvestigateLoopSound()
    {
        // loop is cleared as well as Stop, so a later Play of another clip on this source does not
        // repeat.
        narrativeAudioBackground.loop = false;
        narrativeAudioBackground.Stop();
    }

    public virtual void PlayFullScreenTextSoundFX()
    {
        AudioSource source = GetNarrativeAudioSource();
        source.PlayOneShot(FullScreenTextSound, 0.8f);
    }

    public virtual void PlayConcentrateSound()
    {
        AudioSource source = GetNarrativeAudioSource();
        source.PlayOneShot(ConcentrateSound, 0.8f);
    }

    public virtual void PlayConcentrateMenuSound()
    {
        AudioSource source = GetNarrativeAudioSource();
        source.PlayOneShot(ConcentrateMenuSound, 0.8f);
    }

    public virtual void PlayConcentrateSelectSound()
    {
        AudioSource source = GetNarrativeAudioSource();
        source.PlayOneShot(ConcentrateSelectSound, 0.8f);
    }

    public virtual void PlayArmThrow()
    {
        if (null != ArmThrow && ArmThrow.Length > 0)
        {
            armAudio.PlayOneShot(ArmThrow[UnityEngine.Random.Range(0, ArmThrow.Length)], 1);
        }
    }

    public virtual bool IsPlayingFootsteps()
    {
        return footstepAudio.isPlaying;
    }

    public virtual bool IsPlayingbodyAudio()
    {
        return bodyAudio.isPlaying;
    }

    public virtual void PlaySlide()
    {
        // Does not restart while a slide is already sounding, so calling this every frame keeps
        // one continuous loop; StopSlide ends it.
        if (null != SlideLong && SlideLong.Length > 0 && !slidingAudio.isPlaying)
        {
            slidingAudio.clip = SlideLong[UnityEngine.Random.Range(0, SlideLong.Length)];
            slidingAudio.loop = true;
            slidingAudio.Play();
        }
    }

    public virtual bool IsPlayingSlide()
    {
        return slidingAudio.isPlaying;
    }

    public virtual void StopSlide()
    {
        slidingAudio.Stop();
    }

    // called when the wounded soldier/officer level are enabled and the player has dragged the officer
    public virtual IEnumerator PlayDragConcrete()
    {
        if (null != DragConcrete && DragConcrete.Length > 0)
        {
            bodyAudio.clip = DragConcrete[UnityEngine.Random.Range(0, DragConcrete.Length)];
            bodyAudio.Play();
        }
        yield return 0.0f;
    }

    // called when the wounded soldier/officer level are enabled and the player has dragged the officer
    public virtual IEnumerator PlayDragGround()
    {
        if (null != DragGround && DragGround.Length > 0)
        {
            bodyAudio.clip = DragGround[UnityEngine.Random.Range(0, DragGround.Length)];
            bodyAudio.Play();
        }
        yield return 0.0f;
    }

    public virtual void PlayCrouch()
    {
        // Crouch rustle plays only while wearing the suit. The one-shot scale of
        // ClothingAudioVolume multiplies the clothing source's own volume, which is already near
        // that value.
        if (null != Crouch && Crouch.Length > 0 && playerInventory.HasSuit())
        {
            clothingAudio.PlayOneShot(Crouch[UnityEngine.Random.Range(0, Crouch.Length)], ClothingAudioVolume);
        }
    }

    /// <summary>
    /// Returns the material name of the ground-raycast collider, or a fallback when there is no
    /// collider or no material. Every branch assigns a value, so the result is never null. For
    /// example, no hit indoors outside a cave gives "Plastic".
    /// </summary>
    public virtual string GetBestGroundColliderName()
    {
        string colliderName = null;

        RaycastHit groundHit = physicsWalker.GetPlayerDirection().GetGroundHit();
        Collider col = groundHit.collider;
        if (col) {
            if (col.sharedMaterial) {
                colliderName = col.sharedMaterial.name;
            }
            else {
                if (playerVocalAudio.IsCaveLevel()) {
                    colliderName = "Ground";
                } else if (playerHelmet.IsIndoors()) {
                    colliderName = "Plastic";
                } else {
                    colliderName = "Ground";
                }
            }
        }
        else {
            if (playerVocalAudio.IsCaveLevel()) {
                colliderName = "Ground";
            } else if (playerHelmet.IsIndoors()) {
                colliderName = "Plastic";
            } else {
                colliderName = "Ground";
            }
        }
        return colliderName;
    }

    // Called when the player has fallen or jumped
    public virtual void PlayLand()
    {
        UnityEngine.Debug.Log("PlayerAudio: playing land");
        AudioClip clip = null;

        float audioVol = 1;
        string colliderName = GetBestGroundColliderName();

        if (!playerInventory.HasShoes())		// Barefoot
        {
            audioVol = 1.0f;
            switch (colliderName) {
                case "Sand":
                    clip = LandSand[UnityEngine.Random.Range(0, LandSand.Length)];
                    break;
                case "Water":
                    clip = LandWater[UnityEngine.Random.Range(0, LandWater.Length)];
                    break;
                case "Ladder":
                    clip = LandLadder[UnityEngine.Random.Range(0, LandLadder.Length)];
                    break;
                default:
                    clip = LandBarefeet[UnityEngine.Random.Range(0, LandBarefeet.Length)];
                    break;
            }
        }
        else
        {
            if (playerHelmet.IsIndoors()) {
                audioVol = 1.5f;
            } else {
                audioVol = 2.2f;
            }

            switch (colliderName) {
                case "Plastic":
                    clip = LandPlastic[UnityEngine.Random.Range(0, LandPlastic.Length)];
                    break;
                case "Ground":
                    clip = LandGround[UnityEngine.Random.Range(0, LandGround.Length)];
                    break;
                case "Sand":
                    clip = LandSand[UnityEngine.Random.Range(0, LandSand.Length)];
                    break;
                case "Water":
                    clip = LandWater[UnityEngine.Random.Range(0, LandWater.Length)];
                    break;
                case "Metal":
                    clip = LandMetal[UnityEngine.Random.Range(0, LandMetal.Length)];
                    break;
                case "Cushion":
                    clip = LandCushion[UnityEngine.Random.Range(0, LandCushion.Length)];
                    break;
                case "Wood":
                    clip = LandWood[UnityEngine.Random.Range(0, LandWood.Length)];
                    break;
                case "Glass":
                    clip = LandGlass[UnityEngine.Random.Range(0, LandGlass.Length)];
                    break;
                case "Ladder":
                    clip = LandLadder[UnityEngine.Random.Range(0, LandLadder.Length)];
                    break;
                // Unknown surface names with shoes use Plastic indoors and Ground elsewhere. This
                // fallback sits inside the switch because a material name can be any string.
                default:
                    if (playerHelmet.IsIndoors()) {
                        clip = LandPlastic[UnityEngine.Random.Range(0, LandPlastic.Length)];
                    } else {
                        clip = LandGround[UnityEngine.Random.Range(0, LandGround.Length)];
                    }
                    break;
            }

        }
        // PlayOneShot layers the landing over any footstep still sounding on legAudio, rather than
        // replacing it.
        legAudio.PlayOneShot(clip, audioVol);
    }

    public virtual void Main()
    {

    }
}
