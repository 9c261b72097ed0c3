using System;
using UnityEngine;
using System.Text;
using System.Linq; 
using Rewired;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.CrossPlatformInput;


// Handles the addition and removal of items from the Inventory


//////////////////////////////////////////////////////
/// InventoryItemSlot class 
/// Helper class to handle slot behaviour 
/// 1 -> 8 similar items per slot
/// 
[System.Serializable]
public class InventoryItemSlot
{
	private string name;
	private int _id;
	private int _maxItemsPerSlot;
	private List<InventoryItem> inventoryItems;


	/// <summary>
	/// Every slot holds at most 8 items, and only when its first item is multi-inventoried; any
	/// other item fills the slot alone.
	/// </summary>
	public InventoryItemSlot(int id)
	{
		_maxItemsPerSlot = 8;
		inventoryItems = new List<InventoryItem>();
		_id = id;
	}

	public virtual int GetId()
	{
		return _id;
	}

    // item is similar if same item type AND
    // if helmet, suit, caution laser, medicine, OR
    // if mining rock, OR if same menu name
	public virtual bool IsSimilar(InventoryItem ii)
	{	
		// A null item or an empty slot is never similar, so an empty slot is found only by the
		// empty-slot search.
		if (ii)
		{
            int itemSlotsCount = inventoryItems.Count;
            if (itemSlotsCount > 0)
			{
				// just get the first item
				InventoryItem item = inventoryItems[0];
				if (item)
				{
					if (item.GetItemType() == ii.GetItemType())
					{
						// For these types, a matching item type alone makes the slot similar,
						// whatever the menu name; HasSlotSpace still decides whether a second item
						// fits.
						ArrayList unmergableInventoryItems = new ArrayList();
						unmergableInventoryItems.Add(ItemType.Helmet);
						unmergableInventoryItems.Add(ItemType.Suit);
						unmergableInventoryItems.Add(ItemType.CautionLaser);
						unmergableInventoryItems.Add(ItemType.Medicine_Zenilex);
						unmergableInventoryItems.Add(ItemType.Medicine_Poxilin);

                        int idx = unmergableInventoryItems.IndexOf(ii.GetItemType());
                        if (idx != -1)
                        {
							return true;
                        }
						// combine miningrocks
						if (item.GetTransformName().StartsWith("MiningRock") && ii.GetTransformName().StartsWith("MiningRock"))
						{
							return true;
						}
						
						return item.GetMenuName() == ii.GetMenuName();
                    }
                }
			}
		}
		return false;
	}

	// used for looking through all the items, check if a similar items exists
	// this is only used to check whether we have similar items to the saved items
	public virtual bool IsSimilar(String inventoryItemMenuName)
	{	
		// Compares only against the first item's menu name, so an empty slot never matches.
		int itemSlotsCount = inventoryItems.Count;
		if (itemSlotsCount > 0)
		{
			// just get the first item
			InventoryItem item = inventoryItems[0];
			if (item)
			{
				return item.GetMenuName() == inventoryItemMenuName;
            }
        }
		return false;
	}


	// if this is an inventory item slot that counts for total weight
	public virtual float GetTotalWeight()
	{
		float total = 0.0f;
		foreach (InventoryItem ii in inventoryItems)
		{
			total += ii.GetWeight();	
		}
		return total;
	}

	public virtual string GetMenuName()
	{
		// Slot 0's item stands for the whole slot; items in one slot are expected to share a menu
		// name.
		if (HasItems())
		{
		InventoryItem ii = inventoryItems[0];
			return ii.GetMenuName();
		}
		else
		{
			return "No Inventory Item";
        }
    }

