/*
 * Spawns a pool of geysers and a dust effect near the player when an earthquake starts over
 * terrain. Start creates the pool once, and Update polls WatchForEarthquakes, which acts about
 * every 1.2 seconds. On the first qualifying tick of a quake, StartGeysers centres this object's
 * collider over the player and PositionGeysers scatters the pool inside its bounds. TriggerGeysers
 * then erupts them one by one. The same tick loop replays the dust near the player every few ticks
 * while outdoors.
 */
using System;

[System.Serializable]
public class SurfaceGeysers : UnityEngine.MonoBehaviour
{
	public UnityEngine.Transform SurfaceGeyser;

	public UnityEngine.Transform WispyDust;

	public int NumSurfaceGeysers;

	public UnityEngine.LayerMask TerrainCheckLayerMask;

	private TerrainGeyser[] geysers;

	private UnityEngine.Transform _transform;

	private UnityEngine.Collider _collider;

	private float positionY;

	private UnityEngine.Transform player;

	private UnityEngine.ParticleSystem dustParticles;

	private PlayerHelmet playerHelmet;

	public Earthquake Earthquake;

	private bool isShaking = false;

	private int dustCounter = 0;

	private float watchCounter = 0;

	private float dustCounterMax = 4f;

	public SurfaceGeysers() {
		NumSurfaceGeysers = 4;
		positionY = 200f;
		dustCounterMax = 4f;
	}

	public virtual void Awake ()
	{
		_transform = transform;
		player = ((UnityEngine.Transform)UnityEngine.GameObject.FindWithTag("Player").transform);
		PlayerManager playerManager = ((PlayerManager)player.GetComponent(typeof(PlayerManager)));
		playerHelmet = playerManager.GetPlayerHelmet();
		_collider = ((UnityEngine.Collider)_transform.GetComponent(typeof(UnityEngine.Collider)));
	}

