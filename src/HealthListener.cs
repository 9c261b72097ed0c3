/*
 * Declares a single damage callback that receives a Health object.
 */
using UnityEngine;

public interface HealthListener {
    void HandleDamage(Health h);
}
