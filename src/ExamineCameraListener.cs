/*
 * Declares callbacks that receive the InventoryItem being shown in or hidden from the examine
 * camera.
 */
using UnityEngine;

public interface ExamineCameraListener {
    void HandleShowExamineCamera(InventoryItem ii);
    void HandleHideExamineCamera(InventoryItem ii);
}