	// if there are no items in a slot, then the body text won't appear either
	public virtual string GetMenuDescription(List<InventoryItemMenuOption> options)
	{
		if (HasItems())
		{
			StringBuilder info = new StringBuilder();

			InventoryItem ii = inventoryItems[0];
            info.Append(ii.GetFullMenuDescription());

            // for the item slots check if there are multiple items in the slot that might have unique descriptions
            // add the custom ii menu description
            if (inventoryItems.Count > 0)
            {
                // The size tag always opens and closes, even when no item has a remaining
                // description, so the text gets an empty small block in that case.
                info.Append("\n<size=75%>");
				for (int i=0; i < inventoryItems.Count; i++) 
				{
					ii = inventoryItems[i];
					String itemDescription = ii.GetRemainingDescription();
                    if (!string.IsNullOrEmpty(itemDescription))
                    {
                        info.Append("Item ");
                        // Numbering is one-based and follows list order, so a description on the
                        // third item shows as "Item 3".
                        info.Append((i + 1).ToString());
                        info.Append(": ");
                        info.Append(itemDescription);
                        info.Append("\n");
                    }
                }
            }

			info.Append("</size>\n");


            // add the options
            info.Append("<color=orange><line-height=135%>Options:</color>");	
			info.Append("\n</line-height>");
			    

                int index = 0;
                foreach (InventoryItemMenuOption option in options)
                {
                    // ignore options other than inspect, drop
                    if (option.itemSlotAction != null && (option.itemSlotAction.uiAction == UIAction.Hold || option.itemSlotAction.uiAction == UIAction.Equip))
                    {
                        continue;
                    }

                    // A negative id means no input hint; the option name is printed alone.
                    int quickRewiredAction = option.GetQuickRewiredAction();
                    if (quickRewiredAction >= 0)
                    {
                        info.Append(InputHandler.GetInputTypeDescription(quickRewiredAction));
                        info.Append(" ");
                    }
                    info.Append(option.GetOptionName());
                    info.Append(" ");

                    index++;
                }
            
			return info.ToString();
		}
		else
		{
			return "No Inventory Item Data";
        }
    }

	// When we add the inventory item, we will need to determine which list item
	// image to replace and the text name of item
	public virtual void AddInventoryItem(InventoryItem ii)
	{
		Debug.Log("<color=yellow>PlayerInventory</color>: ** successfully added inventory item " + ii + 
			" to slot " + _id);
		inventoryItems.Add(ii);
	}

	public virtual void RemoveInventoryItem(InventoryItem ii)
	{
		Debug.Log("<color=yellow>PlayerInventory</color>: ** successfully removed inventory item " + ii + 
			" from slot " + _id);

		// List.Remove drops only the first match and does nothing if the item is absent.
		inventoryItems.Remove(ii);
	}


	public virtual List<InventoryItem> GetInventoryItems()
	{
		return inventoryItems;
	}


	public virtual bool HasInventoryItem(InventoryItem ii)
	{
		foreach (InventoryItem item in inventoryItems)
		{
			if (InventoryItem.Equals(ii, item))
			{
				return true;
			}
		}
		return false;
	}


	public virtual bool HasItems()
	{
		return inventoryItems.Count > 0;
	}

	public virtual bool HasSlotSpace()
	{
		// The first item decides whether the slot stacks; a slot holding one item that is not
		// multi-inventoried reports no space.
		if (inventoryItems.Count > 0)
		{
			InventoryItem ii = inventoryItems[0];
			if (ii.IsMultiInventoriedItem())
			{
				// For example, 7 items give true and 8 give false.
				return inventoryItems.Count < _maxItemsPerSlot;
			}
		}
		return !HasItems(); // return true only if there aren't any items
	}

	public virtual int GetItemCount()
	{
		return inventoryItems.Count;
	}


	public virtual InventoryItem GetNextInventoryItem()
	{
		// Returns the last item added; throws on an empty slot, so check HasItems first.
		return inventoryItems[inventoryItems.Count - 1];
	}

}

/////////////////////////////////////////////////////
/// InventoryItemMenuOption class 
/// Helper class to define the different menu options
/// 
[System.Serializable]
public class InventoryItemMenuOption
{
	// must have either of these
	public ItemSlotAction itemSlotAction;
	public ItemUpgrade itemUpgrade;
	public String customAction = null;


	public InventoryItemMenuOption()
	{
	}


	// input action id whose label is shown next to the option
	public virtual int GetQuickRewiredAction()
	{
		// -1 means no quick action; the values below are Rewired action ids passed to
		// InputHandler.
		int quickAction = -1;
		if (itemSlotAction == null)
		{
			return quickAction;
        }

		switch (itemSlotAction.uiAction)
		{
			// when don't need to display keys
			case UIAction.None:
				break;
			// action keys
			case UIAction.Drop:
				// Hold, Equip, Eat, Drink, UseMedication and UseFirstAid share id 4, so they show
				// the same input hint.
				quickAction = 5;
				break;
			case UIAction.Examine:
				quickAction = 6;
				break; 
			case UIAction.Hold:
				quickAction = 4;
                break;
			case UIAction.Inventory:
				quickAction = 7;
                break;
			case UIAction.Equip:
			    quickAction = 4;
                break;
            case UIAction.Eat:
				quickAction = 4;
                break;
			case UIAction.Drink:
				quickAction = 4;
                break;
			case UIAction.UseMedication:
				quickAction = 4;
                break;
            
            case UIAction.UseFirstAid:
				quickAction = 4;
                break;
        }
        return quickAction;
	}


