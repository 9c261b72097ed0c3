[System.Serializable]
public class ItemUpgrade {

    public InventoryItemUpgrade inventoryItemUpgrade; // The upgrade for this object.
    public string enumName; // The name of the upgrade for saving data
    public bool purchased; 
    public bool active;

	public ItemUpgrade (InventoryItemUpgrade iiu) 
    {
        inventoryItemUpgrade = iiu;
        // The enum name is stored as a string so that save data refers to the upgrade by its name.
        enumName = iiu.ToString();
    }
}
