using System;
using System.Collections.Generic;
using System.Reflection;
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
		MenuScenes.Register();
		LevelScenes.Register();
		PlayerPrefab.Register();
		WorldObjects.Register();
		StoryObjects.Register();
		CreatureObjects.Register();
		SequenceScenes.Register();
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

	// Unity's serializer sets each reference that the scene holds. The engine's own objects that a script
	// references but never looks up (transforms, audio sources, clips, materials, texts...) get a blank one
	// here; the game's own scripts are wired by the part that builds the scene.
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

	static UnityEngine.Object Blank(Type type, string name, Transform parent)
	{
		if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
		{
			GameObject go = type == typeof(RectTransform) ? new GameObject(name, type) : new GameObject(name);
			go.transform.SetParent(parent, false);
			if (type == typeof(GameObject))
				return go;
			return typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
		}
		UnityEngine.Object o = (UnityEngine.Object)Activator.CreateInstance(type, true);
		o.name = name;
		return o;
	}
}
