/*
 * Fires a one-time explosion, arc and fire event once a named player data value appears, and saves
 * that the event happened in GameDataManager keyed by this object.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class ElementalEvent : MonoBehaviour
{
	[Tooltip("Trigger this event when a PDK fires")]
	public string TriggerOnPDK;
	public ParticleSystem Explosion;
	public AudioSource ExplosionSound;
	public ParticleSystem ElectricArc;
	public AudioSource ElectricArcSound;
	public InteractiveFire[] Fires;

	private GameDataManager gameDataManager;
	private Transform _transform;

	private bool triggered;
	private float counter;
	private float counterMax = 0.5f;

	public virtual void Awake()
	{
		this._transform = transform;
		this.gameDataManager = GameDataManager.GetInstance();
	}

	public virtual IEnumerator Start()
	{
		this.triggered = this.gameDataManager.GetData(this._transform.gameObject, false);
		this.counterMax = Random.Range(0.451f, 0.551f);

		yield return new WaitForSeconds(0.1f);

		// The fires are disabled only while the event is untriggered, so a saved triggered state
		// leaves them as they are.
		if(!this.triggered)
		{
			foreach(InteractiveFire fire in this.Fires)
			{
				fire.DisableFire();
			}
		}
	}

	public virtual void Update()
	{
		// The check runs once the counter passes the random interval of roughly half a second, and
		// the triggered flag stops the event from running again.
		if(this.counter > this.counterMax)
		{
			this.counter = 0;
			if(!this.triggered && this.gameDataManager.HasPlayerDataValue(this.TriggerOnPDK))
			{
				PerformEvent();
			}
		}

		this.counter += Time.deltaTime;
	}

	public virtual void PerformEvent()
	{
		this.triggered = true;
		this.gameDataManager.SetData(this._transform.gameObject, this.triggered);

		// Each effect is optional, and any that is unassigned is skipped.
		if(this.Explosion)
			this.Explosion.Play();

		if(this.ElectricArcSound)
			this.ElectricArcSound.Play();

		if(this.ElectricArc)
			this.ElectricArc.Play();

		if(this.ExplosionSound)
			this.ExplosionSound.Play();

		foreach(InteractiveFire ui in Fires)
		{
			StartCoroutine(ui.StartBurning());
		}
	}

	public virtual void OnDrawGizmos()
	{
		Gizmos.DrawIcon(this.transform.position, "ElementalEvent.png", true);
	}
}
