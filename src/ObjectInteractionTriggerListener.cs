/*
 * Start and end callbacks for putting and grabbing objects, plus a call that picks one item from
 * several candidate InventoryItems.
 */
using UnityEngine;

public interface ObjectInteractionTriggerListener {
    void StartPutObject();
    void StartGrabObject();
    void EndPutObject();
    void EndGrabObject();
    InventoryItem FilterBestInventoryItem(InventoryItem[] inventoryItems);
}
