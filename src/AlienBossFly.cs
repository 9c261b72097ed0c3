/*
 * Drives a boss that makes one stomp attack on the player, using a root Animator, the Animator on
 * the child model AlienBossFly, two audio sources, and dust and toxin particles. Update checks
 * about once a second whether to attack, and starts both animators and the particles if so. The
 * public Started/Stopped methods then take it through its phases: forward move, a stop that
 * reverses the root animator and emits toxin, a backward move, and a final stop that clears
 * attacking. didPrimaryAttack is never cleared, so ShouldAttack lets an instance attack at most
 * once.
 */
using UnityEngine;

public class AlienBossFly : MonoBehaviour {
  
  public bool DoDebug = false;
	public string AttackPDK;
  public float AttackDistance = 20f;
  public AudioClip AttackAudio = null;
  public AudioClip IdleAudio = null;
  public AudioClip MovementAudio = null;
  public string DidAttackPDK;

	private Transform _transform;
	private Rigidbody _rigidbody;
	private Animator _animator;
	private Animator _characterAnimator;
	private Transform _characterAnimatorTransform;
	private bool attacking = false;
	private float lastAttackCounter = 0.0f;
	private Transform player = null;
	private Vector3 previousPosition;
	private float curSpeed = 0;
  private float counter;
  private AudioSource idleAudioSource = null;
  private AudioSource movementAudioSource = null;
  private ParticleSystem dustParticleSystem = null;
  private ParticleSystem toxinEmitter = null;
  private GameDataManager gameDataManager = null;
  private bool playerIsNearby = false;
  private bool didPrimaryAttack = false;

    public void Awake () {
      _transform = transform;
			player = (Transform)GameObject.FindWithTag ("Player").GetComponent (typeof(Transform));
			gameDataManager = GameDataManager.GetInstance ();

			_animator = (Animator)_transform.GetComponent (typeof(Animator));
			// These child paths must match the model hierarchy exactly, since Transform.Find
			// returns null for a path it cannot resolve.
			_characterAnimator = (Animator)_transform.Find ("AlienBossFly").GetComponent (typeof(Animator));
			_characterAnimatorTransform = (Transform)_characterAnimator.GetComponent (typeof(Transform));
			dustParticleSystem = (ParticleSystem)_transform.Find ("AlienBossFly/Armature/Rock Impact Particle System").GetComponent (typeof(ParticleSystem));
			toxinEmitter = (ParticleSystem)_transform.Find ("AlienBossFly/Armature/FrontSpine/Neck/Head/ToxinEmitter").GetComponent (typeof(ParticleSystem));

      // TransitionState 0 is the resting state, and StoppedMovingBackward also returns the model
      // to it.
      _animator.SetInteger ("TransitionState", 0);
			_characterAnimator.SetInteger ("TransitionState", 0);

			// Add an audio source for the alien sounds
			AudioManager audioUtils = AudioManager.GetInstance ();
      // The idle source is fully 3D and gets its clip in SetIdle. The movement source is half 2D
      // and keeps MovementAudio for every Play.
      idleAudioSource = audioUtils.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_idleAudio");
      idleAudioSource.priority = 75;
      idleAudioSource.spatialBlend = 1f;
      idleAudioSource.minDistance = 3f;

      movementAudioSource = audioUtils.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_movementAudio");
      movementAudioSource.priority = 90;
      movementAudioSource.spatialBlend = 0.5f;
      movementAudioSource.clip = MovementAudio;
    }

    public void Update() {
			Vector3 calculationCords = _transform.position - previousPosition;
			curSpeed = calculationCords.magnitude / Time.deltaTime;
			previousPosition = _transform.position;

      // counter adds deltaTime after this check, so at 60 fps it exceeds 1 after 61 frames and the
      // check runs on about every 62nd frame.
      if (counter > 1) {
        counter = 0;
        // attacking stays true until StoppedMovingBackward, so no new check runs while a sequence
        // is under way.
        if (player && !attacking) {
          if (ShouldAttack ()) {
						attacking = true;
						didPrimaryAttack = true;
						lastAttackCounter = 0;
						_animator.SetInteger ("TransitionState", 1);
						_characterAnimator.SetBool ("DoStomp", true);
						dustParticleSystem.Play ();
						toxinEmitter.Play ();

            if (!string.IsNullOrEmpty (DidAttackPDK)) {
              gameDataManager.SetPlayerData (DidAttackPDK, true);
            }

					}
				}
			}

			counter += Time.deltaTime;
			lastAttackCounter += Time.deltaTime;
		}

    public void SetIdle() {
      if (!idleAudioSource.isPlaying) {
        idleAudioSource.clip = IdleAudio;
        idleAudioSource.Play();
      }
    }

    public void AtIdleEnd() {
      idleAudioSource.Stop();
    }

    public void StartedMoveForward() {
      _characterAnimator.speed = 1f;
	    _characterAnimator.SetInteger("TransitionState", 1);
      movementAudioSource.Play();
      PlayDust();
    }

    public void StoppedMovingForward() {
	    // This acts only while DoStomp is set, which means during an attack. TransitionState -1
	    // with DoReverse sends the root animator back along its path.
	    if (_characterAnimator.GetBool("DoStomp")) {
        _characterAnimator.SetInteger("TransitionState", 3);
        _animator.SetInteger("TransitionState", -1);
        _animator.SetBool("DoReverse", true);
        PlayToxin();
        movementAudioSource.Stop();
      }
    }

    public void StartedMoveBackwards() {
      _characterAnimator.SetInteger("TransitionState", 2);
		  _animator.SetBool("DoReverse", false);
      movementAudioSource.Play();
      StopToxin();
      PlayDust();
    }

    public void StoppedMovingBackward() {
      _characterAnimator.SetBool("DoStomp", false);
      _characterAnimator.SetInteger("TransitionState", 0);
      StopDust();
		  attacking = false;
      movementAudioSource.Stop();
    }

    public void PlayDust() {
      dustParticleSystem.Play();
		}

    public void StopDust() {
      dustParticleSystem.Stop();
		}

    public void PlayToxin() {
      toxinEmitter.Play();
    }

    public void StopToxin() {
      toxinEmitter.Stop();
    }

    public bool ShouldAttack() {

      if (didPrimaryAttack) {
        return false;
      }

      // Without AttackPDK the trigger is distance; with it, the key only has to exist, whatever
      // its value.
      if (string.IsNullOrEmpty(AttackPDK)) {
        return IsPlayerNearby();
      } else {
        return gameDataManager.HasPlayerDataKey(AttackPDK);
      }
     }

    public bool IsPlayerNearby() {
      // The distance is measured from the child model's transform, not from this object's.
      playerIsNearby = Vector3.Distance(_characterAnimatorTransform.position, player.position) < AttackDistance;
      return playerIsNearby;
    }
}
