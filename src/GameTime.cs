/*
 * Runs the game clock. Each frame it advances a wrapping seconds-of-day value. About once per real
 * second it carries accumulated game seconds into seconds, minutes, hours and days and saves them
 * through GameDataManager, which Awake fetches before Start restores the saved clock. A
 * sceneLoaded handler decides whether the clock ticks in each scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Text;

[System.Serializable]
public class GameTime : MonoBehaviour
{
	Transform _transform;
	[Tooltip("The time speed modifier")]
	public float Speed = 10f;

	float			speedModifier;
	float			gameSecsPerRealSec = 10;
	GameDataManager	gameDataManager;

	float			time;

	int				days;
	int				hours;
	int				minutes;
	float			seconds;

	int		StartHours = 7;
	int		StartMinutes = 00;
	int		StartDays = 3;

	[System.NonSerialized]
	static GameTime 		_instance;

	bool			isTimeManagedLevel = false;

	float			timeCounter;
	float			totalMinutes;
	float			totalHours;
	float			progressionTime;

	public static GameTime GetInstance()
	{
		// Looks up the GameTime on the object tagged GameDataManager on first use and caches it.
		if(!_instance)
			_instance = (GameTime)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(GameTime));

		return _instance;
	}

	public virtual void Awake()
	{
		_transform = transform;

		gameDataManager = GameDataManager.GetInstance();

		if(gameSecsPerRealSec <= 0)
		{
			throw new UnityException("GameTime gameSecsPerRealSec is invalid!");
		}

		//-- I don't want change Speed when I request now
		speedModifier = Speed;

		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	// this is called when the scene is laoded
	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		// The clock ticks in every active scene except the one named Introduction.
		isTimeManagedLevel = (SceneManager.GetActiveScene().name != "Introduction");

		if(loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame")
		{
			// After one of these scenes loads the handler is removed, so isTimeManagedLevel keeps
			// its last value.
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}


	}

	public virtual void Start()
	{
		days = gameDataManager.GetPlayerData("master_clock_days", StartDays);
		hours = gameDataManager.GetPlayerData("master_clock_hours", StartHours);
		minutes = gameDataManager.GetPlayerData("master_clock_minutes", StartMinutes);
		seconds = gameDataManager.GetPlayerData("master_clock_seconds", seconds);
		// Defaults give day 3 at 07:00:00; time counts seconds of the day only, e.g. 7*3600 =
		// 25200.
		time = seconds + minutes * 60f + hours * 60f * 60f;
	}

	public static string ConvertSecondsToMMSS (float sec)
	{
		int mins = 0;
		int secs = 0;

		// Counts down one second per pass, so fractions round up (125.5 gives "02:06") and minutes
		// are not capped (3700 gives "61:40").
		while(sec > 0){
			secs += 1;
			if(secs == 60){
				mins += 1;
				secs -= 60;
			}
			sec -= 1;
		}

		StringBuilder builder = new StringBuilder();

		builder.Append(mins.ToString("00"));
		builder.Append(":");
		builder.Append(secs.ToString("00"));

		return builder.ToString();
	}
	public virtual float ConvertToRealDuration( float hours )
	{
		// Uses the fixed rate, not speedModifier: 2 game hours at 10 gives 720 real seconds.
		return 1f/gameSecsPerRealSec * 60 * 60 * hours;
	}

	public virtual float GetGameSecondsPerRealSecond()
	{
		return gameSecsPerRealSec;
	}

	public virtual int GetDays() { return days; }
	public virtual int GetHours() { return hours; }
	public virtual int GetMinutes() { return minutes; }
	public virtual float GetSeconds() { return seconds; }
	public virtual float GetTotalSecondsInCurrentDay() { return timeCounter + seconds + minutes * 60f + hours * 60f * 60f; }
	public virtual float GetTotalSecondsForDay() { return 86400f; }
	public virtual int GetStartDays() { return StartDays; }
	public virtual float GetTime () { return time; } // time in seconds

	public virtual void Update()
	{
		if(isTimeManagedLevel)
		{
			time += Time.deltaTime * speedModifier;
			if(time > 86400)
				time = 0;

			progressionTime += Time.deltaTime * speedModifier;
			// timeCounter grows after this check, so the carry runs on the first frame after one
			// real second has passed.
			if(timeCounter >= 1)
			{
				timeCounter = 0;
				// Moves whole game seconds while more than one remains, e.g. 10.3 moves 10 and
				// leaves 0.3.
				while(progressionTime > 1)
				{
					seconds += 1;
					progressionTime -= 1;
				}
				while(seconds >= 60)
				{
					minutes += 1;
					seconds -= 60;
				}
				while(minutes >= 60)
				{
					hours += 1;
					minutes -= 60;
				}
				while(hours >= 24)
				{
					days += 1;
					hours -= 24;
				}

				gameDataManager.SetPlayerData("master_clock_days", days);
				gameDataManager.SetPlayerData("master_clock_hours", hours);
				gameDataManager.SetPlayerData("master_clock_minutes", minutes);
				gameDataManager.SetPlayerData("master_clock_seconds", seconds);
			}

			timeCounter += Time.deltaTime;
		}
	}

	public virtual bool IsDaytime()
	{
		return !IsNighttime();
	}

	public virtual bool IsNighttime()
	{
		// True for hours 19 to 23 and 0 to 6; IsNight also counts hour 18.
		return (hours > 18 || hours < 7);
	}

	public virtual void PassTime()
	{
		// Integer Random.Range excludes its max, so 2 to 4 hours are added; hours past 23 carry
		// into days on the next carry in Update.
		var hoursToSkip = Random.Range(2, 5);
		hours += hoursToSkip;
		time += hoursToSkip * 60 * 60;
	}

	public virtual void IncreaseSpeed(float mod)
	{
		speedModifier = mod;
	}

	public virtual void SetDefaultSpeed()
	{
		speedModifier = Speed;
	}

	public virtual float GetTotalTime()
	{
		// Day 3 at 07:00:00 gives 3*86400 + 25200 = 284400.
		return seconds + minutes * 60f + hours * 60f * 60f + days * 24f * 60f * 60f; // in sec from game start
	}

	public virtual string GetGameTime()
	{
		return hours.ToString("00") + ":" + minutes.ToString("00");
	}

	public virtual string GetGameDateTime()
	{
		return days.ToString("00") + ", " + hours.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");
	}

	public virtual bool IsNight()
	{
		return (hours >= 18 || hours <= 6);
	}
	bool pause = false;

	public virtual void Pause()
	{
		pause = true;
	}

	public virtual void UnPause()
	{
		pause = false;
	}
}
