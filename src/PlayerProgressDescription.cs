/*
 * Plain data for one rank: its title, a player-data key array and the minimum mined rock count.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;
using Random = UnityEngine.Random;
[Serializable]
public class PlayerProgressDescription
{
	public string description;
	public string[] requirementPlayerDataKeys;
	public int minimumMinedRocksCount;
}
