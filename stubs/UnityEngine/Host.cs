// Stand-in for what the Unity player does between frames: the frame loop (Start, Update,
// FixedUpdate, due coroutines, trigger messages), Time and Input. The host calls Frame.
using System;
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using MSCLoader;

namespace UnityEngine
{
    public static class Host
    {
        static HashSet<(Collider trigger, Collider other)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>Advances one frame: the host's own update (the mods') first, then the scene's.</summary>
        public static void Frame(float deltaTime, Action update = null)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            update?.Invoke();
            List<Behaviour> behaviours = GameObject.Live<Behaviour>().Where(b => b.enabled).ToList();
            foreach (MonoBehaviour behaviour in behaviours.OfType<MonoBehaviour>().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (string message in new[] { "Update", "FixedUpdate" })
            {
                foreach (Behaviour behaviour in behaviours.Where(b => !b.destroyed))
                {
                    behaviour.Send(message);
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.OfType<MonoBehaviour>())
            {
                foreach (Coroutine coroutine in behaviour.coroutines.ToList())
                {
                    if (!behaviour.destroyed && coroutine.due <= Time.time && !coroutine.Step())
                    {
                        behaviour.coroutines.Remove(coroutine);
                    }
                }
            }
            Triggers();
            Input.pressed.Clear();
        }

        /// <summary>Each collider that overlaps a trigger collider gets OnTriggerStay, and OnTriggerExit once they part.</summary>
        static void Triggers()
        {
            List<Collider> colliders = GameObject.Live<Collider>();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in colliders.Where(c => c.isTrigger))
            {
                foreach (Collider other in colliders.Where(c => c != trigger && c.Overlaps(trigger)))
                {
                    now.Add((trigger, other));
                }
            }
            foreach ((Collider trigger, Collider other) in now)
            {
                Message(trigger, "OnTriggerStay", other);
            }
            foreach ((Collider trigger, Collider other) in touching.Where(pair => !now.Contains(pair) && !pair.trigger.destroyed))
            {
                Message(trigger, "OnTriggerExit", other);
            }
            touching = now;
        }

        static void Message(Collider at, string message, Collider other)
        {
            foreach (MonoBehaviour behaviour in at.GetComponents<MonoBehaviour>())
            {
                behaviour.Send(message, other);
            }
        }

        /// <summary>Empties the scene and the stand-in's lists, as a new start of the game does.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.scene.Where(go => go.transform.parent == null).ToList())
            {
                Object.Destroy(go);
            }
            touching.Clear();
            Time.time = 0f;
            Input.pressed.Clear();
            Camera.main = null;
            AssetBundle.given.Clear();
            Settings.listed.Clear();
            ModLoader.LoadedMods.Clear();
            PlayMakerGlobals.Instance = new PlayMakerGlobals();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        F = 102,
        Mouse0 = 323
    }

    /// <summary>The host presses a key or a mouse button for one frame; the game keeps the cursor in the middle.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static Vector3 mousePosition => Vector3.zero;
        public static void Press(KeyCode key) => pressed.Add(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        public static bool GetMouseButtonDown(int button) => pressed.Contains(KeyCode.Mouse0 + button);
    }
}
