/*
 * Shows timed messages on the helmet's left console, each holding its own flag true until the
 * console coroutine finishes. The tablet coroutine logs out the tablet's computer interface, runs
 * the shared inventory examine flow, then hides the tablet and returns it to the inventory.
 */
using System.Collections;
using UnityEngine;

public partial class PlayerManager : MonoBehaviour
{
    public IEnumerator WarningAboutNotDroppingInventoryItem()
    {
        isWarningAboutNotDroppingInventoryItem = true;
        ConsoleText consoleText = new ConsoleText("Looks too important to drop, better keep it...", "player_manager_drop_item", ConsoleTextSound.None);
        // Yielding waits out the four-second display before the flag clears.
        yield return StartCoroutine(playerHelmet.SetLeftConsoleText(consoleText, 4f));
        isWarningAboutNotDroppingInventoryItem = false;
    }
    public IEnumerator WarningAboutZooming()
    {
        isWarningAboutZoom = true;
        ConsoleText consoleText = new ConsoleText("Can't focus while holding something...", "player_manager_zoom", ConsoleTextSound.None);
        yield return StartCoroutine(playerHelmet.SetLeftConsoleText(consoleText, 3.5f));
        isWarningAboutZoom = false;
    }
    public IEnumerator WarningAboutNoToolAvailable()
    {
        // Shows no message itself; it only waits for the tool or item shooter load attempt.
        yield return StartCoroutine(TryLoadLastInventoryItemToolOrItemShooter());
    }
    public IEnumerator DoInventoryTablet(InventoryItem inventoryItem)
    {
        ComputerInterface computerInterface = (ComputerInterface)inventoryItem.GetTransform().GetComponent(typeof(ComputerInterface));
        // Started without yielding, so logout runs alongside the steps below.
        StartCoroutine(computerInterface.LogOut(true));
        playerHelmet.ReleaseHelmetInstructions();
        StartCoroutine(WaitToHideTabletUIActions());
        Transform examineTransform = inventoryItem.GetTransform();
        string desc = playerHelmet.GetHelmetInstructionText();
        // Waits for the whole examine flow before the tablet is released and hidden.
        yield return StartCoroutine(DoInventoryObject(inventoryItem));
        PrepareReleaseExamineObject();
        examineTransform.gameObject.SetActive(false);
        // Reparenting comes after deactivation, leaving the tablet stored but invisible.
        playerInventory.SetInventoryItemParent(inventoryItem);
    }
    public IEnumerator WarningImportantItem(string desc)
    {
        isShowingImportantMessage = true;
        // The caller's text is shown unchanged.
        ConsoleText consoleText = new ConsoleText(desc, "player_manager_important_message", ConsoleTextSound.None);
        yield return StartCoroutine(playerHelmet.SetLeftConsoleText(consoleText, 4f));
        isShowingImportantMessage = false;
    }
}
