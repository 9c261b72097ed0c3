/*
 * Moves a hanging object through two persisted stages. Once the OnPendullumPDK player value
 * exists, the object breaks loose and swings between two marker transforms. Once the OnFallPDK
 * value exists, it falls to a final marker and plays a landing sound. Progress is stored in player
 * data under the GameDataSerializable GUID, so on load Start either snaps a fallen object straight
 * to its fall position or resumes the swinging. Update polls for the first trigger on a jittered
 * interval, and StartSwaying runs the sequence. Every movement goes through MoveTransform, which
 * plays a clip and eases the object to a destination over a time tied to that clip.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class BreakObjectEvent:MonoBehaviour {

  [TooltipAttribute("Start swaying the object back and forth")]
  public  string OnPendullumPDK;
  
  [TooltipAttribute("The sound of the break that starts the pendullum sway")]
  public  AudioClip OnPendullumBreakSound;
  
  [TooltipAttribute("The positions/rotation")]
  public  Transform OnPendullumStartDest;
  
  public  Transform OnPendullumEndDest;
  
  public  AudioClip[] OnPendullumSound;
  
  public  string OnFallPDK;
  
  public  Transform OnFallDest;
  
  public  AudioClip OnFallLand;
  
  public  AudioClip OnFallingSound;
  
  public  ParticleSystem OnFallBreakParticles;
  
  public  ParticleSystem OnFallLandParticles;
  
  private  Transform _transform;
  
  private  GameDataManager gameDataManager;
  
  private  GameDataSerializable gameDataSerializable;
  
  private  PlayerVocalAudio playerVocalAudio;
  
  private  AudioSource breakAudio;
  
  private  float counter;
  
  private  float counterMax;
  
  private  bool startedPendullum;
  
  private  bool startedFall;
  
  private  bool isSwaying;

  public BreakObjectEvent()
  {
    // Delay before the first poll. After each check, Update picks a new delay between 1.01 and
    // 1.09 seconds.
    counterMax = 1.014f;
  }

  public virtual void Awake()
  {
    _transform = transform;
    gameDataManager = GameDataManager.GetInstance();
    gameDataSerializable = ((GameDataSerializable)(_transform.GetComponent(typeof(GameDataSerializable))));
    Transform playerTransform = ((Transform)(((GameObject)(GameObject.FindWithTag("Player"))).GetComponent(typeof(Transform))));
    PlayerManager playerManager = ((PlayerManager)(playerTransform.GetComponent(typeof(PlayerManager))));
    playerVocalAudio = playerManager.GetPlayerVocalAudio();
    AudioManager audiomgr = AudioManager.GetInstance();
    breakAudio = audiomgr.AddAudioSource(((_transform)).gameObject, LowPassFilterLayer.Default, "_break");
    breakAudio.spatialBlend = 0.9f;
  }

  public virtual void Start()
  {
    if (DidFall())
    {
      _transform.position = OnFallDest.position;
      _transform.rotation = OnFallDest.rotation;
      // Marking the pendulum as started keeps Update from restarting the sequence on an object
      // that has already fallen.
      startedPendullum = true;
    }
    else
    {
      if (DidStartPendullum())
      {
        StartCoroutine(StartSwaying());
      }
    }
  }

  public virtual void SetStartedPendullum()
  {
    startedPendullum = true;
    gameDataManager.SetPlayerData(gameDataSerializable.GUID + "_started_pendullum", startedPendullum);
  }

  public virtual bool DidStartPendullum()
  {
    return gameDataManager.GetPlayerData((gameDataSerializable.GUID + "_started_pendullum"), false);
  }

  public virtual void SetStartedFall()
  {
    startedFall = true;
    gameDataManager.SetPlayerData(gameDataSerializable.GUID + "_started_fall", startedFall);
  }

  public virtual bool DidFall()
  {
    return gameDataManager.GetPlayerData((gameDataSerializable.GUID + "_started_fall"), false);
  }

  public virtual void Update()
  {
    if ((counter > counterMax))
    {
      counter = 0;
      counterMax = Random.Range(1.01f, 1.09f);
      // The sequence starts only if neither the loaded state nor a running sequence has already
      // begun it.
      if ((((!startedPendullum && !isSwaying) && gameDataManager.HasPlayerDataValue(OnPendullumPDK))))
      {
        StartCoroutine(StartSwaying());
      }
    }
    counter += Time.deltaTime;
  }

  public virtual IEnumerator StartSwaying()
  {
    // Guards against a second sequence, since both Start and Update can launch this coroutine.
    if (isSwaying)
    {
      yield break;
    }
    isSwaying = true;
    SetStartedPendullum();
    if (((Object)(OnFallBreakParticles)))
    {
      OnFallBreakParticles.Play();
    }
    yield return ((Coroutine)(StartCoroutine(MoveTransform(OnPendullumEndDest, OnPendullumBreakSound, false))));
    // The fall trigger is checked only after each full swing out and back, so the fall can begin
    // up to one full swing after the value is set.
    while ((!gameDataManager.HasPlayerDataValue(OnFallPDK)))
    {
      // OnPendullumSound must hold at least one clip. Each swing picks one at random, and
      // MoveTransform gives it a random pitch.
      yield return ((Coroutine)(StartCoroutine(MoveTransform(OnPendullumStartDest, OnPendullumSound[Random.Range(0, OnPendullumSound.Length)], true))));
      yield return ((Coroutine)(StartCoroutine(MoveTransform(OnPendullumEndDest, OnPendullumSound[Random.Range(0, OnPendullumSound.Length)], true))));
    }
    playerVocalAudio.SetBigWhoa();
    SetStartedFall();
    if (((Object)(OnFallBreakParticles)))
    {
      OnFallBreakParticles.Play();
    }
    yield return ((Coroutine)(StartCoroutine(MoveTransform(OnFallDest, OnFallingSound, false))));
    if (((Object)(OnFallLandParticles)))
    {
      OnFallLandParticles.Play();
    }
    breakAudio.clip = OnFallLand;
    breakAudio.Play();
    // isSwaying is cleared but startedPendullum stays set, so Update does not repeat the sequence.
    isSwaying = false;
  }

  public virtual IEnumerator MoveTransform(Transform dest, AudioClip soundFx, bool randomizePitch)
  {
    // Pitch is random between 0.6 and 1 for swings, and fixed at 1 for the break and fall moves.
    float pitch = Random.Range(0.6f, 1f);
    if ((!randomizePitch))
    {
      pitch = 1f;
    }
    breakAudio.clip = soundFx;
    breakAudio.pitch = pitch;
    breakAudio.Play();
    // Move time is the clip length plus one second scaled by pitch. For example, a 2 s clip at
    // pitch 0.8 gives a 2.8 s move.
    float duration = (breakAudio.clip.length + (1f * pitch));
    float startTime = Time.time;
    float timeDiff = (Time.time - startTime);
    float amount = 0;
    Vector3 startPos = _transform.position;
    Quaternion startRot = _transform.rotation;
    Vector3 destPos = dest.position;
    Quaternion destRot = dest.rotation;
    while ((timeDiff < duration))
    {
      timeDiff = (Time.time - startTime);
      amount = (timeDiff / duration);
      amount = (amount * amount * amount * (amount * ((6 * amount) - 15) + 10));
      // The smootherstep value is bent again by sin(t·π/2), which moves the object faster early on
      // and slows the end further. Position and rotation interpolate from wherever the object was
      // when the move began.
      _transform.position = Vector3.Lerp(startPos, destPos, Mathf.Sin((amount * Mathf.PI) * 0.5f));
      _transform.rotation = Quaternion.Lerp(startRot, destRot, Mathf.Sin((amount * Mathf.PI) * 0.5f));
      yield return (null);
    }
  }

  public virtual void OnDrawGizmos()
  {
    Gizmos.color = Color.white;
    Color transparent = Gizmos.color;
    transparent.a = 0.1f;
    Gizmos.color = transparent;
    // Editor-only marker: a faint one-unit wire cube and an icon at the object's position.
    Gizmos.DrawWireCube(transform.position, new Vector3(1, 1, 1));
    Gizmos.DrawIcon(transform.position, "BreakObjectEvent.png", true);
  }
}
