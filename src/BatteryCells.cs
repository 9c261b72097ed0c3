/*
 * Wraps the current level's LevelResource as an energy pool. Initialize fetches it through the
 * ResourceManager on the PlayerDataManager object and throws if the level has none. It runs from
 * DoAwake in a playable level, or from the sceneLoaded handler that DoAwake subscribes. Until then
 * the accessors fall back to fixed answers: 100 watts, power available, not low, and energy
 * requests granted without being drawn.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Boo.Lang;

[Serializable]
public class BatteryCells : MonoBehaviour
{
	public float TestRealTimeWatts;
	private float maxWatts;
	private float watts;
	private Transform _transform;
	private ResourceManager resourceManager;
	private float lowThreshold;
	private bool initialized;
	private LevelResource levelResource;
	
	public virtual void Initialize()
	{
		resourceManager = (ResourceManager) GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
		
		levelResource = resourceManager.GetCurrentLevelResource();
		
		if (levelResource == null)
		{
			throw new UnityException("Unable to find LevelResource for this level/scene");
		}
		
		maxWatts = levelResource.GetMaxEnergy();
		watts = levelResource.GetTotalEnergy();
		lowThreshold = maxWatts * 0.1f;
		initialized = true;
	}
	
	/// <summary>
	/// Not a Unity message, so something must call it for the scene-load subscription to exist.
	/// </summary>
	public virtual void DoAwake()
	{
		_transform = transform;
		
		if (GameDataManager.IsLevelPlayable() && !initialized)
		{
			Initialize();
		}
		
		if (maxWatts <= 0)
		{
			DebugLogging.LogWarning(_transform.name+": " + "maxWatts is empty, there is no energy for this scene");
		}
		
		SceneManager.sceneLoaded += OnSceneLoaded;
	}
	
	public virtual void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}
	
	public virtual bool IsInitialized()
	{
		return initialized;
	}
	
	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		// Loading Death or ExitGame removes the handler, so later scene loads no longer
		// initialize.
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame")
		{
			// HACK: Ignore OnSceneLoaded when switching to these scenes
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}
	
		if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction")
		{
			if (!initialized)
			{
				Initialize();
			}
		}
	}
	
	public virtual string GetName()
	{
		return _transform.name;
	}
	
	public virtual bool IsLowOnPower()
	{
		// Low means under a fixed 30, independent of lowThreshold.
		return levelResource != null ? levelResource.GetTotalEnergy() < 30 : false;
	}
	
	public virtual float GetWatts()
	{
		return levelResource != null ? levelResource.GetTotalEnergy() : 100;
	}
	
	public virtual bool HasPower()
	{
		return levelResource != null ? levelResource.GetTotalEnergy() > 0 : true;
	}
	
	public virtual float GetPower(float amount)
	{
		if (levelResource != null)
		{
			levelResource.UseEnergy(amount);
		}
		
		// Returns the requested amount whatever the pool holds.
		return amount;
	}
	
	public virtual void AddEnergy(float wattsPerSecond)
	{
		if (levelResource != null)
		{
			levelResource.AddEnergy(wattsPerSecond);
		}
	}
}