	// menu name for the different pages
	public virtual String GetOptionName()
	{
		// Order decides the name: itemSlotAction wins over itemUpgrade, and customAction is used
		// only when both are null.
		if (itemSlotAction != null)
		{
			return PlayerUI.ConvertToCamelCase(itemSlotAction.uiAction.ToString());
		}
		else if (itemUpgrade != null)
		{
			String itemUpgradeName = itemUpgrade.enumName;

			// Removes the gear word from the enum name, so "HelmetLight" would read "Light
			// Upgrade".
			itemUpgradeName = itemUpgradeName.Replace("Helmet", String.Empty);
			itemUpgradeName = itemUpgradeName.Replace("Suit", String.Empty);
			itemUpgradeName = itemUpgradeName.Replace("Shoe", String.Empty);

			StringBuilder upgradeText = new StringBuilder();
			// Active wins over purchased when both are set.
			if (itemUpgrade.active)
			{
				upgradeText.Append("<color=yellow>");
				upgradeText.Append(itemUpgradeName);
				upgradeText.Append(" Upgrade (Active)");
				upgradeText.Append("</color>");
			}
			else if (itemUpgrade.purchased)
			{
				upgradeText.Append(itemUpgradeName);
				upgradeText.Append(" Upgrade (Purchased)");
			}
			else
			{
				upgradeText.Append("<color=#D9D9D9>");
				upgradeText.Append(itemUpgradeName);
				upgradeText.Append(" Upgrade (Unavailable)");
				upgradeText.Append("</color>");
			}
			return upgradeText.ToString();
        }
		else
		{
			return customAction;
        }
    }

}


/////////////////////////////////////////////////////
/// InventoryItemHandler class 
/// Manages the inventory item slots and their listeners
/// 
[System.Serializable]
public class InventoryItemHandler 
{
	// assumes these values are the same as the player ui inventory item list
	// hashmap would also work
	private InventoryItemSlot[] inventoryItemSlots;
	private int totalItemCount;
	// unfortunately do not use dictionaries because of serialization
	// these is used to quickly check if an item has been added to the
	// player's inventory
	private bool hasHelmet; 
	private bool hasSuit; 
	private bool hasLeftShoe;
	private bool hasRightShoe;
	private bool hasBionicArm;
	// Listeners that handle UI and Game logic
	private List<InventoryItemListener> inventoryItemListeners;

	private string[] menuSlotText;

	public InventoryItemHandler()
	{
		// The 24 slots and the 24 default labels must match in length, since GetDefaultMenuText
		// indexes menuSlotText with slot indices.
		inventoryItemSlots = new InventoryItemSlot[24];
		inventoryItemListeners = new List<InventoryItemListener>();

		menuSlotText = new string[24]
		{
			" Head Gear",
			" BioMag Arm",
			" Body Suit",
			" Left Shoe",
			" Right Shoe",
			"  Empty",
			"  Empty",
			"  Empty",
			"  Empty",
			"  Empty",
			"  Empty",
			"  Empty",
			"  Empty",
			"  Empty",
			"  Empty",
			"  Empty",
			"  Empty",
			"  Empty",
			"  Empty",
			"  Empty",
			"  Empty",
			"  Empty",
			"  Empty",
			"  Empty"
		};

		for (int i = 0; i < inventoryItemSlots.Length; i++)
		{
			// Each slot id equals its array index; FindInventoryItemSlot relies on this by
			// treating ids 0 to 4 as gear slots.
			inventoryItemSlots[i] = new InventoryItemSlot(i);
		}
	}

	// helper function to help access
	public virtual bool HasSuit()
	{
		return hasSuit;
	}
	public virtual bool HasHelmet()
	{
		return hasHelmet;
	}

	public virtual bool HasShoes(){
		// True only when both shoes are present; either one alone gives false.
		return hasLeftShoe && hasRightShoe;
	}
	public virtual bool HasLeftShoe(){
		return hasLeftShoe;
	}
	public virtual bool HasRightShoe(){
		return hasRightShoe;
	}
	public virtual bool HasBionicArm(){
		return hasBionicArm;
	}


	// UI and Game listeners for inventory
	public virtual void AddInventoryItemListener(InventoryItemListener iil)
	{
		inventoryItemListeners.Add(iil);
	}
	public virtual void RemoveInventoryItemListener(InventoryItemListener iil)
	{
		inventoryItemListeners.Remove(iil);
	}



