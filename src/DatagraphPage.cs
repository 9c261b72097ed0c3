/*
 * Supplies text for a datagraph page from whichever transfer panel shares its GameObject, with the
 * water panel taking precedence over the energy panel. Awake caches both panels, so the getters
 * depend on it having run first.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;


[Serializable]
public class DatagraphPage : MonoBehaviour
{
    private WaterTransferPanel waterTransferPanel;
    private EnergyTransferPanel energyTransferPanel;
    private Transform _transform;
    private string desc;
    private string[] descs;

    public DatagraphPage()
    {
    }

    public virtual void Awake()
    {
        _transform = transform;
        waterTransferPanel = (WaterTransferPanel)_transform.GetComponent(typeof(WaterTransferPanel));
        energyTransferPanel = (EnergyTransferPanel)_transform.GetComponent(typeof(EnergyTransferPanel));
    }

    public virtual string GetDatagraphPageDescription()
    {
        // With neither panel present, the last stored value is returned, which is null until one
        // has been set.
        if (waterTransferPanel)
            desc = waterTransferPanel.GetWaterSummary();
        else if(energyTransferPanel)
            desc = energyTransferPanel.GetEnergySummary();

        return desc;
    }

    public virtual string[] GetDatagraphPageDescriptions()
    {
        if (waterTransferPanel)
            descs = waterTransferPanel.GetWaterSummary().Split("\n"[0]);
        else if (energyTransferPanel)
            descs = energyTransferPanel.GetEnergySummary().Split("\n"[0]);
        return descs;
    }

    #region UNITY Callback Functions

    public virtual void Main()
    {
    }

    #endregion
}
