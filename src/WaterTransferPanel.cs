/*
 * Reads the player's level resources to build a rich-text water summary, one coloured line per
 * resource, and splits a seconds count into hours, minutes and seconds. The resource manager is
 * looked up once in Awake, so both methods depend on that lookup.
 */
using System.Text;
using UnityEngine;

[System.Serializable]
public class WaterTransferPanel : MonoBehaviour
{
    private ResourceManager resourceManager;

    private Transform _transform;

    public virtual void Awake()
    {
        this._transform = this.transform;

        this.resourceManager =
            (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
    }

    /// <summary>
    /// Each line holds the menu name in a TextMeshPro colour tag and the total water to two
    /// decimals.
    /// </summary>
    public virtual string GetWaterSummary()
    {
        var builder = new StringBuilder();
        foreach (LevelResource res in this.resourceManager.GetLevelResources().Values)
        {
            builder.Append("<color=#ADD8E6>" + res.GetMenuName() + ":</color> " + res.GetTotalWater().ToString("f2"));
            builder.Append("\n");
        }

        return builder.ToString();
    }

    /// <summary>
    /// Subtracts 60 per minute and carries every 60 minutes into an hour: 3725 seconds gives 1
    /// hour, 2 minutes, 5 seconds.
    /// </summary>
    public virtual int[] FormatTime(float seconds)
    {
        int minutes = 0;
        int hours = 0;

        var minCount = seconds;

        for (; minCount >= 60; minCount -= 60)
        {
            minutes++;
            if (minutes >= 60)
            {
                hours++;
                minutes = 0;
            }
        }

        return new[] { hours, minutes, Mathf.FloorToInt(minCount) };
    }
}
