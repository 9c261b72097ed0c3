/*
 * Declares open and close callbacks for a menu UI.
 */
using UnityEngine;

public interface MenuUIListener {
    void HandleOpen();
    void HandleClose();
}
