/*
 * Turns a settings key and its string value into changes on Unity's QualitySettings,
 * Application.targetFrameRate and the components cached by the linked GameSettingsHandler. Each
 * branch that touches a cached component first checks that it exists. Most keys map an
 * unrecognised value to a fixed default, and an unknown key does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Boo.Lang;
using UnityScript.Lang;
using Random = UnityEngine.Random;
[Serializable]
public class GameSettingsHandlerListener : GameSettingsListener
{
	/// <summary>
	/// Every key branch dereferences this, so it must be assigned before the first
	/// HandleGameSettingsChange call.
	/// </summary>
	public GameSettingsHandler gameSettingsHandler = default(GameSettingsHandler);

	public GameSettingsHandlerListener()
	{
	}

	public virtual void HandleGameSettingsChange(string key, string val)
	{
		if (key == "settings_terrain_draw")
		{
			if (gameSettingsHandler.GetTerrain())
			{
				switch (val)
				{
					case "quality":
						// A heightmap pixel error of 0 draws the terrain at full detail. Any other
						// value, performance included, uses 50.
						gameSettingsHandler.GetTerrain().heightmapPixelError = 0f;
						break;
					default:
						gameSettingsHandler.GetTerrain().heightmapPixelError = 50f;
						break;
				}
			}
		}
		else if (key == "settings_vsync")
		{
			switch (val)
			{
				case "every_vblank":
					// A count of 1 syncs to every vertical blank and 2 to every second one. off,
					// none and unknown values all set 0, which disables vsync.
					QualitySettings.vSyncCount = 1;
					break;
				case "every_second_vblank":
					QualitySettings.vSyncCount = 2;
					break;
				case "off":
					QualitySettings.vSyncCount = 0;
					break;
				case "none":
					QualitySettings.vSyncCount = 0;
					break;
				default:
					QualitySettings.vSyncCount = 0;
					break;
			}
			// Mouse sensitivity is reapplied after vsync and frame-rate changes, as it is after
			// scene loads.
			if (gameSettingsHandler.GetMouseController())
				gameSettingsHandler.GetMouseController().ApplySensitivityAdjustments();
		}
		else if (key == "settings_inverted_look")
		{
			if (gameSettingsHandler.GetMouseController())
				switch (val)
				{
					case "enabled":
						gameSettingsHandler.GetMouseController().InvertLook(true);
						break;
					default:
						gameSettingsHandler.GetMouseController().InvertLook(false);
						break;
				}
		}
		else if (key == "settings_anti_alias")
		{
			if (gameSettingsHandler.GetSMAA())
				switch (val)
				{
					case "off":
						gameSettingsHandler.GetSMAA().enabled = false;
						break;
					case "normal":
						gameSettingsHandler.GetSMAA().Quality = Smaa.QualityPreset.High;
						gameSettingsHandler.GetSMAA().enabled = true;
						break;
					case "high":
						gameSettingsHandler.GetSMAA().Quality = Smaa.QualityPreset.Ultra;
						gameSettingsHandler.GetSMAA().enabled = true;
						break;
					default:
						gameSettingsHandler.GetSMAA().enabled = false;
						break;
				}
		}
		else if (key == "settings_motion_blur")
		{
			if (gameSettingsHandler.GetMotionBlur())
				switch (val)
				{
					case "enabled":
						gameSettingsHandler.GetMotionBlur().enabled = true;
						break;
					default:
						gameSettingsHandler.GetMotionBlur().enabled = false;
						break;
				}
		}
		else if (key == "settings_look_sensitivity")
		{
			if (gameSettingsHandler.GetMouseController())
				gameSettingsHandler.GetMouseController().ApplySensitivityAdjustments();
		}
		else if (key == "settings_field_of_view")
		{
			// float.Parse uses the current culture and throws on an empty or non-numeric value
			// such as none. The parsed value goes to both the player manager and the menu UI
			// camera.
			float fov = float.Parse(val);
			if (gameSettingsHandler.GetPlayerManager())
				gameSettingsHandler.GetPlayerManager().SetDefaultFieldOfView(fov);
			if (gameSettingsHandler.GetMenuUICamera())
				gameSettingsHandler.GetMenuUICamera().fieldOfView = fov;
		}
		else if (key == "settings_frame_rate")
		{
			switch (val)
			{
				case "60":
					Application.targetFrameRate = 60;
					break;
				case "30":
					Application.targetFrameRate = 30;
					break;
				// -1 asks Unity for its platform default frame rate. Any value other than 60, 30
				// or -1 falls back to 60.
				case "-1":
					Application.targetFrameRate = -1;
					break;
				default:
					Application.targetFrameRate = 60;
					break;
			}
			if (gameSettingsHandler.GetMouseController())
				gameSettingsHandler.GetMouseController().ApplySensitivityAdjustments();
		}
		else if (key == "settings_shadows")
		{
			// The raw value is passed unchanged to the shadow manager.
			if (gameSettingsHandler.GetShadowRenderManager()) gameSettingsHandler.GetShadowRenderManager().UpdateLightShadows(val);
		}
		else if (key == "settings_ambient_occlusion")
		{
			if (gameSettingsHandler.GetHBAO())
			{
				switch (val)
				{
					case "performance":
						gameSettingsHandler.GetHBAO().ApplyPreset(HBAO.Preset.FastestPerformance);
						gameSettingsHandler.GetHBAO().enabled = true;
						break;
					case "quality":
						gameSettingsHandler.GetHBAO().ApplyPreset(HBAO.Preset.HighestQuality);
						gameSettingsHandler.GetHBAO().enabled = true;
						break;
					// Only none disables HBAO. Unknown values get the fastest preset and leave it
					// enabled.
					case "none":
						gameSettingsHandler.GetHBAO().enabled = false;
						break;
					default:
						gameSettingsHandler.GetHBAO().ApplyPreset(HBAO.Preset.FastestPerformance);
						gameSettingsHandler.GetHBAO().enabled = true;
						break;
				}
			}
		}
	}
}
