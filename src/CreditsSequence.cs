/*
 * Runs an end-of-game credits scene. Awake caches the player and its managers, and Start then
 * prepares the scene: it shows the reticule, passes a zero vector to the walker's gravity update,
 * stands the player up, and starts pushing loose rigidbodies around. After WaitToStart it starts
 * the music playlist, and two seconds later it begins fading the credits in and out. Alongside all
 * this, Update changes the tunnel speed every frame based on how close the player is to the
 * tunnel.
 */
using System.Collections;
using System.Collections.Generic;
using TunnelEffect;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

using TMPro;
using Rewired;

[System.Serializable]
public class CreditsSequence : MonoBehaviour
{
    public AudioClip[] CreditsMusicPlaylist;

    public float MaxTunnelSpeed = 2f;
    public float MinTunnelSpeed = 0.2f;

    public AudioSource PlaylistSpeaker;
    public AudioSource NomoniCommanderSpeaker;
    public TextMeshPro NomoniCommanderText;

    /// <summary>
    /// Entries may contain a literal backslash-n sequence, which RunCreditScroll turns into a real
    /// line break.
    /// </summary>
    public string[] CreditsScroll;
    public float DurationPerCredit = 1.25f;
    public float DurationPerFade = 1.15f;
    public float WaitToStart = 3f; //To transition to the music playlist 
    public float WaitToStartNomoniCommanderSpeaker = 25f;

    public TunnelFX2 Tunnel;
    public float TunnelSpeedModifier = 2.5f; //The extent that it is modified
    public float TunnelSpeedModRate = 5f;

    public float RigidbodyTorqueModifier = 1.5f;
    public float RigidbodyForceModifier = 1.5f;


    //Utility Fields    
    Transform _transform;
    TextMeshProUGUI textMeshPro;
    GameDataManager gameDataManager;
    PlayerVocalAudio playerVocalAudio;
    PlayerManager playerManager;
    AudioManager audioManager;
    PhysicsFPSWalker physicsFPSWalker;

    Transform player;
    Rigidbody[] sceneRigidbodies;
    /// <summary>
    /// Velocity state for Mathf.SmoothDamp, which carries it between frames, so only Update should
    /// write to it.
    /// </summary>
    float tunnelModifier;
    float activeSpeed;

    public void Awake()
    {
        _transform = transform;
        textMeshPro = (TextMeshProUGUI)_transform.GetComponent(typeof(TextMeshProUGUI));

        // Needs an object tagged "Player" in the scene, because the player's managers are read
        // from its PlayerManager.
        player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerVocalAudio = playerManager.GetPlayerVocalAudio();
        physicsFPSWalker = playerManager.GetPhysicsFPSWalker();

        audioManager = AudioManager.GetInstance();
        gameDataManager = GameDataManager.GetInstance();
    }

    public IEnumerator Start()
    {
        playerManager.ForceShowReticule(true);
        StartCoroutine(InitializeRigidbodies());
        physicsFPSWalker.UpdatePlayerAndGravity(new Vector3(0, 0, 0));
        if (physicsFPSWalker.IsProne() || physicsFPSWalker.IsCrouching())
            StartCoroutine(physicsFPSWalker.StandUp());

        textMeshPro.text = CreditsScroll[0]; //So we have the size for the parent to be scaled.
        Color start = Color.white;
        start.a = 0;
        textMeshPro.color = start;

        yield return new WaitForSeconds(WaitToStart);
        StartCoroutine(HandleMusicPlaylist());

        yield return new WaitForSeconds(2f);
        StartCoroutine(RunCreditScroll());
    }

    public IEnumerator InitializeRigidbodies()
    {
        // Kicks every rigidbody except the player's for about five seconds of fixed steps, which
        // is 250 steps at a 0.02 fixed timestep.
        sceneRigidbodies = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];

        float counter = 0;
        while(counter < 5f)
        {
            for(int i = 0; i < sceneRigidbodies.Length; i++)
            {
                if(!sceneRigidbodies[i].transform.CompareTag("Player"))
                {
                    // Each axis gets an independent random value in [-1, 1], so the push changes
                    // in direction and strength on every step.
                    sceneRigidbodies[i].AddTorque(
                        new Vector3(Random.Range(-1f, 1f), 
                        Random.Range(-1f, 1f), 
                        Random.Range(-1f, 1f)) 
                        * RigidbodyTorqueModifier);

                    sceneRigidbodies[i].AddForce(
                        new Vector3(Random.Range(-1f, 1f), 
                        Random.Range(-1f, 1f), 
                        Random.Range(-1f, 1f)) 
                        * RigidbodyForceModifier);
                }
            }

            yield return new WaitForFixedUpdate();
            counter += Time.fixedDeltaTime;
        }
    }

    public IEnumerator HandleMusicPlaylist()
    {    
        // Plays each clip once in array order with a two-second gap between clips, and stops after
        // the last one.
        foreach(AudioClip audioClip in CreditsMusicPlaylist)
        {
            PlaylistSpeaker.clip = audioClip;
            PlaylistSpeaker.Play();
            yield return StartCoroutine(AudioManager.WaitUntilPlayed(PlaylistSpeaker));
            yield return new WaitForSeconds(2f);
        }
    }

    public void Update()
    {
        // Speed rises as the player gets closer to the tunnel. With Max 2 and Min 0.2, a distance
        // of 0.5 gives 1.5, and any distance of 1.8 or more gives 0.2.
        activeSpeed = Mathf.Clamp(
            MaxTunnelSpeed - Vector3.Distance(player.position, Tunnel.transform.position), 
            MinTunnelSpeed, 
            MaxTunnelSpeed);
        
        // Eases toward the target instead of snapping to it, with TunnelSpeedModRate used as the
        // smoothing time in seconds.
        Tunnel.layersSpeed = Mathf.SmoothDamp(Tunnel.layersSpeed, activeSpeed, ref tunnelModifier, TunnelSpeedModRate);
    }


    public IEnumerator RunCreditScroll()
    {
        foreach(string credit in CreditsScroll)
        {
            playerVocalAudio.SetSoft();

            // Strings typed in the Inspector keep backslash-n as two characters, so they are
            // turned into real line breaks here.
            textMeshPro.text = credit.Replace("\\n", "\n");
            Color start = Color.white;
            start.a = 0;
            Color end = Color.white;

            // Each credit fades in, holds, then fades out. With the defaults that takes 1.15 +
            // 1.25 + 1.15 = 3.55 seconds.
            yield return StartCoroutine(UIUtility.ChangeColor(textMeshPro, start, end, DurationPerFade));
            yield return new WaitForSeconds(DurationPerCredit);
            yield return StartCoroutine(UIUtility.ChangeColor(textMeshPro, end, start, DurationPerFade));
        }

        yield return new WaitForSeconds(DurationPerCredit);

        // Sets the colour straight to opaque, because the last fade left the text fully
        // transparent.
        textMeshPro.color = Color.white;
        textMeshPro.text = "Thank you so much for playing! You can exit through the door now :)";

        // Saves that the player has finished the credits sequence.
        gameDataManager.SetPlayerData("finished_credits_sequence", true);
    }
}
