/*
 * Drives a beetle that hides underground with its renderer off and, once DoWork is running, checks
 * every second whether the player is within 30 units (squared distance under 900). When so it runs
 * Surface, Move and Burrow in order, each waiting for the previous to finish, then hides again.
 * The phases share one audio source, the ground particle system and the rigidbody's kinematic
 * flag; Move only sets speed and wobble, while FixedUpdate applies the velocity as long as
 * isMoving is true.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class SandBeetle : MonoBehaviour
{
    public float MoveSpeed = -11;
    public AudioClip DiggingSound;
    public AudioClip CrawlSound;
    private AudioSource sandBeetleAudio;
    private Transform _transform;
    private ParticleSystem groundParticles;
    private Health health;
    private Transform player;
    private Rigidbody _rigidbody;
    private Renderer _renderer;
    private bool isWorking;
    private bool isMoving;
    private float activeSpeed = -11;

    public virtual void Awake()
    {
        _transform = transform;
        _rigidbody = (Rigidbody) _transform.GetComponent(typeof(Rigidbody));
        _renderer = (Renderer) _transform.GetComponent(typeof(Renderer));
        AudioManager audioManager = AudioManager.GetInstance();
        sandBeetleAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_sandbeetle");
        sandBeetleAudio.priority = 100;
        health = (Health) _transform.GetComponent(typeof(Health));
        health.HandleDeathEvent(this);
        player = GameObject.FindGameObjectWithTag("Player").transform;
        // Needs a child named GroundParticles with a ParticleSystem, plus Rigidbody, Renderer and
        // Health components and a Player-tagged object in the scene.
        groundParticles = (ParticleSystem) _transform.Find("GroundParticles").GetComponent(typeof(ParticleSystem));
        groundParticles.Stop();
        _renderer.enabled = false;
    }

    public virtual void HandleDeath()
    {

    }

    public virtual IEnumerator DoWork()
    {
        isWorking = true;
        yield return new WaitForSeconds(1);
        while (true)
        {
            if (IsPlayerNearby())
            {
                _renderer.enabled = true;
                yield return StartCoroutine(Surface());
                yield return StartCoroutine(Move());
                yield return StartCoroutine(Burrow());
                _renderer.enabled = false;
            }
            yield return new WaitForSeconds(1);
        }
    }
    
    public virtual bool IsPlayerNearby()
    {
        return (_transform.position - player.position).sqrMagnitude < 900;
    }
    
    public virtual IEnumerator Surface()
    {
        _renderer.enabled = true;
        sandBeetleAudio.clip = DiggingSound;
        sandBeetleAudio.loop = false;
        sandBeetleAudio.Play();
        // Kinematic so MovePosition and MoveRotation drive the body without physics pushing back
        // during the dig.
        _rigidbody.isKinematic = true;
        groundParticles.Play();
        yield return StartCoroutine(HandleRotation(30));
        yield return new WaitForSeconds(0.25f);
        float counter = default(float);
        while (!IsOnSurface())
        {
            // Digs along world forward at one unit per second; MoveRotation replaces the whole
            // rotation with a Z-only wobble of up to 4 degrees.
            _rigidbody.MovePosition(_rigidbody.position + Vector3.forward*Time.deltaTime);
            _rigidbody.MoveRotation(Quaternion.Euler(new Vector3(0, 0, (float) (Math.Sin(counter*30)*4))));
            counter += Time.deltaTime;
            yield return null;
        }
        yield return StartCoroutine(HandleRotation(-30));
        _rigidbody.isKinematic = false;
        yield return new WaitForSeconds(0.3f);
        groundParticles.Stop();
        sandBeetleAudio.Stop();
    }

    public virtual IEnumerator HandleRotation(float degrees)
    {
        int counter = default(int);
        float rotateCounter = default(float);
        if (degrees > 0)
        {
            // Each frame pitches 2 degrees about X with a sine wobble about Z, so 30 degrees takes
            // 15 frames; the step is 2, so an odd amount overshoots to the next even one.
            while (counter < degrees)
            {
                _transform.Rotate(new Vector3(2, 0, 0));
                _transform.Rotate(new Vector3(0, 0, (float) (Math.Sin(rotateCounter*30)*5)));
                rotateCounter += Time.deltaTime;
                counter += 2;
                yield return null;
            }
        }
        else
        {
            while (counter > degrees)
            {
                _transform.Rotate(new Vector3(-2, 0, 0));
                _transform.Rotate(new Vector3(0, 0, (float) (Math.Sin(rotateCounter*30)*5)));
                rotateCounter += Time.deltaTime;
                counter -= 2;
                yield return null;
            }
        }
    }

    public virtual IEnumerator Move()
    {
        isMoving = true;
        _rigidbody.isKinematic = false;
        sandBeetleAudio.clip = CrawlSound;
        sandBeetleAudio.loop = true;
        sandBeetleAudio.Play();
        float counter = default(float);
        // The integer overload excludes the maximum, so the crawl lasts 10 to 14 counted seconds.
        var maxCounter = UnityEngine.Random.Range(10, 15);
        while (counter < maxCounter)
        {
            counter += Time.deltaTime;
            // Within about 7.07 units (squared 50) speed triples and the counter advances twice
            // per frame, cutting the crawl short.
            if ((_transform.position - player.position).sqrMagnitude < 50)
            {
                activeSpeed = MoveSpeed * 3;
                counter += Time.deltaTime;
            }
            else
            {
                activeSpeed = MoveSpeed;
            }
            _transform.Rotate(new Vector3(0, 0, (float) (Math.Sin(counter*30)*2)));
            yield return null;
        }
        isMoving = false;
    }

    public virtual void FixedUpdate()
    {
        // Time.deltaTime here is the fixed step, so at 0.02 s the default -11 gives 0.22 units per
        // second along the negative local up axis.
        if (isMoving) _rigidbody.velocity = _transform.up*activeSpeed*Time.deltaTime;
    }

    public virtual IEnumerator Burrow()
    {
        sandBeetleAudio.clip = DiggingSound;
        sandBeetleAudio.loop = false;
        sandBeetleAudio.Play();
        yield return new WaitForSeconds(0.25f);
        // Burrowing waits until ground is found below.
        while (!IsOnSurface())
            yield return new WaitForSeconds(0.25f);
        _rigidbody.isKinematic = true;
        yield return StartCoroutine(HandleRotation(-30));
        groundParticles.Play();
        yield return new WaitForSeconds(0.25f);
        float counter = default(float);
        var startPosition = _transform.position.y;
        // Sinks at one unit per second until more than 2 units below where the sink began, e.g.
        // from y 5 it stops below 3.
        while (!IsUnderSurface(startPosition))
        {
            _rigidbody.MovePosition(_rigidbody.position + Vector3.down*Time.deltaTime);
            _rigidbody.MoveRotation(Quaternion.Euler(new Vector3(0, 0, (float) (Math.Sin(counter*30)*4))));
            counter += Time.deltaTime;
            yield return null;
        }
        groundParticles.Stop();
        yield return StartCoroutine(HandleRotation(30));
        _rigidbody.isKinematic = true;
        sandBeetleAudio.Stop();
        _renderer.enabled = false;
    }

    public virtual bool IsOnSurface()
    {
        // True when any collider lies between 0.4 and 50 units straight below the pivot.
        return Physics.Linecast(_transform.position + Vector3.down*0.4f, _transform.position + Vector3.down*50);
    }

    public virtual bool IsUnderSurface(float startPos)
    {
        return _transform.position.y < startPos - 2;
    }

    public virtual void PickedUp()
    {
        groundParticles.Stop();
        sandBeetleAudio.Stop();
    }

    /// <summary>
    /// Resumes whichever clip the source last held, without restarting the particles.
    /// </summary>
    public virtual void Released()
    {
        sandBeetleAudio.Play();
    }

    public virtual bool AtPosition(Vector3 pos)
    {
        return false;
    }
    
    public virtual void Main()
    {

    }
}
