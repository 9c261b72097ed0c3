/*
 * While the linked stove is on, this damages whatever is in contact with the surface. Collision
 * enter and exit set burnPlayer for the player and keep organics, the Health components on
 * touching roots. Cook runs once a second, burns one player arm at random, and applies fire damage
 * to each tracked Health. isBusy is raised while Cook walks organics, so the collision coroutines
 * wait instead of changing the list mid-enumeration.
 */
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class HeatingArea : UnityEngine.MonoBehaviour
{
	public StoveControl Stove;

	private UnityEngine.Transform _transform;
	/// <summary>
	/// A root with several colliders is added once per entering collision, so it can appear, and be
	/// damaged, more than once per pass.
	/// </summary>
	private List<Health> organics = new List<Health>();
	private PlayerAttributes playerAttributes;
	private PlayerVocalAudio playerVocalAudio;
	private PhysicsFPSWalker physicsFPSWalker;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private bool burnPlayer;
	private bool isBusy;
	
	public virtual void Awake ()
	{
		_transform = transform;
		UnityEngine.GameObject playerObject = UnityEngine.GameObject.FindWithTag("Player");
		PlayerManager playerManager = (PlayerManager) playerObject.GetComponent(typeof(PlayerManager));
		playerAttributes = playerManager.GetPlayerAttributes();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
	}

	public virtual void Start ()
	{
		StartCoroutine(Cook());
	}

	public virtual IEnumerator OnCollisionExit (UnityEngine.Collision col) {
		if (col != null && col.collider != null)
		{
			UnityEngine.Collider other = col.collider;
			if (other.CompareTag("Player")) 
				burnPlayer = false;
			// Looks on the root so that a hit on any child collider finds the Health on the
			// top-level object.
			Health health = (Health) other.transform.root.GetComponent(typeof(Health));
			if (health)
			{
				while (isBusy) yield return null;
				organics.Remove(health);
			}
		}
	}

	public virtual IEnumerator OnCollisionEnter (UnityEngine.Collision col) {
		if (col != null && col.contacts != null && col.contacts.Length > 0)
		{
			// Only the first contact point decides what touched the surface.
			UnityEngine.ContactPoint hit = col.contacts[0];
			if (hit.otherCollider.CompareTag("Player"))
				burnPlayer = true;
			Health health = (Health) hit.otherCollider.transform.root.GetComponent(typeof(Health));
			if (health)
			{
				while (isBusy) yield return null;
				organics.Add(health);
			}
		}
	}
	
	public virtual IEnumerator Cook ()
	{
		while (true)
		{
			if (Stove && Stove.IsOn())
			{        
				if (burnPlayer)
				{
					// Random.value lies in [0,1], so each arm is chosen about half the time.
					if (UnityEngine.Random.value <= 0.5f)
						playerAttributesFeedback.TakeDamageMax(HealthBodyPart.LeftArm, _transform.position);
					else playerAttributesFeedback.TakeDamageMax(HealthBodyPart.RightArm, _transform.position);
				}
				isBusy = true;
                foreach (Health h in organics)
                {
                    h.Decrease(HealthDamageType.Fire);
					// Each item adds 0.1 s, so three organics make a pass last 0.3 s plus the 1 s
					// wait.
					yield return new UnityEngine.WaitForSeconds(0.1f);
                }
				isBusy = false;
			}
			yield return new UnityEngine.WaitForSeconds(1);
		}
	}

	public virtual void Main ()
	{
	}
}
