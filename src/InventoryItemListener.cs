/*
 * Declares callbacks that receive an InventoryItem when it is added or removed.
 */
using UnityEngine;

public interface InventoryItemListener {
    void HandleAddEvent(InventoryItem ii);
    void HandleRemoveEvent(InventoryItem ii);
}