	/// <summary>
	/// Get the total weight for all the item slots 
	/// </summary>
	public virtual float GetTotalWeight()
	{
		float total = 0.0f; // we do not need to add any default weight
		foreach (InventoryItemSlot ui in inventoryItemSlots)
		{
			total += ui.GetTotalWeight();
		}
		return total;
	}

	public virtual int Length() {
		return inventoryItemSlots.Length;
	}

	public virtual int Count() {
		return totalItemCount;
	}


	public virtual InventoryItemSlot[] GetInventoryItemSlots()
	{
		return inventoryItemSlots;
	}


	// helper method to retrieve index of item slot 
	public virtual int GetInventoryItemSlotIndex(InventoryItemSlot ii)
	{
		for (int i = 0; i < inventoryItemSlots.Length; i++)
		{
			if (ii == inventoryItemSlots[i])
			{
				return i;
			}
		}
		// An unknown slot also returns 0, which cannot be told apart from the helmet slot.
		return 0;
	}


	// helper method to retrieve item slot
	public virtual InventoryItemSlot GetInventoryItemSlot(InventoryItem ii)
	{
		foreach (InventoryItemSlot uiSlot in inventoryItemSlots)
		{
			if (uiSlot.HasInventoryItem(ii))
			{
				return uiSlot;
			}
		}
		return null;
	}

	public virtual InventoryItemSlot GetInventoryItemSlot(int pos)
	{
		// Throws IndexOutOfRangeException outside 0 to 23.
		return inventoryItemSlots[pos];
	}

	// match by item type
	public virtual InventoryItemSlot FindInventoryItemSlot(InventoryItem ii)
	{
		InventoryItemSlot inventoryItemSlot = null;
		// helmet / suit / left / right shoe always first in slot
		if (ii.GetItemType() == ItemType.Helmet)
		{
			// Fixed gear slots: 0 helmet, 1 bionic arm, 2 suit, 3 left shoe, 4 right shoe,
			// matching the first five menu labels.
			inventoryItemSlot = inventoryItemSlots[0];
		}
		else if (ii.GetItemType() == ItemType.BionicArm) 
		{
			inventoryItemSlot = inventoryItemSlots[1];
		}
		else if (ii.GetItemType() == ItemType.Suit)
		{
			inventoryItemSlot = inventoryItemSlots[2];
		}
		else if (ii.GetItemType() == ItemType.LeftShoe)
		{
			inventoryItemSlot = inventoryItemSlots[3];
		}
		else if (ii.GetItemType() == ItemType.RightShoe)
		{
			inventoryItemSlot = inventoryItemSlots[4];
		}
		else
		{
			// match for similar items unless we are picking up a helmet, suit, left shoe, right shoe
			foreach (InventoryItemSlot slot in inventoryItemSlots)
			{
				// Only general slots 5 to 23 are searched, so ordinary items never land in a gear
				// slot.
				if (slot.GetId() > 4)
				{
					if (slot.IsSimilar(ii))
					{
						Debug.Log("PlayerInventory: found similar slot for " + ii + " at " + slot.GetId());
						inventoryItemSlot = slot;
						break;
					}
				}
            }

			// match for available empty slots
			if (inventoryItemSlot == null)
			{
				// Reached only when no similar slot exists. A similar but full slot does not fall
				// through here, so a ninth stackable item is refused even with empty slots left.
				foreach (InventoryItemSlot slot in inventoryItemSlots)
				{
					if (slot.GetId() > 4)
					{
						if (!slot.HasItems())
						{
							Debug.Log("PlayerInventory: found next available slot for " + ii + " at " + slot.GetId());
							inventoryItemSlot = slot;
							break;
						}
					}
				}
			}
		}


		// no need to find empty items slot for the first five slots b/c they cannot be stacked
		if (inventoryItemSlot != null && inventoryItemSlot.HasSlotSpace())
		{
			Debug.Log("<color=yellow>PlayerInventory</color>: found valid inventoryItemSlot " + inventoryItemSlot.GetId());
			return inventoryItemSlot;
		}

		Debug.Log("<color=yellow>PlayerInventory</color>: unable to find a valid InventoryItemSlot");
		return null;
	}


