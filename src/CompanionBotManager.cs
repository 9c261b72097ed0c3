/*
 * Keeps the MQ bot's follow state matching a player data flag, checked at Start and about every
 * 2.35 seconds after.
 */
using System;
[System.Serializable]
public class CompanionBotManager : UnityEngine.MonoBehaviour
{
	[UnityEngine.Tooltip("Once set, MQ will follow the player")]
	public string MQBotFollowPlayerOnPDK;
	[UnityEngine.Tooltip("The MQ bot instance")]
	public CompanionBotOnNavMesh MQBot;
	private UnityEngine.Transform _transform;
	private GameDataManager gameDataManager;
	private float counter;
	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
	}
	public virtual void HandleMQBot()
	{
		// An empty key skips the check, leaving the follow state unchanged.
		if (!string.IsNullOrEmpty(MQBotFollowPlayerOnPDK))
		{
			if (gameDataManager.HasPlayerDataValue(MQBotFollowPlayerOnPDK))
			{
				MQBot.SetFollowPlayer(true);
			}
			else
			{
				MQBot.SetFollowPlayer(false);
			}
		}
	}
	public virtual void Start()
	{
		HandleMQBot();
	}
	public virtual void Update()
	{
		// The reset happens before adding deltaTime, so checks repeat about every 2.35 seconds.
		if (!(counter < 2.35f))
		{
			counter = 0;
			HandleMQBot();
		}
		counter += UnityEngine.Time.deltaTime;
	}
}
