using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

// The scenes that the scripts load by name, each with only the objects the scripts look up there. Each part of
// the game registers its scenes and prefabs in a class of its own; AddTo lets a part put its objects into a
// scene that another part registers.
public static class Scenes
{
	static readonly Dictionary<string, List<Action>> additions = new Dictionary<string, List<Action>>();

	static bool registered;

	public static void RegisterAll()
	{
		if (registered)
			return;
		registered = true;
		DeveloperObjects.RegisterTestItems();
		MenuScenes.Register();
		LevelScenes.Register();
		PlayerPrefab.Register();
		WorldObjects.Register();
		StoryObjects.Register();
		CreatureObjects.Register();
		SequenceScenes.Register();
		MiningObjects.Register();
		DeviceObjects.Register();
		EngineObjects.Register();
		AmbienceObjects.Register();
		StoryEvents.Register();
		DeveloperObjects.Register();
		PhysicsHelpers.Register();
		AmbienceProps.Register();
		SurvivalObjects.Register();
		DoorObjects.Register();
	}

	public static void Register(string scene, Action build)
	{
		SceneManager.RegisterScene(scene, () =>
		{
			build();
			List<Action> more;
			if (additions.TryGetValue(scene, out more))
				foreach (Action a in more)
				{
					try
					{
						a();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
		});
	}

	public static void AddTo(string scene, Action build)
	{
		List<Action> more;
		if (!additions.TryGetValue(scene, out more))
			additions[scene] = more = new List<Action>();
		more.Add(build);
	}

	// An inactive object with the given components: wire what the scripts need, then SetActive(true) runs
	// their Awake, as a scene's objects wake once their references are set.
	public static GameObject Make(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null)
			go.transform.SetParent(parent, false);
		foreach (Type t in components)
			go.AddComponent(t);
		return go;
	}

	// A spawn point (found by its tag) named NAME at AT.
	public static Transform SpawnPoint(string name, Vector3 at)
	{
		GameObject sp = new GameObject(name);
		sp.tag = "SpawnPoint";
		sp.transform.position = at;
		return sp.transform;
	}

	// Unity's serializer sets each reference that the scene holds. The engine's own objects that a script
	// references but never looks up (transforms, audio sources, clips, materials, texts...) get a blank one
	// here (a blank audio source does not play on awake, as the scene's others); the game's own scripts are wired
	// by the part that builds the scene.
	public static void Wire(Component c)
	{
		for (Type t = c.GetType(); t != null && t.Assembly == typeof(Scenes).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
					continue;
				Type ft = f.FieldType;
				if (!typeof(UnityEngine.Object).IsAssignableFrom(ft) || ft.Assembly == typeof(Scenes).Assembly || ft.IsAbstract)
					continue;
				if ((UnityEngine.Object)f.GetValue(c) != null)
					continue;
				f.SetValue(c, Blank(ft, f.Name, c.transform));
			}
		}
	}

	// Wire, for every script in the tree; what a thrown object may say on a first look stays unset (these
	// objects have none), and the scene's audio sources don't play on awake (AudioManager reports those that do).
	public static GameObject Wire(GameObject root)
	{
		foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
			Wire(mb);
		foreach (RigidbodyAudio r in root.GetComponentsInChildren<RigidbodyAudio>(true))
			r.OnExamineSebDialogue = null;
		foreach (AudioSource a in root.GetComponentsInChildren<AudioSource>(true))
			a.playOnAwake = false;
		return root;
	}

	// Wakes the tree once its references are set: its children, then ROOT.
	public static GameObject Wake(GameObject root)
	{
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
			if (t != root.transform)
				t.gameObject.SetActive(true);
		root.SetActive(true);
		return root;
	}

	// A sound, named after its field, in each empty list of sounds the script picks from.
	public static void FillSounds(Component c)
	{
		for (Type t = c.GetType(); t != null && t.Assembly == typeof(Scenes).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
			{
				if (f.FieldType != typeof(AudioClip[]) || (f.GetValue(c) != null && ((AudioClip[])f.GetValue(c)).Length > 0))
					continue;
				AudioClip clip = new AudioClip();
				clip.name = f.Name;
				f.SetValue(c, new AudioClip[] { clip });
			}
		}
	}

	static UnityEngine.Object Blank(Type type, string name, Transform parent)
	{
		if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
		{
			GameObject go = type == typeof(RectTransform) ? new GameObject(name, type) : new GameObject(name);
			go.transform.SetParent(parent, false);
			if (type == typeof(GameObject))
				return go;
			if (typeof(Transform).IsAssignableFrom(type))
				return go.transform;
			Component added = go.AddComponent(type);
			if (added is AudioSource)
				((AudioSource)added).playOnAwake = false;
			return added;
		}
		UnityEngine.Object o = (UnityEngine.Object)Activator.CreateInstance(type, true);
		o.name = name;
		return o;
	}
}

// Writes a line to the output whenever what it watches changes, so a run shows how the game's objects go:
// "Label: value", or for a text on a screen "[Label] text" as it reads there, while it shows something.
public class Watch : MonoBehaviour
{
	public string Label;
	public Func<string> Read;
	public bool Screen;
	string last;

	public static Watch Add(string label, Func<string> read)
	{
		return Add(new GameObject("Watch " + label), label, read);
	}

	public static Watch Add(GameObject host, string label, Func<string> read)
	{
		Watch w = host.AddComponent<Watch>();
		w.Label = label;
		w.Read = read;
		return w;
	}

	// Plays the screen's part for a run: what HOST's screen shows (READ), with its rich-text tags out.
	public static Watch Shown(GameObject host, string label, Func<string> read)
	{
		Watch w = Add(host, label, read);
		w.Screen = true;
		return w;
	}

	public static Watch Shown(TMP_Text text, string label)
	{
		return Shown(text.gameObject, label, () => text.enabled && text.gameObject.activeInHierarchy ? text.text : null);
	}

	void LateUpdate()
	{
		string now = Read();
		if (now == last)
			return;
		last = now;
		if (!Screen)
			Debug.Log(Label + ": " + now);
		else if (!string.IsNullOrEmpty(now))
			Debug.Log("[" + Label + "] " + WorldObjects.Plain(now));
	}
}
