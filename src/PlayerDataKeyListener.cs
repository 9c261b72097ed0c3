/*
 * Overloaded key callbacks, one taking an integer value and one taking a boolean value.
 */
using UnityEngine;

public interface PlayerDataKeyListener {
    void HandleKey(string key, int v);
    void HandleKey(string key, bool v);
}
