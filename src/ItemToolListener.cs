/*
 * A pair of calls with no arguments that start and stop using an item tool.
 */
using UnityEngine;

public interface ItemToolListener {
    void StartUsing();
    void StopUsing();
}
