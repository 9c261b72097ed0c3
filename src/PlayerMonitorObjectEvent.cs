/*
 * Watches a set of rigidbodies and, once all of them are non-kinematic, sets a player-data key to
 * true. Watching starts only when the key is non-empty and not already stored. The check repeats
 * every 5 seconds and stops once the key is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerMonitorObjectEvent : MonoBehaviour
{
	public Rigidbody[] WatchForNonKinematicRigidbodies;

	public string PlayerDataKeyName;

	private GameDataManager gameDataManager;

	private Transform _transform;

	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
	}

	public virtual void Start()
	{
		if (!(PlayerDataKeyName == null || PlayerDataKeyName.Length == 0) && PlayerDataKeyName.Length > 0)
		{
			bool flag = true;
			if (!gameDataManager.HasPlayerDataValue(PlayerDataKeyName))
			{
				flag = true;
			}
			else
			{
				flag = false;
			}
			if ((bool)flag)
			{
				StartCoroutine(WatchRigidbodies());
			}
		}
	}

	public virtual IEnumerator WatchRigidbodies()
    {
		while (true)
		{
			int count = 0;
			int num = 0;
			Rigidbody[] array = WatchForNonKinematicRigidbodies;
			int num2 = array.Length;
			while (num < num2)
			{
				// Null or destroyed entries never count, so an array containing one never
				// completes.
				if ((bool)array[num] && !(bool)array[num].isKinematic)
				{
					count++;
				}
				num++;
			}
			// An empty array gives 0 >= 0, so the key is set on the first pass.
			if (count >= WatchForNonKinematicRigidbodies.Length)
			{
				gameDataManager.SetPlayerData(PlayerDataKeyName, true);
				break;
			}
			yield return new WaitForSeconds(5f);
		}
	}

	public virtual void Main()
	{
	}
}
