// Stand-in for Unity's player loop: the lifecycle messages (sent by reflection), coroutines,
// end-of-frame destroys and the frame step that the host calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int suspended;
        private static int frameCount;
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Runs one frame of the given length: pending Starts, FixedUpdate (not while time is
        /// stopped), Update, coroutines, destroys, then a pending scene load.
        /// </summary>
        public static void Step(float seconds)
        {
            frameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            bool startedAny = true;
            while (startedAny)
            {
                startedAny = false;
                foreach (var script in Scripts())
                {
                    if (!script.started && IsRunning(script))
                    {
                        script.started = startedAny = true;
                        Send(script, "Start");
                    }
                }
            }
            // FixedUpdate is sent once per Step whatever the frame length, while Unity runs it
            // once for each whole fixed timestep that has passed, which may be zero or several
            // times. LateUpdate is never sent here, unlike Unity, which sends it after Update.
            foreach (var message in Time.timeScale > 0f ? new[] { "FixedUpdate", "Update" } : new[] { "Update" })
            {
                foreach (var script in Scripts().Where(s => s.started))
                {
                    if (IsRunning(script))
                    {
                        Send(script, message);
                    }
                }
            }
            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(coroutine);
                }
                else if (coroutine.frame != frameCount && Time.time >= coroutine.resumeTime && !Advance(coroutine))
                {
                    coroutines.Remove(coroutine);
                }
            }
            DestroyPending();
            Input.EndFrame();
            SceneManagement.SceneManager.LoadPending();
        }

        private static MonoBehaviour[] Scripts()
        {
            return components.OfType<MonoBehaviour>().Where(IsRunning).ToArray();
        }

        private static bool IsRunning(MonoBehaviour script)
        {
            return !script.destroyed && script.live;
        }

        internal static void DestroyPending()
        {
            while (pendingDestroys.Count > 0)
            {
                var batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (var obj in batch)
                {
                    DestroyNow(obj);
                }
            }
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            var go = obj as GameObject;
            if (go == null)
            {
                var component = obj as Component;
                if (component != null)
                {
                    if (component is Behaviour behaviour)
                    {
                        SetLive(behaviour, false);
                    }
                    if (component.awoken)
                    {
                        Send(component, "OnDestroy");
                    }
                    component.gameObject.components.Remove(component);
                }
                obj.destroyed = true;
                return;
            }
            go.SetActive(false);
            go.transform.SetParent(null, false);
            DestroyTree(go);
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (var component in go.components.Where(c => c.awoken))
            {
                Send(component, "OnDestroy");
            }
            foreach (var component in go.components)
            {
                component.destroyed = true;
            }
            go.destroyed = true;
        }

        /// <summary>
        /// Wakes or disables what a change of activity or parent made active or inactive in the
        /// hierarchy; nothing is sent while a scene or a clone is being built.
        /// </summary>
        internal static void ActivityChanged(GameObject go, bool wasActive)
        {
            if (suspended == 0 && wasActive != go.activeInHierarchy)
            {
                if (wasActive)
                {
                    Deactivate(go);
                }
                else
                {
                    Activate(go);
                }
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (var component in go.components.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    Wake(component);
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf && go.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        internal static void Wake(Component component)
        {
            if (!component.destroyed && !component.awoken)
            {
                component.awoken = true;
                Send(component, "Awake");
            }
            if (component is Behaviour behaviour && behaviour.enabled && component.gameObject.activeInHierarchy)
            {
                SetLive(behaviour, true);
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var behaviour in go.components.OfType<Behaviour>())
            {
                SetLive(behaviour, false);
            }
            coroutines.RemoveAll(c => c.owner.gameObject == go);
            foreach (var child in go.transform.children.Where(c => c.gameObject.activeSelf).ToArray())
            {
                Deactivate(child.gameObject);
            }
        }

        internal static void SetLive(Behaviour behaviour, bool live)
        {
            if (behaviour.live != live && !behaviour.destroyed)
            {
                behaviour.live = live;
                Send(behaviour, live ? "OnEnable" : "OnDisable");
            }
        }

        /// <summary>
        /// Calls a script's method by name, private ones and those of base classes too, with the
        /// parameter if it takes one. An exception is logged, as Unity does, and the frame goes on.
        /// </summary>
        internal static void Send(Component component, string name, object parameter = null)
        {
            if (!(component is MonoBehaviour) || component.destroyed)
            {
                return;
            }
            var method = FindMethod(component.GetType(), name);
            try
            {
                method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { parameter });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo method;
            if (!methods.TryGetValue((type, name), out method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                methods[(type, name)] = method;
            }
            return method;
        }

        /// <summary>
        /// Moves a coroutine on to its next yield: a yielded IEnumerator runs nested and the caller
        /// resumes after it, WaitForSeconds waits scaled time, anything else waits a frame. Returns
        /// false once it has ended.
        /// </summary>
        internal static bool Advance(Coroutine coroutine)
        {
            while (coroutine.stack.Count > 0)
            {
                var routine = coroutine.stack.Peek();
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return false;
                }
                if (!more)
                {
                    coroutine.stack.Pop();
                }
                else if (routine.Current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                }
                else
                {
                    var wait = routine.Current as WaitForSeconds;
                    coroutine.resumeTime = wait == null ? 0 : Time.time + wait.seconds;
                    coroutine.frame = frameCount;
                    return true;
                }
            }
            return false;
        }
    }
}
