/*
 * Shows InvestigateMaterial on this renderer while the player is investigating, and restores the
 * material captured in Awake otherwise. swapState stops each material from being reassigned every
 * frame.
 */
using UnityEngine;

[System.Serializable]
public class InvestigationMaterialSwapper : MonoBehaviour
{
	[Tooltip("Material to switch to when the investigate screen is active, otherwise switches to the already set default")]
	public Material InvestigateMaterial;

	private Transform _transform;
	private Renderer _renderer;
	private Material _defaultMaterial;

	private Transform player;
	private PlayerManager playerManager;

	private float counter;
	private float counterMax = 1.0f;
	private int swapState;

	public virtual void Awake()
	{
		_transform = transform;
		_renderer = (Renderer)_transform.GetComponent(typeof(Renderer));
		_defaultMaterial = _renderer.material;

		player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
	}

	public virtual void Start()
	{
		// The switch to the investigate material is polled only when the counter passes this
		// random 0.1–0.2 limit.
		counterMax = Random.Range(0.1f, 0.2f);
	}

	public virtual void Update()
	{
		if(counter > counterMax)
		{
			counter = 0;
			if(playerManager.IsInvestigating())
			{
				if(swapState == 0)
				{
					swapState = 1;
					_renderer.material = InvestigateMaterial;
				}
			}
		}

		// Reverting is checked every frame, so the default returns at once, while switching in can
		// lag by up to counterMax.
		if(!playerManager.IsInvestigating())
		{
			if(swapState == 1)
			{
				swapState = 0;
				_renderer.material = _defaultMaterial;
			}
		}

		counter += Time.deltaTime;
	}
}
