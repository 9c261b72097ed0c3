using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// What the start registers for the devices and media: cameras, screens and the gallery, audio logs, the radio
// and the antenna, tablets, the triangulation device, the analyzer drone, scanners, grenades and wall mounts.
// Each stands in the level its story fits, near the spawn point of a new game where the player's sight finds it
// after a turn, at bearings the other parts leave free. Watch lines in the output tell how they go.
public static class DeviceObjects
{
	public static void Register()
	{
		Scenes.AddTo("Hibernation", BuildMainQuarters);
	}

	// The main quarters: the briefing terminal half right (its slideshow on the screen behind it), a movie
	// on the wall above, and the VR helmet on a stand behind to the left.
	static void BuildMainQuarters()
	{
		BuildBriefing(LevelScenes.NearSpawn("Hibernation", 67f, 2f));
		BuildMovie(LevelScenes.NearSpawn("Hibernation", 67f, 3f) + new Vector3(0f, 2f, 0f));
		PlayerPrefab.Place("VRHelmet1", LevelScenes.NearSpawn("Hibernation", -112f, 2f), "hibernation-vrhelmet1");
		Watch.Add("VR helmet", () =>
		{
			VRHelmet vr = WorldObjects.PlayerPart<VRHelmet>();
			return vr.isActiveAndEnabled && (bool)CreatureObjects.Own(vr, "isActive") ? WorldObjects.Plain(vr.VRMenuText.text) : "not worn";
		});
	}

	// A terminal whose menu plays the mission briefing (VIDEO_INSTANT_PLAY) on its slideshow screen: two
	// segments, the second with the code of the player's tablet; watching it to the end sets the key
	// finish_watching_briefing_video.
	static void BuildBriefing(Vector3 at)
	{
		ComputerInterface ci = WorldObjects.BuildTerminal("BriefingTerminal1", "Mission Briefing", at).GetComponent<ComputerInterface>();
		GameObject screen = WorldObjects.Make("BriefingScreen", null, at + (at - LevelScenes.SpawnPosition("Hibernation", "SpawnPointIntroduction")).normalized,
			typeof(MeshRenderer), typeof(SlideshowVideo));
		screen.GetComponent<MeshRenderer>().sharedMaterial = new Material();
		WorldObjects.Make("ScreenText", screen.transform, screen.transform.position, typeof(TextMeshPro));
		SlideshowVideo slideshow = screen.GetComponent<SlideshowVideo>();
		MockVideoPlaybackGroup briefing = new MockVideoPlaybackGroup();
		briefing.mockVideoSegments = new MockVideoSegment[]
		{
			Segment("Welcome back, Sebastian", "Your hibernation is over.\nThe main quarters are short of power.\nRestore it with a battery cell.", 6f, null),
			Segment("Your tablet: [PIN]", "Keep this code.", 4f, "finish_watching_briefing_video")
		};
		slideshow.MockVideoPlaybacks = new MockVideoPlaybackGroup[] { briefing };
		Scenes.Wire(screen);
		slideshow.ParentAudioSource = null;
		Scenes.Wake(screen);
		ci.MoviePlayback = slideshow;
		Watch.Add("[BriefingTerminal1]", () => ci.ScreenText.enabled ? WorldObjects.Plain(ci.ScreenText.text) : "");
		Watch.Shown(screen.GetComponentInChildren<TextMeshPro>(), "Briefing screen");
	}

	static MockVideoSegment Segment(string title, string text, float seconds, string finishKey)
	{
		MockVideoSegment s = new MockVideoSegment();
		s.titleText = title;
		s.displayText = text;
		s.audioFile = SequenceScenes.Clip(title, seconds);
		s.backgroundImage = new Texture2D();
		s.triggerPDKOnFinish = finishKey;
		return s;
	}

	// A movie on a screen of the main quarters (a UI image): black for a moment, then playing with its sound.
	static void BuildMovie(Vector3 at)
	{
		GameObject canvas = WorldObjects.Make("MovieCanvas", null, at, typeof(Canvas));
		GameObject screen = WorldObjects.Make("MovieScreen", canvas.transform, at, typeof(RawImage), typeof(AudioSource), typeof(PlayMovie));
		MovieTexture movie = new MovieTexture();
		movie.name = "QuadrantEightWelcome";
		movie.audioClip = SequenceScenes.Clip(movie.name, 30f);
		screen.GetComponent<PlayMovie>().VideoTexture = movie;
		Scenes.Wake(Scenes.Wire(canvas));
		RawImage image = screen.GetComponent<RawImage>();
		Watch.Add("Movie screen", () => image.color == Color.black ? "black" : image.texture ? "showing " + image.texture.name + (movie.isPlaying ? ", playing" : "") : "blank");
	}
}
