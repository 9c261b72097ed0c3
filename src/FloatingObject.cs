/*
 * Drifts an object along Direction once its trigger key is set, or at once if no key is given. Its
 * origin, last position, enabled state and one-time sound flag are stored under keys built from
 * the GameDataSerializable GUID. At random intervals it plays the sound once, measures the
 * distance travelled and stops the object past MaxDirection. Start restores that state and
 * deactivates the object if it had stopped.
 */
using UnityEngine;

[System.Serializable]
public class FloatingObject : MonoBehaviour {

	[Tooltip("Don't start floating until this is set")]
	public string OnTriggerPDK;
	
	[Tooltip("The direction this should float")]
	public Vector3 Direction = Vector3.up;
	
	[Tooltip("After reaching this max Vector3 distance from the origin, disable the object")]
	public float MaxDirection = 500f;
	
	[Tooltip("A sound effect to trigger just once when the PDK happens (after the WaitToTriggerPDK")]
	public AudioSource OneTimeSoundFX;
	
	private Transform _transform;
	
	private GameDataManager gameDataManager;
	
	private GameDataSerializable gameDataSerializable;
	
	private Vector3 origin;
	private Vector3 lastPosition;
	
	private float units;
	
	private bool triggeredSound = false;
	
	private bool _enabled = true;
	
	private float counter = 0;
	private float counterMax = 1.0123f;
	
	public void Awake() {
		_transform = this.transform;
		
		gameDataManager = GameDataManager.GetInstance();
		
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
	}
	
	public void Start () {
		// On the very first load the current position is stored as the origin, so the distance is
		// measured from where the object first appeared.
		origin = gameDataManager.GetData(gameDataSerializable.GUID + "_origin", _transform.position);
		lastPosition = gameDataManager.GetData(gameDataSerializable.GUID + "_last_pos", _transform.position);
		_enabled = gameDataManager.GetData(gameDataSerializable.GUID + "_enabled", true);
		triggeredSound = gameDataManager.GetData(gameDataSerializable.GUID + "_sound_fx", false);
		_transform.position = lastPosition;
		units = Vector3.Distance(origin, lastPosition);
		if (!_enabled) {
			_transform.gameObject.SetActive(false);
		}
	}
	
	private bool DoTrigger() {
		return (string.IsNullOrEmpty(OnTriggerPDK) || gameDataManager.HasPlayerDataValue(OnTriggerPDK));
	}
	
	// Update is called once per frame
	public void Update () {
		var meThis = this;
		
		if (_enabled) {
			
			
			// The checks are throttled to random intervals of 1.011–1.32 s.
			if (counter>counterMax) {
			
				counterMax = UnityEngine.Random.Range(1.011f, 1.32f);
				counter = 0;
				if (meThis.DoTrigger()) {
					if (OneTimeSoundFX && !triggeredSound) {
						OneTimeSoundFX.Play();
						triggeredSound = true;
						gameDataManager.SetData(gameDataSerializable.GUID + "_sound_fx", triggeredSound);
					}

					// The distance uses the position saved at the previous check, so it lags by
					// one interval. For example, drifting one unit per second with MaxDirection
					// 500 stops the object after roughly 500 s.
					units = Vector3.Distance(origin, lastPosition);
					
					if (units > MaxDirection) {
						// Stopping here only ends the movement; the object is deactivated by Start
						// on the next load.
						_enabled = false;
						gameDataManager.SetData(gameDataSerializable.GUID + "_enabled", _enabled);
					}
				}
				// The position is saved at every interval, triggered or not, so a reload resumes
				// from here.
				gameDataManager.SetData(gameDataSerializable.GUID + "_last_pos", _transform.position);
				lastPosition = _transform.position;
			}
			counter += Time.deltaTime;			
			
			// Movement runs every frame while enabled, once the trigger is set.
			if (meThis.DoTrigger()) {
				// Translate works in local space by default, so Direction is in the object's own
				// axes, and its length is the speed in units per second.
				_transform.Translate(Direction * Time.deltaTime);
			}
		}
	}
}
