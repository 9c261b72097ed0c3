using UnityEngine;
using System;

// Holds all game related data going forward
[System.Serializable]
public class GameData : MonoBehaviour {
	[System.NonSerialized]
	public static int inUseBatteryCount = 0;
	public virtual void Start(){}
	public virtual void Main(){}
}
