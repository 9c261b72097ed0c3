/*
 * Swaps an object for a pre-spawned broken model when it is hit hard. It records the break and the
 * final resting pose in game data, so a reload shows the broken model in place. Awake adds a break
 * audio source and then throws a UnityException that reports the component as unsupported.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class BreakOnCollision:MonoBehaviour {

  public  Transform BrokenModel;
  
  public  AudioClip BrokenSound;
  
  private  AudioSource breakAudio;
  
  private  Transform _transform;
  
  private  Rigidbody _rigidbody;
  
  private  Renderer _renderer;
  
  private  int collisionCount;
  
  private  Vector3 currentVelocity;
  
  private  Transform brokenObj;
  
  private  GameDataManager gameDataManager;
  
  private  bool waitingForSleep;

  public BreakOnCollision()
  {
  }

  public virtual void Awake()
  {
    _transform = transform;
    _rigidbody = ((Rigidbody)(_transform.GetComponent(typeof(Rigidbody))));
    _renderer = ((Renderer)(_transform.GetComponent(typeof(Renderer))));
    AudioManager audiomgr = AudioManager.GetInstance();
    breakAudio = audiomgr.AddAudioSource(((_transform)).gameObject, LowPassFilterLayer.Default, "_break");
    throw new UnityException("BreakOnCollision is no longer supported");
  }

  public virtual void Start()
  {
    // The broken model is created up front at the intact pose and stays hidden until a break or a
    // saved broken state shows it.
    brokenObj = Object.Instantiate(BrokenModel, _transform.position, _transform.rotation);
    ((brokenObj)).gameObject.SetActive(false);
    breakAudio.clip = BrokenSound;
    gameDataManager = GameDataManager.GetInstance();
    if (gameDataManager.IsBroken(((_transform)).gameObject))
    {
      ((brokenObj)).gameObject.SetActive(true);
      // The pose saved by WaitForSleep from the intact object is applied here to the broken model.
      brokenObj.position = gameDataManager.GetPosition(_transform);
      brokenObj.eulerAngles = gameDataManager.GetEulerAngles(_transform);
      ((_transform)).gameObject.SetActive(false);
    }
  }

  public virtual void OnCollisionEnter(Collision col)
  {
    // Contacts whose first other collider is tagged Player are ignored and not counted.
    if ((!((col.contacts[0].otherCollider)).CompareTag("Player")))
    {
      collisionCount++;
      // The object breaks only from the second counted collision on, and only when the velocity
      // last recorded in FixedUpdate is above about 6.7 m/s (squared magnitude 45).
      if (((collisionCount > 1) && (currentVelocity.sqrMagnitude > 45)))
      {
        brokenObj.position = (_transform.position + (Vector3.up * 0.2f));
        brokenObj.rotation = _transform.rotation;
        ((brokenObj)).gameObject.SetActive(true);
        breakAudio.Play();
        _renderer.enabled = false;
        // The intact body stays active with its renderer hidden. The flag keeps only one wait
        // running, even if later hits pass the break test again.
        if ((!waitingForSleep))
        {
          StartCoroutine(WaitForSleep());
        }
      }
    }
  }

  public virtual IEnumerator WaitForSleep()
  {
    waitingForSleep = true;
    gameDataManager.SetBroken(((_transform)).gameObject);
    // Polls every quarter second until physics puts the body to sleep, then saves that resting
    // pose and deactivates the intact object.
    while ((!_rigidbody.IsSleeping()))
    {
      yield return (new WaitForSeconds(0.25f));
    }
    gameDataManager.SetPositionAndEulerAngles(_transform, false);
    waitingForSleep = false;
    ((_transform)).gameObject.SetActive(false);
  }

  public virtual void FixedUpdate()
  {
    currentVelocity = _rigidbody.velocity;
  }
}
