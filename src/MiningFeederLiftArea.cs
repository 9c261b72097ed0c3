/*
 * Tracks whether the player is inside its trigger and which mining rocks are, and turns the
 * collected rocks into player currency when the lift asks. Player entry and exit toggle hasPlayer,
 * which the lift polls while rising. Rocks are added and removed by the same trigger events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MiningFeederLiftArea : MonoBehaviour
{
	private Transform _transform;

	private Person playerPerson;

	private GameDataManager gameDataManager;

	private PlayerVocalAudio playerVocalAudio;

	private List<MiningRock> miningRocks;

	private bool hasPlayer;

	public MiningFeederLiftArea()
	{
		miningRocks = new List<MiningRock>();
	}

	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		Transform playerTransform = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		PlayerManager playerManager = (PlayerManager)playerTransform.GetComponent(typeof(PlayerManager));
		playerPerson = playerManager.GetPerson();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
	}

	public virtual bool HasPlayer()
	{
		return hasPlayer;
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		if (col.CompareTag("Player"))
		{
			hasPlayer = true;
			return;
		}
		MiningRock miningRock = (MiningRock)col.transform.GetComponent(typeof(MiningRock));
		if ((bool)miningRock)
		{
			miningRocks.Add(miningRock);
		}
	}

	public virtual void OnTriggerExit(Collider col)
	{
		if (col.CompareTag("Player"))
		{
			hasPlayer = false;
			return;
		}
		MiningRock miningRock = (MiningRock)col.transform.GetComponent(typeof(MiningRock));
		if ((bool)miningRock)
		{
			miningRocks.Remove(miningRock);
		}
	}

	public virtual IEnumerator ProcessMiningRocks()
	{
		int count = miningRocks.Count;
		if (count > 0)
		{
			// Keeps a running total in player data. The five-rock phrase plays once, guarded by
			// its own flag.
			int playerData = gameDataManager.GetPlayerData("mining_rocks_processed", 0);
			playerData += count;
			gameDataManager.SetPlayerData("mining_rocks_processed", playerData);
			if (playerData >= 5 && !gameDataManager.HasPlayerDataValue("said_phrase_mined_5"))
			{
				gameDataManager.SetPlayerData("said_phrase_mined_5", true);
				playerVocalAudio.PlayVocalAudioType(PlayerVocalAudioType.Phrase_mined_5_soviten, 2f);
			}
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(miningRocks);
			while (enumerator.MoveNext())
			{
				object current = enumerator.Current;
				object obj = current;
				if (!(obj is MiningRock))
				{
					obj = RuntimeServices.Coerce(obj, typeof(MiningRock));
				}
				MiningRock miningRock = (MiningRock)obj;
				// Each rock is removed from the game, and then the list is cleared so the next
				// call starts empty.
				gameDataManager.RemoveFromGame(miningRock.gameObject);
				UnityRuntimeServices.Update(enumerator, miningRock);
			}
			miningRocks.Clear();
			// Payment comes five seconds after the rocks are removed. Each rock is worth a random
			// 192000 to 199000.98, so three rocks pay between 576000 and about 597003.
			yield return new WaitForSeconds(5f);
			playerPerson.AddLocalCurrency((float)count * UnityEngine.Random.Range(192000f, 199000.98f));
		}
		yield break;
	}

	public virtual void Main()
	{
	}
}
