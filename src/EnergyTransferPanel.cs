using UnityEngine;
using System;
using System.Text;
using Rewired;
using Boo.Lang;
using Component = UnityEngine.Component;
using StringBuilder = System.Text.StringBuilder;

[Serializable]
public class EnergyTransferPanel : MonoBehaviour
{
	private ResourceManager resourceManager;
	
	private Transform _transform;
	
	public virtual void Awake ()
	{
		_transform = transform;
		
		var resourceGameObject = GameObject.FindWithTag("PlayerDataManager");
		
		resourceManager = (ResourceManager)resourceGameObject.GetComponent(typeof(ResourceManager));
	}
	
	/// <summary>
	/// One line per level resource, with the name in yellow and the energy to two decimals.
	/// </summary>
	public virtual string GetEnergySummary ()
	{
		var energySummary = string.Empty;
		
		var sb = new StringBuilder();
		
		foreach (LevelResource levelResource in resourceManager.GetLevelResources().Values)
		{
			(sb.Append("<color=yellow>" + levelResource.GetMenuName() + ":</color> " + levelResource.GetTotalEnergy().ToString("f2"))).Append("\n");
		}
		return sb.ToString();
	}
	
	/// <summary>
	/// Returns {m, s, leftover seconds}. Each 60 seconds taken off counts in s, and m goes up once
	/// s reaches 60. An exact 60 stays as leftover because the test is strictly greater.
	/// </summary>
	public virtual int[] FormatTime (float seconds)
	{
		var s = 0;
		var m = 0;
		
		while (seconds > 60.0f)
		{
			seconds -= 60.0f;
			
			++s;
				
			if (s >= 60)
			{
				++m;
				
				s = 0;
			}
		}
		
		return new int[]{m, s, Mathf.FloorToInt(seconds)};
	}
	
	public virtual void Main () {}
}