	public virtual bool HasAvailableSlots(InventoryItem ii)
	{
		// Same general-slot search as FindInventoryItemSlot, without the gear slots, so gear items
		// are judged only by slots 5 to 23.
		InventoryItemSlot inventoryItemSlot = null;
		// match for similar items unless we are picking up a helmet, suit, left shoe, right shoe
		foreach (InventoryItemSlot slot in inventoryItemSlots)
		{
			if (slot.GetId() > 4)
			{
				if (slot.IsSimilar(ii))
				{
					inventoryItemSlot = slot;
					break;
				}
			}
        }

		// match for available empty slots
		if (inventoryItemSlot == null)
		{
			foreach (InventoryItemSlot slot in inventoryItemSlots)
			{
				if (slot.GetId() > 4)
				{
					if (!slot.HasItems())
					{
						inventoryItemSlot = slot;
						break;
					}
				}
			}
		}

		// no need to find empty items slot for the first five slots b/c they cannot be stacked
		return inventoryItemSlot != null && inventoryItemSlot.HasSlotSpace();
	}

	
	// this method searches for an inventory item that is similar to the item that is added
	// adds the inventory item just to the first open InventoryItemSlot
	// returns boolean success
	public virtual bool AddInventoryItem(InventoryItem ii)
	{
		InventoryItemSlot uiSlot = FindInventoryItemSlot(ii);

		// does not add items until we find an available slot
		if (uiSlot != null)
		{

			// cannot have more than one helmet / left shoe / right shoe / suit
			if (ii.GetItemType() == ItemType.Helmet)
			{
				hasHelmet = true; 
			}
			else if (ii.GetItemType() == ItemType.BionicArm)
			{
				hasBionicArm = true; 
			}
			else if (ii.GetItemType() == ItemType.Suit)
			{
				hasSuit = true; 
			}
			else if (ii.GetItemType() == ItemType.LeftShoe)
			{
				hasLeftShoe = true; 
			}
			else if (ii.GetItemType() == ItemType.RightShoe)
			{
				hasRightShoe = true; 
			}

			uiSlot.AddInventoryItem(ii);
			// Listeners are notified after the item is in its slot, so they can read the updated
			// inventory.
			foreach (InventoryItemListener iil in inventoryItemListeners)
			{
				iil.HandleAddEvent(ii);
			}

			// for getting inventory items
			totalItemCount++;

			return true;
		}
		else
		{
			Debug.Log("<color=yellow>PlayerInventory</color>: No inventory slots open");
			return false;
        }
    }

	public virtual InventoryItemSlot RemoveInventoryItem(InventoryItem ii)
	{
		foreach (InventoryItemSlot uiSlot in inventoryItemSlots)
		{
			// Only the first slot holding the item is changed; the flags and count change only if
			// the item was found, so removing an absent item returns null with no side effects.
			if (uiSlot.HasInventoryItem(ii))
			{
				uiSlot.RemoveInventoryItem(ii);
				ItemType itemType = ii.GetItemType();
				// managing head / left / right / upgrades / suit
				if (ItemType.Helmet == itemType)
				{
					hasHelmet = false; 
				}
				else if (ItemType.Suit == itemType)
				{
					hasSuit = false;
				}
				else if (itemType == ItemType.LeftShoe)
				{
					hasLeftShoe = false; 
				}
				else if (itemType == ItemType.RightShoe)
				{
					hasRightShoe = false; 
				}
				else if (itemType == ItemType.BionicArm)
				{
					hasBionicArm = false; 
				}

				// Listeners run after the slot and flags are updated.
				foreach (InventoryItemListener iil in inventoryItemListeners)
				{
					iil.HandleRemoveEvent(ii);
				}

				// for getting inventory items
				totalItemCount--;

				return uiSlot;
			}
		}
		return null;
	}

	// used for saving operations
	public virtual List<InventoryItem> GetInventoryItems()
	{
		List<InventoryItem> inventoryItems = new List<InventoryItem>();

		foreach (InventoryItemSlot uiSlot in inventoryItemSlots)
		{
			// Items come out in slot order, gear slots first, then general slots with each stack
			// in insertion order.
			if (uiSlot != null) {
				inventoryItems.AddRange(uiSlot.GetInventoryItems());
            }
        }
		return inventoryItems;
	}

	// used for debug operations
	public virtual InventoryItem GetInventoryItem(int index)
	{
		List<InventoryItem> inventoryItems = inventoryItemSlots[index].GetInventoryItems();
		// Returns only the first item of the slot, or null when it is empty.
		return (inventoryItems.Count > 0) ? inventoryItems[0]: null;
	}

	public virtual string GetDefaultMenuText(int index)
	{
		return menuSlotText[index];
	}
}
