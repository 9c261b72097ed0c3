/*
 * Tags an event with one of ten categories, from Location through Settings.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum EventCategory {Location, Helmet, Inventory, Interaction, Health, Story, WaterResource, FoodResource, EnergyResource, Settings}