	public virtual void Start ()
	{
		// Every geyser and the dust start at the origin and are only moved later, so Start must
		// run before StartGeysers is reached.
		geysers = new TerrainGeyser[NumSurfaceGeysers];
		int num = 0;
		while (num < NumSurfaceGeysers)
		{
			UnityEngine.Transform transform = ((UnityEngine.Transform)UnityEngine.Object.Instantiate(SurfaceGeyser, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as UnityEngine.Transform);
			geysers[num] = ((TerrainGeyser)transform.GetComponent(typeof(TerrainGeyser)));
			num++;
		}
		UnityEngine.Transform transform2 = ((UnityEngine.Transform)UnityEngine.Object.Instantiate(WispyDust, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as UnityEngine.Transform);
		dustParticles = ((UnityEngine.ParticleSystem)transform2.GetComponent(typeof(UnityEngine.ParticleSystem)));
	}

	public virtual UnityEngine.Vector3 GetRandomPosition ()
	{
		UnityEngine.Vector3 center = _collider.bounds.center;
		UnityEngine.Vector3 extents = _collider.bounds.extents;
		UnityEngine.Vector3 vector = new UnityEngine.Vector3(UnityEngine.Random.Range(-extents.x, extents.x), 0f, UnityEngine.Random.Range(-extents.z, extents.z));
		center += vector;
		// Height is the terrain sample plus the terrain's own base height. A result at or below
		// zero leaves y at the collider's centre height instead.
		float num = UnityEngine.Terrain.activeTerrain.SampleHeight(center) + UnityEngine.Terrain.activeTerrain.GetPosition().y;
		if (!(num <= 0f))
		{
			center.y = num;
		}
		return center;
	}

	public virtual void Update ()
	{
		WatchForEarthquakes(UnityEngine.Time.deltaTime);
		// Editor-only shortcut: M triggers the geysers directly, bypassing the quake check and the
		// isShaking latch.
		if (PlayerManager.IsEditor && UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.M) && IsTerrainBelow(player))
		{
			StartGeysers();
		}
	}

	public virtual void WatchForEarthquakes (float deltaTime)
	{
		if (!(watchCounter <= 1.2f))
		{
			watchCounter = 0;
			// isShaking latches so geysers fire once per quake. If no terrain is below the player,
			// the latch stays clear and the next tick retries while the quake lasts.
			if (!isShaking)
			{
				if (Earthquake.IsShaking())
				{
					if (IsTerrainBelow(player))
					{
						isShaking = true;
						StartGeysers();
					}
				}
			}
			else
			{
				if (!Earthquake.IsShaking())
				{
					isShaking = false;
				}
			}
			// dustCounter counts ticks, not seconds. With the initial max of 4, dust first plays
			// on the fifth tick. Afterwards max is 1 to 2, and because the reset is followed by
			// the increment, the counter exceeds it two ticks later, about every 2.4 s. Indoors
			// the counter isn't reset, so dust plays on the first outdoor tick.
			if (!(dustCounter <= dustCounterMax))
			{
				if (!playerHelmet.IsIndoors())
				{
					// The integer Range overload excludes its upper bound, so the dust lands -7 to
					// 6 units from the player on x and z, and 1.5 units below.
					dustCounterMax = UnityEngine.Random.Range(1f, 2f);
					((UnityEngine.Transform)dustParticles.GetComponent(typeof(UnityEngine.Transform))).transform.position = player.position + new UnityEngine.Vector3(UnityEngine.Random.Range(-7, 7), -1.5f, UnityEngine.Random.Range(-7, 7));
					((UnityEngine.Transform)dustParticles.GetComponent(typeof(UnityEngine.Transform))).transform.eulerAngles = new UnityEngine.Vector3(0f, -90f, 0f);
					if (IsTerrainBelow(((UnityEngine.Transform)dustParticles.GetComponent(typeof(UnityEngine.Transform)))))
					{
						dustParticles.Play();
					}
					dustCounter = 0;
				}
			}
			dustCounter++;
		}
		watchCounter += deltaTime;
	}

	private void StartGeysers ()
	{
		// This object must move first because GetRandomPosition reads the collider bounds, so the
		// scatter area follows the player.
		_transform.position = new UnityEngine.Vector3(player.position.x, positionY, player.position.z);
		PositionGeysers();
		StartCoroutine(TriggerGeysers());
	}

	public virtual void PositionGeysers ()
	{
		TerrainGeyser[] array = geysers;
		int i = 0;
		int length = array.Length;
		while (i < length)
		{
			((UnityEngine.Transform)array[i].GetComponent(typeof(UnityEngine.Transform))).transform.position = GetRandomPosition();
			i++;
		}
		// Geyser 0 is always placed directly above the player at positionY, so one eruption lines
		// up with the player.
		TerrainGeyser terrainGeyser = geysers[0];
		((UnityEngine.Transform)terrainGeyser.GetComponent(typeof(UnityEngine.Transform))).transform.position = new UnityEngine.Vector3(player.position.x, positionY, player.position.z);
	}

	public virtual bool IsTerrainBelow (UnityEngine.Transform t)
	{
		UnityEngine.RaycastHit raycastHit = default(UnityEngine.RaycastHit);
		UnityEngine.Vector3 something = new UnityEngine.Vector3(t.position.x, positionY, t.position.z);
		// Casts 220 units down from y 200, reaching y -20. Only hits whose object name contains
		// "Terrain" count.
		return UnityEngine.Physics.Raycast(something, UnityEngine.Vector3.up * -1f, out raycastHit, 220f, (int)TerrainCheckLayerMask) && ((UnityEngine.Object)raycastHit.transform).name.Contains("Terrain");
	}

	public virtual System.Collections.IEnumerator TriggerGeysers ()
	{
		int i = 0;
		TerrainGeyser[] arr = geysers;
		int length = arr.Length;
		while (i < length)
		{
			// Geysers at or below zero height, or without terrain below, are skipped, but the 0.25
			// s wait still applies, so four geysers span one second.
			if (!(((UnityEngine.Transform)arr[i].GetComponent(typeof(UnityEngine.Transform))).transform.position.y <= 0f))
			{
				if (IsTerrainBelow(((UnityEngine.Transform)arr[i].GetComponent(typeof(UnityEngine.Transform))).transform))
				{
					StartCoroutine(arr[i].Erupt());
				}
			}
			yield return new UnityEngine.WaitForSeconds(0.25f);
			i++;
		}
	}

	public void Main()
	{
	}
}
