/*
 * Collects MiningRock objects inside its trigger volume and converts them into currency on
 * request. Trigger enter and exit keep the list current unless the container is locked, and the
 * feeder locks it around ProcessMiningRocks. Processing removes every listed rock from the game
 * and sums their values. IsProcessing stays true for about ten seconds, with the payout halfway
 * through, and the feeder's drum spins for that span.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MiningFeederContainer : MonoBehaviour
{
    private Transform _transform;
    private GameDataManager gameDataManager;
    private Person playerPerson;
    private PlayerVocalAudio playerVocalAudio;

    private bool isProcessing;
    private bool isLocked;
    private List<MiningRock> miningRocks;

    public MiningFeederContainer ()
    {
        miningRocks = new List<MiningRock>();
    }

    public void Awake ()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        PlayerManager playerManager = (PlayerManager)((Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform))).GetComponent(typeof(PlayerManager));
        playerPerson = playerManager.GetPerson();
        playerVocalAudio = playerManager.GetPlayerVocalAudio();
    }

    public bool HasMiningRocks ()
    {
        return (miningRocks.Count > 0);
    }

    public bool IsProcessing ()
    {
        return isProcessing;
    }

    public IEnumerator ProcessMiningRocks ()
    {
        isProcessing = true;

        int count = miningRocks.Count;
        // A running total across runs. For example, 3 stored plus 2 now makes 5, which plays the
        // phrase once.
        int processed = gameDataManager.GetPlayerData("mining_rocks_processed", 0);
        processed += count;
        gameDataManager.SetPlayerData("mining_rocks_processed", processed);

        // fire off dialog if this is our first 5 rocks
        if (processed >= 5 && (!gameDataManager.HasPlayerDataValue("said_phrase_mined_5"))) {
            gameDataManager.SetPlayerData("said_phrase_mined_5", true);
            playerVocalAudio.PlayVocalAudioType(PlayerVocalAudioType.Phrase_mined_5_soviten, 2.0F);
        }

        float value = 0.0F;
        foreach (MiningRock mr in miningRocks) {
            gameDataManager.RemoveFromGame(mr.gameObject);
            value += mr.GetCotaValue();
        }
        // Cleared after the loop, because removing items inside the foreach would throw.
        miningRocks.Clear();
        yield return new WaitForSeconds(5.0F);
        // The payout lands 5 seconds in. isProcessing stays true for 5 more seconds, which keeps
        // the drum spinning.
        playerPerson.AddLocalCurrency(value);
        yield return new WaitForSeconds(5.0F);
        isProcessing = false;
    }

    public void LockContainer ()
    {
        isLocked = true;
    }

    public void UnlockContainer ()
    {
        isLocked = false;
    }

     public void OnTriggerEnter (Collider col) 
    {
        if (!isLocked) {
            MiningRock miningRock = (MiningRock)((Transform)col.GetComponent(typeof(Transform))).GetComponent(typeof(MiningRock));
            if (miningRock != null) {
                // A rock that fires enter more than once is listed only once.
                if (!miningRocks.Contains(miningRock)) {
                    miningRocks.Add(miningRock);
                }
            }
        }
    }
     
    public void OnTriggerExit(Collider col) 
    {
        // While locked, exits are ignored too, so the list stays fixed until processing clears it.
        if (!isLocked) {
            MiningRock miningRock = (MiningRock)((Transform)col.GetComponent(typeof(Transform))).GetComponent(typeof(MiningRock));
            if (miningRock != null) {
                if (miningRocks.Contains(miningRock)) {
                    miningRocks.Remove(miningRock);
                }
            }
        }
    }
}
