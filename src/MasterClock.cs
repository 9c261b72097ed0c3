using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
/************ Class: MasterClockController *************
 * 
 *  This script animates the clock
 *  
 * 
 *  This script should be placed on a MasterClock GameObject
 * 
 **************************************************/

/**
 *  Important note: Class must extend MonoBehaviour  
 **/

public class MasterClock : MonoBehaviour
{
	/** Vars used to init stuff **/
	private Transform _transform;
	private Transform hand;
	
	private float gameSecsPerRealSec = 5;

	/** Vars used to manage the masterClock logic **/
	private MasterClock masterClock;


	/** Vars used to manage the scenario time creation logic **/
	private int days;
	private int hours;
	private int minutes;
	private float seconds;

	/** Vars for looping functions **/
	private Dictionary<int,Vector3> angleMap = new Dictionary<int,Vector3>();
	private GameTime gameTime;

	/** Vars for use within functions **/
	private float
		timeCounter, // Counter - is used to track time
		totalMinutes,
		totalHours;



	/** FUNCTION: Init
	 * 	Runs once and awake
	 * 
	**/
	public virtual void Awake () 
	{
		_transform = transform;
		hand = _transform.Find("Hand").transform;

		// One entry per hour 0 to 24; hours 12 and up flip the y and z axes, so the x angle counts
		// back down instead of up.
		angleMap.Add(0, new Vector3(270,270,90));
		angleMap.Add(1, new Vector3(285,270,90));
		angleMap.Add(2, new Vector3(300,270,90));
		angleMap.Add(3, new Vector3(315,270,90));
		angleMap.Add(4, new Vector3(330,270,90));
		angleMap.Add(5, new Vector3(345,270,90));
		angleMap.Add(6, new Vector3(0,270,90));
		angleMap.Add(7, new Vector3(15,270,90));
		angleMap.Add(8, new Vector3(30,270,90));
		angleMap.Add(9, new Vector3(45,270,90));
		angleMap.Add(10, new Vector3(60,270,90));
		angleMap.Add(11, new Vector3(75,270,90));
		angleMap.Add(12, new Vector3(90,90,270));
		angleMap.Add(13, new Vector3(75,90,270));
		angleMap.Add(14, new Vector3(60,90,270));
		angleMap.Add(15, new Vector3(45,90,270));
		angleMap.Add(16, new Vector3(30,90,270));
		angleMap.Add(17, new Vector3(15,90,270));
		angleMap.Add(18, new Vector3(360,90,270));
		angleMap.Add(19, new Vector3(345,90,270));
		angleMap.Add(20, new Vector3(330,90,270));
		angleMap.Add(21, new Vector3(315,90,270));
		angleMap.Add(22, new Vector3(300,90,270));
		angleMap.Add(23, new Vector3(285,90,270));
		angleMap.Add(24, new Vector3(270,270,90));
	}

	/** FUNCTION: Start
	 * 	Runs once on the first frame 
	 *  Called before Update()
	 **/
	public virtual void Start() 
	{
		gameTime = GameTime.GetInstance();

		// These values are read once here; Update reads GameTime directly each time.
		days = gameTime.GetDays();
		hours = gameTime.GetHours();
		minutes = gameTime.GetMinutes();
		seconds = gameTime.GetSeconds();
	}


	/** FUNCTION: Update
	 * 	Runs every frame
	**/
	public virtual void Update()
	{
		// Updates the hand about once per real second rather than every frame; the key must be 0
		// to 24 or the lookup throws.
		if (timeCounter >= 1) {
			timeCounter = 0;

			// Each hour spans 15 degrees and 60 minutes times 0.25 gives 15; for example 3:40
			// gives 315 + 10 = 325. Afternoon hours subtract because their axes are flipped.
			if (gameTime.GetHours() >= 12)
				hand.localEulerAngles = new Vector3(angleMap[gameTime.GetHours()].x + (gameTime.GetMinutes() * -0.25f), angleMap[gameTime.GetHours()].y, angleMap[gameTime.GetHours()].z);
			else
				hand.localEulerAngles = new Vector3(angleMap[gameTime.GetHours()].x + (gameTime.GetMinutes() * 0.25f), angleMap[gameTime.GetHours()].y, angleMap[gameTime.GetHours()].z);
		}

		timeCounter += Time.deltaTime;
	}

	public virtual void Main()
	{
	}
}
