/*
 * Runs a scrap shield item that turns on its defensive collider while held and reacts to hits from
 * objects whose name contains "DroidFire". Awake caches components and the player, and creates a
 * 3D collision audio source. Start registers a listener with the ItemTool so that tool use calls
 * reach the shield. Update polls about every 1.5 seconds and switches the collider off once the
 * item is no longer held. Each hit plays a sound, shakes the player's view and, at set hit counts,
 * tints the material red and swaps in a damaged mesh.
 */
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;
using System;
using System.Linq;
using Rewired;

[Serializable]
public class ScrapShieldItemToolListener : ItemToolListener
{
	/// <summary>
	/// ScrapShield.Start sets this before registering the listener, and the methods read it without
	/// a null check.
	/// </summary>
	public ScrapShield scrapShield;

	public virtual void StartUsing()
	{
		if(((bool)scrapShield.DefensiveShield)) scrapShield.DefensiveShield.enabled = true;
	}

	public virtual void StopUsing()
	{
		if(((bool)scrapShield.DefensiveShield)) scrapShield.DefensiveShield.enabled = true;
	}

}

[Serializable]
public class ScrapShield : MonoBehaviour
{
	public AudioClip CollisionSound;

	public Collider DefensiveShield;

	[Tooltip("Replace the original mesh with a broken mesh.  If not set, no replacement takes place.")]
	public Mesh[] DeadMesh;

	private Transform _transform;

	private Renderer _renderer;

	private SkinnedMeshRenderer meshedRenderer;

	private MeshFilter meshedFilter;

	private ItemTool itemTool;

	private PlayerManager playerManager;

	private Headbob playerHeadbob;

	private AudioSource collisionAudio;

	private float updateCounter;

	private int hitCount;

	private ScrapShieldItemToolListener scrapShieldItemToolListener;

	/// <summary>
	/// The listener is created with the component so that Start can hand this same instance to the
	/// ItemTool.
	/// </summary>
	public ScrapShield()
	{
		scrapShieldItemToolListener = new ScrapShieldItemToolListener();
	}

	public virtual void Awake()
	{
		_transform = this.transform;
		_renderer = (Renderer)_transform.GetComponent(typeof(Renderer));
		meshedFilter = (MeshFilter)_transform.GetComponentInChildren(typeof(MeshFilter));
		// Awake needs an object tagged Player that carries a PlayerManager, or this chain of calls
		// throws.
		Transform player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		playerHeadbob = playerManager.GetHeadbob();
		itemTool = (ItemTool)_transform.GetComponent(typeof(ItemTool));
		Cullee cullee = (Cullee)_transform.GetComponent(typeof(Cullee));
		AudioManager audioManager = AudioManager.GetInstance();
		collisionAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default,"_collision", cullee);
		collisionAudio.priority = 50;
		collisionAudio.volume = 1f;
		collisionAudio.pitch = 1f;
		collisionAudio.spatialBlend = 1f;
		collisionAudio.minDistance = 5f;
		collisionAudio.clip = CollisionSound;
		// Enables the collider at once if the item is already held when the shield wakes.
		if((((bool)DefensiveShield) && itemTool.IsHeld())) DefensiveShield.enabled = true;
	}

	public virtual void Start()
	{
		scrapShieldItemToolListener.scrapShield = this;
		itemTool.SetItemToolListener(scrapShieldItemToolListener);
	}

	public virtual void Update()
	{
		// Frame time accumulates until it passes 1.5 seconds, then resets and runs the held check,
		// so a dropped shield can keep its collider for up to about 1.5 seconds.
		if(!(updateCounter <= 1.5f))
		{
			updateCounter = 0;
			if((((bool)DefensiveShield) && !itemTool.IsHeld())) DefensiveShield.enabled = false;
		}
		else
		{
			updateCounter += Time.deltaTime;
		}
	}

	public virtual void OnCollisionEnter(Collision col)
	{
		ScrapShield __scrap = this;
		if(((col != null) && col.gameObject.name.Contains("DroidFire")))
		{
			// Skipping Play while a clip is playing keeps rapid hits from restarting the sound.
			if(!(collisionAudio.isPlaying))
			{
				collisionAudio.pitch = UnityEngine.Random.Range(0.9f,1.1f);
				collisionAudio.Play();
			}
			hitCount++;
			// Only the exact counts 3, 8 and 12 match, and they use DeadMesh 0, 1 and 2 in turn;
			// for example, the 8th hit swaps to DeadMesh[1].
			switch (((int)(hitCount)))
			{
			case 3: 
				_renderer.material.SetColor("_Color",new Color(1,0,0));
				__scrap.UpdateDeadMesh(0);
				break;
			case 8: 
				_renderer.material.SetColor("_Color",new Color(1,0,0));
				__scrap.UpdateDeadMesh(1);
				break;
			case 12: 
				_renderer.material.SetColor("_Color",new Color(1,0,0));
				__scrap.UpdateDeadMesh(2);
				break;
			}
			// hitCount is never reset, so the 14th hit and every later one call
			// HandleDropExamineObject.
			if(14 <= hitCount)
			{
				playerManager.HandleDropExamineObject();
			}
			
			if(!(playerHeadbob.IsShaking())) StartCoroutine(playerHeadbob.Shake(1f,0.7f));
		}
	}

	private void UpdateDeadMesh(int idx)
	{
		// A missing or short array skips the swap; with two entries, the 12th hit (index 2)
		// changes no mesh.
		if(DeadMesh == null || idx >= DeadMesh.Length) return;
		if(((bool)meshedRenderer) && ((bool)DeadMesh[idx]))
		{
			if(((UnityEngine.Object)meshedRenderer.sharedMesh != (UnityEngine.Object)DeadMesh[idx])) meshedRenderer.sharedMesh = DeadMesh[idx];
		}
		else
		{
			if(((bool)meshedFilter) && ((bool)DeadMesh[idx]) && ((UnityEngine.Object)meshedFilter.sharedMesh != (UnityEngine.Object)DeadMesh[idx])) meshedFilter.sharedMesh = DeadMesh[idx];
		}
	}
}
