/*
 * Keeps this object hidden until a named player data value exists, then hides OriginalGameObject
 * and shows this one. Start hides it and checks once. While it is inactive, a coroutine on the
 * game data manager calls Update each frame, which checks again about every ten seconds. If
 * OriginalGameObject is missing, no swap happens and the checks go on.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class GameObjectSwapEvent : MonoBehaviour
{
	public GameObject OriginalGameObject;
	public string PlayerDataKeyEventName;
	private Transform _transform;
	private GameDataManager gameDataManager;
	private float counter;
	private bool swapped;

	public virtual void Awake()
	{
		_transform = ((Component)this).transform;
		gameDataManager = GameDataManager.GetInstance();
	}

	public virtual void Start()
	{
		((Component)_transform).gameObject.SetActive(false);
		HandleSwap();
		gameDataManager.StartCoroutine(UpdateWhileInactive());
	}

	// The object is inactive till the swap, so its own Update doesn't run: the game data manager runs it.
	public virtual IEnumerator UpdateWhileInactive()
	{
		// (bool)this turns false once the component is destroyed, which ends the loop.
		while ((bool)this && !swapped)
		{
			yield return null;
			Update();
		}
	}

	public virtual void Update()
	{
		if (!swapped)
		{
			if (counter > 10.0)
			{
				counter = 0;
				HandleSwap();
			}
			counter += Time.deltaTime;
		}
	}

	public virtual void HandleSwap()
	{
		if (gameDataManager.HasPlayerDataValue(PlayerDataKeyEventName))
		{
			DoSwap();
		}
	}

	public virtual void DoSwap()
	{
		if ((bool)OriginalGameObject)
		{
			OriginalGameObject.SetActive(false);
			((Component)_transform).gameObject.SetActive(true);
			swapped = true;
		}
	}

	public virtual void Main()
	{
	}
}
