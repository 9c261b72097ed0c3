/*
 * Callbacks that carry updated per-part limb, health, oxygen and stamina values, plus a HUD damage
 * signal that takes no arguments.
 */
using UnityEngine;

public interface PlayerAttributeListener {
    void HandleHealthBodyPartEvent(HealthBodyPart hbp, float limbValue);
    void HandleHealthEvent(float healthValue);
    void HandleOxygenEvent(float oxygenValue);
    void HandleStaminaEvent(float staminValue);
    void HandleHealthHUDDamageEvent();
}
