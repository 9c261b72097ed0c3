/*
 * Reports the current level's water amount to other code and treats a missing level resource as an
 * unlimited supply. DoAwake is not Unity's Awake, so it must be called explicitly before the other
 * methods, and IsInitialized tells whether it has run.
 */
using UnityEngine;

[System.Serializable]
public class WaterResource : MonoBehaviour
{
	private LevelResource levelResource;
	private ResourceManager resourceManager;
	private Transform _transform;
	private bool initialized;
	private float lowThreshold;

	public virtual void DoAwake ()
	{
		_transform = transform;
		resourceManager = ((GameObject)GameObject.FindWithTag ("PlayerDataManager")).GetComponent (typeof(ResourceManager)) as ResourceManager;
		levelResource = resourceManager.GetCurrentLevelResource ();
		initialized = true;
	}

	public virtual bool IsInitialized ()
	{
		return initialized;
	}

	public virtual bool IsLowOnWater ()
	{
		// Low means below 30. A null resource never counts as low.
		return levelResource != null && levelResource.GetTotalWater() < 30;
	}

	public virtual string GetName ()
	{
		return _transform.name;
	}

	public virtual float GetLitres ()
	{
		// With no level resource this returns a fixed 100.
		return levelResource == null ? 100 : levelResource.GetTotalWater();
	}

	public virtual bool HasWater ()
	{
		return levelResource == null || levelResource.GetTotalWater() > 0;
	}
}
