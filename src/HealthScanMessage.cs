/*
 * Eight health scan warnings, each member named as a full sentence; Unity serializes enum fields
 * by integer value, so inserting a member here shifts every saved choice after it.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum HealthScanMessage { 
    YourPhysicalHealthIsCompromised, 
    YourStaminaLevelIsLow, 
    YourOxygenLevelIsLow, 
    YourNutritionLevelsAreLow, 
    YourCoreBodyTemperatureIsLow, 
    YourCoreBodyTemperatureIsHigh, 
    YouAreApproachingDehydration,
    YourSanityIsLow
 }
