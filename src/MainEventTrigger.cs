/*
 * Marks an event as reached by writing 1 to player data under EventNamePrefix. Activate writes it
 * only when DoActivateByDatagraph is false; otherwise ActivateByDatagraph does. Both rely on Start
 * having fetched the data manager.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;
using System.Collections.Generic;
[System.Serializable]
public class MainEventTrigger : MonoBehaviour
{
    public string EventNamePrefix;
    public bool DoActivateByDatagraph = true;
    private GameDataManager gameDataManager;
    private Transform _transform;
    public virtual void Start()
    {
        _transform = base.transform;
        gameDataManager = GameDataManager.GetInstance();
        base.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }
    public virtual IEnumerator Activate()
    {
        if (!DoActivateByDatagraph)
            gameDataManager.SetPlayerData(EventNamePrefix, 1);
        yield return null;
    }
    public virtual void ActivateByDatagraph() => gameDataManager.SetPlayerData(EventNamePrefix, 1);
    public virtual void Main()
    {
    }
}
