// Stand-in for Unity: the host's side of the engine, as its own small API. The start and the
// tests build a scene with it and step its frame loop. Not the engine's own code.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float DeltaTime = 0.02f;

        public static int frame;
        /// <summary>
        /// The live objects of the scene, children included; prefabs are kept out.
        /// </summary>
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();

        /// <summary>
        /// An object kept out of the scene, to be copied by Instantiate.
        /// </summary>
        public static GameObject Prefab(string name) => new GameObject(name, true);

        /// <summary>
        /// One frame: Awake of the behaviours added since the last step, then their Start, Update
        /// of enabled behaviours on active objects, the coroutines that are due, and the destroys
        /// that are due. Messages are found by name; an exception is not caught.
        /// </summary>
        public static void Step()
        {
            frame++;
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.awoken))
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started && b.enabled))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started && b.enabled))
            {
                Send(behaviour, "Update");
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.owner)
                {
                    coroutine.done = true;
                }
                if (coroutine.Ready)
                {
                    coroutine.Resume();
                }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var due in destroys.Where(d => d.time <= Time.time + 1e-4f).ToList())
            {
                destroys.Remove(due);
                DestroyNow(due.obj);
            }
            foreach (ParticleSystem system in objects.Select(o => o.GetComponent<ParticleSystem>()).Where(p => p != null && !p.isPlaying && p.main.stopAction == ParticleSystemStopAction.Destroy).ToList())
            {
                DestroyNow(system.gameObject);
            }
        }

        /// <summary>
        /// Calls OnDrawGizmos on every behaviour in the scene and returns what they drew.
        /// </summary>
        public static List<Gizmos.Drawn> DrawGizmos()
        {
            Gizmos.drawn.Clear();
            foreach (MonoBehaviour behaviour in objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                Send(behaviour, "OnDrawGizmos");
            }
            return Gizmos.drawn.ToList();
        }

        /// <summary>
        /// An empty scene at time 0, with the random numbers seeded anew.
        /// </summary>
        public static void Reset()
        {
            frame = 0;
            objects.Clear();
            coroutines.Clear();
            destroys.Clear();
            Gizmos.drawn.Clear();
            Random.InitState(0);
        }

        internal static void Destroy(Object obj, float time)
        {
            if (time <= Time.time)
            {
                DestroyNow(obj);
            }
            else
            {
                destroys.Add((obj, time));
            }
        }

        private static void DestroyNow(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject gameObject)
            {
                objects.Remove(gameObject);
                gameObject.transform.parent = null;
                foreach (Component component in gameObject.components)
                {
                    component.destroyed = true;
                }
                foreach (Transform child in gameObject.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }

        private static void Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
