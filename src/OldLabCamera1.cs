/*
 * Swings this object back and forth by 60 degrees about z, with a looping sound and a spotlight
 * that run only while it moves. ModifyRotations toggles doRotate and flips the target angle on a
 * cycle of 5 s moving and 1 s paused, and HandleRotation eases toward that target every frame.
 * Reactivate toggles isActive, which freezes both coroutines' work until toggled back.
 */
using UnityEngine;
using System.Collections;
[System.Serializable]
public class OldLabCamera1 : MonoBehaviour {

	public AudioClip CameraSound = default(AudioClip);
	public Transform ScanPlane = default(Transform);
	public Light spotlight = default(Light);
	public float RotationSpeed = 22;
	private AudioSource cameraAudio;
	private Transform _transform;
	private bool isActive = true;
	private Vector3 endRotationAngle;
	private Vector3 startRotationAngle;
	private Vector3 modRotationAngle;
	private bool doRotate = true;
	private float backgroundModifier = 0.008f;
	
	public virtual void Awake() {
		_transform = transform;
		AudioManager audioManager = AudioManager.GetInstance();
		cameraAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_camera");
		cameraAudio.clip = CameraSound;
		cameraAudio.loop = true;
		cameraAudio.pitch = 0.92f;
		// The end angle is the start plus 60° on z. The target begins at the end angle, so the
		// first toggle pauses and the next swing heads back to start.
		endRotationAngle = _transform.eulerAngles + Vector3.forward * 60f;
		startRotationAngle = _transform.eulerAngles;
		modRotationAngle = endRotationAngle;
	}
	
	public virtual void Start() {
		StartCoroutine(HandleRotation());
		StartCoroutine(ModifyRotations());
	}
	
	public virtual void Reactivate() {
		isActive = !(isActive);
	}
	
	public virtual System.Collections.IEnumerator ModifyRotations() {
		for (;;)
{
			if (enabled && isActive)
{
				doRotate = !(doRotate);
				if (doRotate)
{
					if (modRotationAngle == endRotationAngle)
{
						modRotationAngle = startRotationAngle;
					}
else
{
						modRotationAngle = endRotationAngle;
					}
					if (!cameraAudio.isPlaying)
{
						cameraAudio.Play();
						spotlight.enabled = true;
					}
					yield return new WaitForSeconds(5);
				}
else
{
					if (cameraAudio.isPlaying)
{
						cameraAudio.Stop();
						spotlight.enabled = false;
					}
					yield return new WaitForSeconds(1);
				}
			}
else
{
				yield return new WaitForSeconds(0.3f);
			}
		}
	}
	
	public virtual System.Collections.IEnumerator HandleRotation() {
		for (;;)
{
			if (isActive && doRotate)
{
				// The lerp factor is deltaTime × 22, so at 60 fps about 0.37 of the remaining
				// angle closes per frame and each swing settles well inside its 5 s phase.
				_transform.eulerAngles = Vector3.Lerp(_transform.eulerAngles, modRotationAngle, Time.deltaTime * RotationSpeed);
			}
			yield return null;
		}
	}
	
	public virtual void Main() {
	}
}
