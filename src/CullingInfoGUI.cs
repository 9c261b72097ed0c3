/*
 * Holds the settings and state for a culling statistics label; Start sets the refresh timer to the
 * update interval and finds the camera at Neck/PlayerCamera under the object tagged Player.
 */
using UnityEngine;
using System;

[Serializable]
public class CullingInfoGUI : MonoBehaviour
{
	public CullingInfoGUI()
	{
		UpdateInterval = 0.5f;
		cullingStats = string.Empty;
		guiLabelText = string.Empty;
	}

	public virtual void Start()
	{
		timeleft = UpdateInterval;
		Transform componentInFamily = GameObject.FindGameObjectWithTag("Player").transform;
		playerCamera = (Camera)(componentInFamily.Find("Neck/PlayerCamera").GetComponent(typeof(Camera)));
	}

	public virtual void Main()
	{
	}

	public float UpdateInterval;
	public CullingManager CurrentCullingManager;
	private Camera playerCamera;
	private float accum;
	private int frames;
	private float timeleft;
	private string cullingStats;
	private string guiLabelText;
	private bool showLabel;
}
