/*
 * Sixty-one computer interface menu tokens, from TOTAL_POWER (0) through SETTINGS_QUALITY (60);
 * Unity serializes enum fields by integer value, so inserting a member anywhere but the end
 * changes every later stored value.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum TokenCIMenuItem {
    TOTAL_POWER, 
    CURRENT_TIME, 
    WALL_VENT_STATUS, 
    CYRIRIX_STATUS,
    WEATHER_STATUS, 
    PERSONNEL_STATUS,
    WORKER_STATUS,
    RANDOM_FLOAT,
    RANDOM_INT,
    RANDOM_CHARS,
    AUDIO,
    CAMERA_TRANSFORM,
    OBJECTIVE,
    EXIT,
    HOME_DIALOGUE,
    FAMILY_DIALOGUE,
    TRIGGER_ACTIVATE,
    ACTIVATE,
    TOTAL_WATER,
    SEBASTIAN_NEWS,
    PERSON_INFO,
    SEND_CURRENCY_HOME,
    SYNC_DATAGRAPHS,
    MAIN_MENU,
    SUPPLY_HISTORY,
    GEMMA_NEWS,
    EDNA_NEWS,
    NASR_NEWS,
    REQUIRES_DONGLE,
    VIDEO_INSTANT_PLAY,
    QUADRANT_RANKINGS,
    LOCATE_TABLET,
    DUTY_LOG,
    VIDEO_INSTANT_PLAY_PLAYERDATAKEY,
    MEDUNIT_DIAGNOSTIC_TEST,
    ENABLE_MEDICAL_HIBERNATION_POD,
    LUCIE_ASCEND,
    LUCIE_POWER,
    NARRATIVE_GEO_TAGS,
    DOSSIER,
    SURVEILLANCE_LOGS,
    LUCIE_DESCEND,
    REBOOT_CODE,
    PDK_STRING_VALUE,
    /// <summary>
    /// Seventeen consecutive settings tokens, from SETTINGS_RESOLUTION (44) through
    /// SETTINGS_QUALITY (60).
    /// </summary>
    SETTINGS_RESOLUTION,
    SETTINGS_ANTI_ALIASING,
    SETTINGS_MOTION_BLUR,
    SETTINGS_FRAME_RATE,
    SETTINGS_SHADOWS,
    SETTINGS_TERRAIN_DRAW,
    SETTINGS_KEYBOARD_CONTROLLER,
    SETTINGS_LOOK_SENSITIVITY,
    SETTINGS_LOCALIZATION,
    SETTINGS_FIELD_OF_VIEW,
    SETTINGS_AMBIENT_OCCLUSION,
    SETTINGS_VSYNC,
    SETTINGS_INVERTED_LOOK,
    SETTINGS_MUSIC_VOLUME,
    SETTINGS_CHARACTER_VOLUME,
    SETTINGS_DIALOGUE_VOLUME,
    SETTINGS_QUALITY,
}
