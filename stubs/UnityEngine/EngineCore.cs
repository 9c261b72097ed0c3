// Stand-in for Unity's native engine core: the object registry, lifecycle calls by reflection, activation, destruction and cloning behind GameObject/Component/MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class EngineCore
    {
        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> s_LooseObjects = new List<Object>();
        static readonly List<Object> s_MarkedForDestroy = new List<Object>();
        static readonly List<KeyValuePair<Object, double>> s_TimedDestroy = new List<KeyValuePair<Object, double>>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_Deferred = new List<MonoBehaviour>();
        internal static int s_DeferDepth;
        internal static int s_AssetBuildDepth;
        internal static int s_BuildSceneHandle = -1;
        static bool s_BehavioursDirty;

        // ---- reflection cache ----
        internal sealed class Methods
        {
            public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnLevelWasLoaded;
        }

        static readonly Dictionary<Type, Methods> s_Methods = new Dictionary<Type, Methods>();
        const BindingFlags kDeclared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo FindMethod(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(kDeclared))
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition) return m;
            }
            return null;
        }

        internal static Methods GetMethods(Type type)
        {
            Methods m;
            if (s_Methods.TryGetValue(type, out m)) return m;
            m = new Methods();
            m.Awake = FindMethod(type, "Awake");
            m.OnEnable = FindMethod(type, "OnEnable");
            m.Start = FindMethod(type, "Start");
            m.Update = FindMethod(type, "Update");
            m.FixedUpdate = FindMethod(type, "FixedUpdate");
            m.LateUpdate = FindMethod(type, "LateUpdate");
            m.OnDisable = FindMethod(type, "OnDisable");
            m.OnDestroy = FindMethod(type, "OnDestroy");
            m.OnApplicationQuit = FindMethod(type, "OnApplicationQuit");
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(kDeclared))
                {
                    if (mi.Name != "OnLevelWasLoaded") continue;
                    ParameterInfo[] ps = mi.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType == typeof(int)) { m.OnLevelWasLoaded = mi; break; }
                }
                if (m.OnLevelWasLoaded != null) break;
            }
            s_Methods[type] = m;
            return m;
        }

        internal static object Call(Object target, MethodInfo method, object[] args)
        {
            if (method == null) return null;
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // ---- registration ----
        internal static void RegisterGameObject(GameObject go, bool rectTransform)
        {
            Transform t = rectTransform ? new RectTransform() : new Transform();
            t.m_GameObject = go;
            go.m_Transform = t;
            go.m_Components.Add(t);
            if (s_AssetBuildDepth > 0) go.m_IsAsset = true;
            go.m_SceneHandle = go.m_IsAsset ? 0 : s_BuildSceneHandle >= 0 ? s_BuildSceneHandle : SceneManager.ActiveHandle;
            s_GameObjects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            GameObject[] all = s_GameObjects.ToArray();
            foreach (GameObject go in all)
                if (!go.m_Destroyed && !go.m_IsAsset) yield return go;
        }

        internal static void MoveToScene(GameObject go, int handle)
        {
            go.m_SceneHandle = handle;
            foreach (Transform c in go.m_Transform.m_Children) MoveToScene(c.m_GameObject, handle);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go == null) return;
            if (go.m_Transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            MoveToScene(go, SceneManager.DontDestroyOnLoadHandle);
        }

        // ---- serialized fields ----
        internal static bool IsStubType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
            if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static bool IsUnitySerializableClass(Type t)
        {
            if (!t.IsClass || t.IsAbstract || t.IsGenericTypeDefinition || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(object).Assembly) return false;
            if (t.IsGenericType) return false;
            if (IsStubType(t))
            {
                string ns = t.Namespace ?? "";
                if (!(ns.StartsWith("UnityEngine") || ns.StartsWith("TMPro") || t.IsDefined(typeof(SerializableAttribute), false))) return false;
            }
            else if (!t.IsDefined(typeof(SerializableAttribute), false)) return false;
            if (IsStubType(t)) return t.GetConstructor(Type.EmptyTypes) != null;
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        static bool IsListType(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static readonly Dictionary<Type, FieldInfo[]> s_SerializedFields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFieldsOf(Type type)
        {
            FieldInfo[] result;
            if (s_SerializedFields.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !IsStubType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(kDeclared))
                    if (IsSerializedField(f)) list.Add(f);
            result = list.ToArray();
            s_SerializedFields[type] = result;
            return result;
        }

        internal static void InitSerializedFields(object obj, int depth)
        {
            if (depth > 7 || obj == null) return;
            foreach (FieldInfo f in SerializedFieldsOf(obj.GetType()))
            {
                Type ft = f.FieldType;
                try
                {
                    object v = f.GetValue(obj);
                    if (v == null)
                    {
                        if (ft == typeof(string)) f.SetValue(obj, "");
                        else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
                        else if (IsListType(ft)) f.SetValue(obj, Activator.CreateInstance(ft));
                        else if (IsUnitySerializableClass(ft))
                        {
                            object inst = Activator.CreateInstance(ft, true);
                            if (!IsStubType(ft)) InitSerializedFields(inst, depth + 1);
                            f.SetValue(obj, inst);
                        }
                    }
                    else if (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && !IsStubType(ft) && ft.IsDefined(typeof(SerializableAttribute), false))
                    {
                        InitSerializedFields(v, depth + 1);
                        f.SetValue(obj, v);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // ---- components and the lifecycle ----
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(go.m_Transform)) return go.m_Transform;
                return null;
            }
            foreach (RequireComponentAttribute rc in (RequireComponentAttribute[])type.GetCustomAttributes(typeof(RequireComponentAttribute), true))
            {
                Type req = rc.m_Type0;
                if (req == null || req == typeof(Transform) || go.GetComponent(req) != null) continue;
                if (req.IsAbstract) continue;
                AddComponent(go, req);
            }
            Component c = CreateComponent(go, type);
            if (c == null) return null;
            InitSerializedFields(c, 0);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) Activate(mb);
            return c;
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            c.m_GameObject = go;
            go.m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                s_Behaviours.Add(mb);
                mb.m_PendingAwake = true;
            }
            return c;
        }

        static void Activate(MonoBehaviour mb)
        {
            if (s_DeferDepth > 0) { s_Deferred.Add(mb); return; }
            mb.m_PendingAwake = false;
            Refresh(mb);
        }

        internal static void BeginDefer() { s_DeferDepth++; }

        internal static void EndDefer()
        {
            s_DeferDepth--;
            if (s_DeferDepth > 0) return;
            while (s_Deferred.Count > 0)
            {
                MonoBehaviour[] list = s_Deferred.ToArray();
                s_Deferred.Clear();
                foreach (MonoBehaviour mb in list) mb.m_PendingAwake = false;
                foreach (MonoBehaviour mb in list) Refresh(mb);
            }
        }

        // Brings one behaviour's Awake/OnEnable/OnDisable state in line with its flags.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || mb.m_PendingAwake || mb.m_DestroyCalled) return;
            GameObject go = mb.m_GameObject;
            if (go == null) return;
            bool active = go.activeInHierarchy;
            Methods m = GetMethods(mb.GetType());
            if (active && !mb.m_AwakeCalled)
            {
                mb.m_AwakeCalled = true;
                Call(mb, m.Awake, null);
                if (mb.m_Destroyed) return;
                active = go.activeInHierarchy;
            }
            bool shouldLive = active && mb.m_Enabled && !mb.m_Destroyed;
            if (shouldLive && !mb.m_Live)
            {
                mb.m_Live = true;
                if (!mb.m_StartCalled && !mb.m_StartQueued) { mb.m_StartQueued = true; s_PendingStart.Add(mb); }
                Call(mb, m.OnEnable, null);
            }
            else if (!shouldLive && mb.m_Live)
            {
                mb.m_Live = false;
                Call(mb, m.OnDisable, null);
            }
            if (!go.activeInHierarchy) Coroutines.StopAll(mb);
        }

        internal static void OnBehaviourEnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null) Refresh(mb);
        }

        static void CollectSubtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform c in go.m_Transform.m_Children) CollectSubtree(c.m_GameObject, into);
        }

        static void RefreshSubtree(GameObject root)
        {
            List<GameObject> all = new List<GameObject>();
            CollectSubtree(root, all);
            foreach (GameObject go in all)
            {
                if (go.m_Destroyed) continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null) Refresh(mb);
                }
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            go.m_ActiveSelf = value;
            if (go.m_IsAsset) return;
            RefreshSubtree(go);
        }

        internal static void OnHierarchyActiveChanged(GameObject go, bool wasActive)
        {
            if (go.m_IsAsset || go.m_Destroyed) return;
            if (go.activeInHierarchy != wasActive) RefreshSubtree(go);
        }

        // ---- per-frame calls ----
        internal static void RunPendingStarts()
        {
            for (int guard = 0; guard < 100 && s_PendingStart.Count > 0; guard++)
            {
                MonoBehaviour[] list = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in list)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || !mb.m_Live || mb.m_StartCalled) continue;
                    mb.m_StartCalled = true;
                    Methods m = GetMethods(mb.GetType());
                    if (m.Start == null) continue;
                    object r = Call(mb, m.Start, null);
                    IEnumerator e = r as IEnumerator;
                    if (e != null && !mb.m_Destroyed) Coroutines.Start(mb, e, "Start");
                }
            }
        }

        internal static MonoBehaviour[] BehavioursSnapshot()
        {
            if (s_BehavioursDirty)
            {
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
                s_BehavioursDirty = false;
            }
            return s_Behaviours.ToArray();
        }

        internal enum Phase { FixedUpdate, Update, LateUpdate }

        internal static void RunPhase(Phase phase)
        {
            foreach (MonoBehaviour mb in BehavioursSnapshot())
            {
                if (!mb.m_Live || !mb.m_StartCalled || mb.m_Destroyed) continue;
                Methods m = GetMethods(mb.GetType());
                MethodInfo mi = phase == Phase.FixedUpdate ? m.FixedUpdate : phase == Phase.Update ? m.Update : m.LateUpdate;
                if (mi != null) Call(mb, mi, null);
            }
        }

        internal static void CallOnAll(string name)
        {
            foreach (MonoBehaviour mb in BehavioursSnapshot())
            {
                if (mb.m_Destroyed || mb.m_PendingAwake || !mb.m_AwakeCalled) continue;
                Methods m = GetMethods(mb.GetType());
                MethodInfo mi = name == "OnApplicationQuit" ? m.OnApplicationQuit : FindMethod(mb.GetType(), name);
                if (mi != null) Call(mb, mi, null);
            }
        }

        internal static void CallLevelWasLoaded(int index)
        {
            foreach (MonoBehaviour mb in BehavioursSnapshot())
            {
                if (mb.m_Destroyed || !mb.m_Live) continue;
                Methods m = GetMethods(mb.GetType());
                if (m.OnLevelWasLoaded != null) Call(mb, m.OnLevelWasLoaded, new object[] { index });
            }
        }

        // ---- messages ----
        static MethodInfo FindMessageMethod(Type type, string name, object value)
        {
            MethodInfo noArg = null;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(kDeclared))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1)
                    {
                        Type pt = ps[0].ParameterType;
                        if (value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value)) return m;
                        if (value != null && pt.IsPrimitive && value is IConvertible) return m;
                    }
                    else if (ps.Length == 0 && noArg == null) noArg = m;
                }
            }
            return noArg;
        }

        internal static object[] ArgsFor(MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 0) return null;
            object v = value;
            if (v == null && ps[0].ParameterType.IsValueType) v = Activator.CreateInstance(ps[0].ParameterType);
            else if (v != null && !ps[0].ParameterType.IsInstanceOfType(v)) v = Convert.ChangeType(v, ps[0].ParameterType);
            return new object[] { v };
        }

        internal static bool SendMessageTo(GameObject go, string methodName, object value)
        {
            if (go == null || go.m_Destroyed || !go.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                MethodInfo m = FindMessageMethod(mb.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                // As in Unity, a message that returns IEnumerator (OnTriggerEnter, OnCollisionEnter ...) runs as a coroutine.
                IEnumerator routine = Call(mb, m, ArgsFor(m, value)) as IEnumerator;
                if (routine != null) mb.StartCoroutine(routine);
            }
            return received;
        }

        internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo m = FindMessageMethod(mb.GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Call(mb, m, ArgsFor(m, value)) as IEnumerator;
        }

        // ---- lookups ----
        // Unity hands back arrays of the asked type (so "as X[]" works on the result).
        internal static TBase[] TypedArray<TBase>(Type type, System.Collections.Generic.IList<TBase> items)
        {
            TBase[] arr;
            if (type != null && typeof(TBase).IsAssignableFrom(type) && !type.IsInterface) arr = (TBase[])Array.CreateInstance(type, items.Count);
            else arr = new TBase[items.Count];
            for (int i = 0; i < items.Count; i++) arr[i] = items[i];
            return arr;
        }

        internal static List<Object> FindObjectsAll(Type type) { return FindObjects(type, true, true); }

        internal static List<Object> FindObjects(Type type, bool includeInactive) { return FindObjects(type, includeInactive, false); }

        internal static List<Object> FindObjects(Type type, bool includeInactive, bool includeAssets)
        {
            List<Object> result = new List<Object>();
            if (type == null) return result;
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            bool wantComp = typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object) || type == typeof(object);
            if (wantGo || wantComp)
            {
                foreach (GameObject go in s_GameObjects.ToArray())
                {
                    if (go.m_Destroyed || (go.m_IsAsset && !includeAssets)) continue;
                    if (!includeInactive && !go.activeInHierarchy) continue;
                    if (wantGo) result.Add(go);
                    if (!wantComp) continue;
                    foreach (Component c in go.m_Components)
                        if (!c.m_Destroyed && type.IsInstanceOfType(c)) result.Add(c);
                }
            }
            foreach (Object o in s_LooseObjects.ToArray())
                if (!o.m_Destroyed && type.IsInstanceOfType(o)) result.Add(o);
            return result;
        }

        internal static GameObject FindGameObject(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            string last = parts[parts.Length - 1];
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (go.m_Destroyed || go.m_IsAsset || go.name != last || !go.activeInHierarchy) continue;
                Transform t = go.m_Transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    t = t.m_Parent;
                    if (t == null || t.m_GameObject.name != parts[i]) { ok = false; break; }
                }
                if (ok && rooted && t.m_Parent != null) ok = false;
                if (ok) return go;
            }
            return null;
        }

        // ---- destruction ----
        internal static void MarkDestroy(Object obj) { s_MarkedForDestroy.Add(obj); }

        internal static void ScheduleDestroy(Object obj, double when) { s_TimedDestroy.Add(new KeyValuePair<Object, double>(obj, when)); }

        internal static void ProcessDestroys()
        {
            if (s_TimedDestroy.Count > 0)
            {
                double now = Time.s_Time;
                for (int i = 0; i < s_TimedDestroy.Count; i++)
                {
                    if (s_TimedDestroy[i].Value <= now + 1e-9)
                    {
                        Object o = s_TimedDestroy[i].Key;
                        s_TimedDestroy.RemoveAt(i--);
                        if (Object.IsAlive(o) && !o.m_MarkedForDestroy) { o.m_MarkedForDestroy = true; s_MarkedForDestroy.Add(o); }
                    }
                }
            }
            for (int guard = 0; guard < 100 && s_MarkedForDestroy.Count > 0; guard++)
            {
                Object[] list = s_MarkedForDestroy.ToArray();
                s_MarkedForDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            GameObject go = obj as GameObject;
            if (go != null) { DestroyGameObject(go); return; }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    Debug.LogWarning("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    c.m_MarkedForDestroy = false;
                    return;
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) DisableAndDestroyBehaviour(mb);
                c.m_Destroyed = true;
                if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
                s_BehavioursDirty = true;
                return;
            }
            obj.m_Destroyed = true;
            s_LooseObjects.Remove(obj);
            ScriptableObject so = obj as ScriptableObject;
            if (so != null)
            {
                Call(so, FindMethod(so.GetType(), "OnDisable"), null);
                Call(so, FindMethod(so.GetType(), "OnDestroy"), null);
            }
        }

        static void DisableAndDestroyBehaviour(MonoBehaviour mb)
        {
            Methods m = GetMethods(mb.GetType());
            if (mb.m_Live)
            {
                mb.m_Live = false;
                Call(mb, m.OnDisable, null);
            }
            Coroutines.StopAll(mb);
            if (mb.m_DestroyCalled) return;
            mb.m_DestroyCalled = true;
            if (mb.m_AwakeCalled) Call(mb, m.OnDestroy, null);
            mb.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject root)
        {
            List<GameObject> all = new List<GameObject>();
            CollectSubtree(root, all);
            foreach (GameObject go in all)
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.m_Live && !mb.m_DestroyCalled)
                    {
                        mb.m_Live = false;
                        Call(mb, GetMethods(mb.GetType()).OnDisable, null);
                    }
                }
            foreach (GameObject go in all)
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null) DisableAndDestroyBehaviour(mb);
                }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
                go.m_Destroyed = true;
            }
            Transform t = root.m_Transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            s_GameObjects.RemoveAll(g => g.m_Destroyed);
            s_BehavioursDirty = true;
        }

        // ---- cloning ----
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                Object copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) s_LooseObjects.Add(copy);
                return copy;
            }
            GameObject srcGo = go ?? comp.m_GameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            BeginDefer();
            GameObject clone;
            try
            {
                clone = CopyHierarchy(srcGo, map, pairs);
                clone.name = srcGo.name + "(Clone)";
                foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
                Transform src = srcGo.m_Transform, dst = clone.m_Transform;
                if (parent != null)
                {
                    dst.SetParent(parent, false);
                    if (position.HasValue) { dst.position = position.Value; dst.rotation = rotation.Value; }
                    else if (worldPositionStays) { dst.position = src.position; dst.rotation = src.rotation; }
                    else { dst.localPosition = src.localPosition; dst.localRotation = src.localRotation; }
                }
                else
                {
                    dst.localPosition = position.HasValue ? position.Value : src.position;
                    dst.localRotation = rotation.HasValue ? rotation.Value : src.rotation;
                }
                dst.localScale = src.localScale;
            }
            finally
            {
                EndDefer();
            }
            if (go != null) return clone;
            object mapped;
            return map.TryGetValue(comp, out mapped) ? (Object)mapped : null;
        }

        static GameObject CopyHierarchy(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject ng = new GameObject(src.name, src.m_Transform is RectTransform);
            ng.m_ActiveSelf = src.m_ActiveSelf;
            ng.tag = src.tag;
            ng.layer = src.layer;
            ng.isStatic = src.isStatic;
            ng.m_Transform.localPosition = src.m_Transform.localPosition;
            ng.m_Transform.localRotation = src.m_Transform.localRotation;
            ng.m_Transform.localScale = src.m_Transform.localScale;
            map[src] = ng;
            map[src.m_Transform] = ng.m_Transform;
            if (src.m_Transform is RectTransform) pairs.Add(new KeyValuePair<Component, Component>(src.m_Transform, ng.m_Transform));
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component nc = CreateComponent(ng, c.GetType());
                if (nc == null) continue;
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
                MonoBehaviour mb = nc as MonoBehaviour;
                if (mb != null) Activate(mb);
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                if (child.m_GameObject.m_Destroyed) continue;
                GameObject nc = CopyHierarchy(child.m_GameObject, map, pairs);
                nc.m_Transform.m_Parent = ng.m_Transform;
                ng.m_Transform.m_Children.Add(nc.m_Transform);
            }
            return ng;
        }

        static bool IsEngineBaseType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && !IsEngineBaseType(t); t = t.BaseType)
            {
                bool stub = IsStubType(t);
                foreach (FieldInfo f in t.GetFields(kDeclared))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    if (!stub && (!IsSerializedField(f) || !IsSerializableFieldType(f.FieldType))) continue;
                    try
                    {
                        f.SetValue(dst, DeepCopy(f.GetValue(src), map, 0, stub));
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        static bool IsSerializableFieldType(Type t)
        {
            // Decimal counts as copyable here, so a serialized decimal field is cloned. Unity's
            // serializer does not support decimal, so Unity's Instantiate does not copy such a
            // field.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // Jagged arrays such as int[][] and nested lists such as List<List<int>> pass this
            // check and are deep-copied when cloning. Unity's serializer does not serialize such
            // nested collections, so Unity's clones do not carry them over.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableFieldType(t.GetElementType());
            if (IsListType(t)) return IsSerializableFieldType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (IsStubType(t)) return true;
            if (t.Assembly == typeof(object).Assembly) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface;
        }

        static object DeepCopy(object v, Dictionary<object, object> map, int depth, bool shallowUnknown)
        {
            // A null stays null here, even for a string, array, list or plain [Serializable]
            // class. Unity's serializer cannot store null for these, so a Unity clone gets an
            // empty string, an empty array or list, or a new instance instead.
            if (v == null) return null;
            Object uo = v as Object;
            if (uo != null)
            {
                object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : v;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || v is Delegate) return v;
            if (depth > 10) return v;
            Array arr = v as Array;
            if (arr != null)
            {
                if (arr.Rank != 1) return arr.Clone();
                Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(DeepCopy(arr.GetValue(i), map, depth + 1, shallowUnknown), i);
                return na;
            }
            if (IsListType(t))
            {
                IList src = (IList)v;
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object e in src) nl.Add(DeepCopy(e, map, depth + 1, shallowUnknown));
                return nl;
            }
            if (t.IsValueType)
            {
                if (IsStubType(t)) return v;
                object boxed = v;
                // Every field of the struct is carried over, whether it is serialized or not.
                // Unity copies only a struct's serialized fields and leaves the others at their
                // default values.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(boxed, DeepCopy(f.GetValue(v), map, depth + 1, shallowUnknown));
                return boxed;
            }
            if (!IsStubType(t) && !t.IsDefined(typeof(SerializableAttribute), false)) return shallowUnknown ? v : null;
            if (t.Assembly == typeof(object).Assembly) return v;
            object copy;
            try
            {
                // The copy has the value's runtime type, so a derived object held in a field of
                // base type stays derived. Without [SerializeReference], Unity serializes by the
                // field's declared type, so its clone gets a base instance without the derived
                // class's fields.
                copy = Activator.CreateInstance(t, true);
            }
            catch (Exception)
            {
                return v;
            }
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
            {
                bool stub = IsStubType(bt);
                foreach (FieldInfo f in bt.GetFields(kDeclared))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    if (!stub && (!IsSerializedField(f) || !IsSerializableFieldType(f.FieldType))) continue;
                    f.SetValue(copy, DeepCopy(f.GetValue(v), map, depth + 1, stub));
                }
            }
            return copy;
        }

        // ---- reset ----
        internal static void DestroyAll(Func<GameObject, bool> which)
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (go.m_Destroyed || go.m_Transform.m_Parent != null || go.m_IsAsset) continue;
                if (which(go)) DestroyNow(go);
            }
        }

        internal static void Reset()
        {
            DestroyAll(go => true);
            foreach (GameObject go in s_GameObjects.ToArray()) if (go.m_IsAsset && !go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
            foreach (Object o in s_LooseObjects.ToArray()) o.m_Destroyed = true;
            foreach (GameObject go in s_GameObjects) go.m_Destroyed = true;
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_LooseObjects.Clear();
            s_MarkedForDestroy.Clear();
            s_TimedDestroy.Clear();
            s_PendingStart.Clear();
            s_Deferred.Clear();
            s_DeferDepth = 0;
            s_AssetBuildDepth = 0;
            s_BuildSceneHandle = -1;
            s_BehavioursDirty = false;
            Coroutines.Clear();
        }
    }
}
