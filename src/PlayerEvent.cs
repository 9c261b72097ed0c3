/*
 * Forty-six gameplay events, from ActivateFromComputerInterface (0) to VisitCyririx (45); Unity
 * serializes enum fields by integer value, so inserting a member shifts every later stored value,
 * and new members belong at the end.
 */
using UnityEngine;
using Opsive.ThirdPersonController;
using System;

[System.Serializable]
public enum PlayerEvent {
    ActivateFromComputerInterface, 
    ActivateDatagraph,
    CheckPowerLevels,
    CheckWaterLevels,
    CheckCurrentTime,
    DrinkFromSink, 
    DrinkWaterBottle, 
    EatRawCritter, 
    EatCookedCritter, 
    EatNutritionPack, 
    EatCookedPlant, 
    EatRawPlant, 
    FallAsleep, 
    FillWaterBottle, 
    /// <summary>
    /// Eleven consecutive injury events, from InjuryAtrophy (14) through InjuryPlantPoison (24).
    /// </summary>
    InjuryAtrophy, 
    InjuryShock,
    InjuryFall, 
    InjuryCritterPoison, 
    InjuryChoke, 
    InjuryTrauma, 
    InjuryVenom, 
    InjuryBurn, 
    InjuryHeatedGas, 
    InjuryHypothermia, 
    InjuryPlantPoison,
    InspectObject,
    InventoryObject,
    KillCritter, 
    KillPlant, 
    KillEN120, 
    KillSecurityBot, 
    OpenDoor, 
    RepairObject, 
    ShowAnxiety,
    StartGame,
    StartObjective,
    StealCurrency, 
    TakePhotograph, 
    ThrowObject, 
    UseDefibrillator, 
    UseFireExtinguisher, 
    UseFirstAid, 
    UsePoxilin, 
    UseZenilix, 
    UseMiningTool, 
    VisitCyririx
}
