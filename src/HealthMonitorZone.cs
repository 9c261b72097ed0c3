/*
 * Watches a set of Health components and, once every one reports dead, sets the player-data flag
 * named by OnDeathPDK. The check runs roughly once a second, with the interval randomized between
 * 1.01 and 1.09 seconds after each check. Completion is also stored under the GUID of the object's
 * GameDataSerializable plus "_alldead"; Start reads that key, so a reloaded zone does not check
 * again.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class HealthMonitorZone : MonoBehaviour
{
    [Tooltip("Monitor these objects with a Health component attached and set a pdk accordingly")]
    public Health[] HealthToMonitor;

    [Tooltip("Set a pdk when all HealthToMonitor instances are dead")]
    public string OnDeathPDK;

    private Transform _transform;

    private GameDataManager gameDataManager;

    private GameDataSerializable gameDataSerializable;

    private bool allDead;

    private float counter;

    private float counterMax = 1.04f;

    public virtual void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
        // Moves the object to the Ignore Raycast layer so raycasts pass through it.
        _transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }

    public virtual void Start()
    {
        allDead = gameDataManager.GetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_alldead"), false);
    }

    public virtual void Update()
    {
        if (!allDead)
        {
            if (counter > counterMax)
            {
                counterMax = UnityEngine.Random.Range(1.01f, 1.09f);
                counter = 0f;
                int num = default(int);
                int num2 = 0;
                Health[] healthToMonitor = HealthToMonitor;
                int length = healthToMonitor.Length;
                while (num2 < length)
                {
                    if (healthToMonitor[num2].IsDead())
                    {
                        num++;
                    }

                    num2++;
                }

                // An empty HealthToMonitor array counts as all dead at the first check, since a
                // count of 0 equals a length of 0. If OnDeathPDK already has a value, nothing is
                // written and allDead stays false, so the check keeps repeating.
                if (num == HealthToMonitor.Length && !gameDataManager.HasPlayerDataValue(OnDeathPDK))
                {
                    gameDataManager.SetPlayerData(OnDeathPDK, true);
                    allDead = true;
                    gameDataManager.SetPlayerData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_alldead"),
                        allDead);
                }
            }

            counter += Time.deltaTime;
        }
    }

    public virtual void OnDrawGizmos()
    {
        Gizmos.DrawIcon(((Component)this).transform.position, "HealthMonitorZone.png", true);
    }

    public virtual void Main()
    {
    }
}
