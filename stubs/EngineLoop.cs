// Stand-in for the Unity engine's player loop, called by the host: a scene load's Awake and Start, then each
// frame Update, coroutines, FixedUpdate and trigger enter/exit, and await continuations between frames.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<MonoBehaviour> unawoken = new List<MonoBehaviour>();
        static readonly List<(IEnumerator routine, float resumeAt)> coroutines = new List<(IEnumerator, float)>();
        static HashSet<(BoxCollider, BoxCollider)> overlaps = new HashSet<(BoxCollider, BoxCollider)>();
        static readonly LoopContext context = new LoopContext();

        internal static void Add(Component component)
        {
            components.Add(component);
            if (component is MonoBehaviour behaviour) unawoken.Add(behaviour);
        }

        internal static List<BoxCollider> Colliders() =>
            components.OfType<BoxCollider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();

        // Unloads the scene and the input: the next one starts at time 0.
        public static void Clear()
        {
            objects.Clear();
            components.Clear();
            unawoken.Clear();
            coroutines.Clear();
            overlaps.Clear();
            Time.time = 0;
            Input.mousePosition = Vector3.zero;
            Cursor.current = null;
            Mouse.current = new Mouse();
            Keyboard.current = new Keyboard();
            TrackpadPlugin.Reset();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        public static void RunFrames(int count)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            for (int i = 0; i < count; i++) Frame();
        }

        static void Frame()
        {
            context.Settle();
            List<MonoBehaviour> started = unawoken.ToList();
            unawoken.Clear();
            started.ForEach(b => Send(b, "Awake"));
            // Awake and Start of components added since the last frame run here, at the next
            // frame, whereas Unity calls Awake during AddComponent.
            started.ForEach(b => Send(b, "Start"));
            // Time advances by a fixed 0.02 s each frame, not by real elapsed time as in Unity.
            Time.time += Time.deltaTime;
            Live().ForEach(b => Send(b, "Update"));
            foreach (var c in coroutines.Where(c => c.resumeAt <= Time.time).ToList())
            {
                coroutines.Remove(c);
                Step(c.routine);
            }
            // FixedUpdate runs exactly once per frame, after Update, where Unity may run it
            // several times or not at all, before Update.
            Live().ForEach(b => Send(b, "FixedUpdate"));
            List<BoxCollider> boxes = Colliders();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                    if (boxes[i].Overlaps(boxes[j])) now.Add((boxes[i], boxes[j]));
            // Any two enabled overlapping box colliders get trigger messages, with no Rigidbody or
            // trigger flag needed, unlike Unity.
            foreach (var pair in now.Except(overlaps)) Touch(pair, "OnTriggerEnter");
            foreach (var pair in overlaps.Except(now)) Touch(pair, "OnTriggerExit");
            overlaps = now;
            Mouse.current.EndFrame();
            Keyboard.current.escapeKey.EndFrame();
            context.Settle();
        }

        static List<MonoBehaviour> Live() =>
            components.OfType<MonoBehaviour>().Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList();

        internal static void Step(IEnumerator routine)
        {
            if (routine.MoveNext())
                coroutines.Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? Time.deltaTime)));
        }

        static void Touch((BoxCollider a, BoxCollider b) pair, string message)
        {
            pair.a.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => Send(m, message, pair.b));
            pair.b.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => Send(m, message, pair.a));
        }

        // Calls the message by name, public or not, as the engine does; an exception is logged and the frame goes on.
        static void Send(Component target, string message, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { method?.Invoke(target, method.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }

        // Runs await continuations on the loop's thread; between frames it waits until no async void method is left
        // waiting, or nothing arrives for 5 s.
        class LoopContext : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback callback, object state)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
            int running;

            public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));
            public override void OperationStarted() => Interlocked.Increment(ref running);
            public override void OperationCompleted() => Interlocked.Decrement(ref running);

            internal void Settle()
            {
                while ((running > 0 && queue.TryTake(out var work, 5000)) || queue.TryTake(out work))
                {
                    try { work.callback(work.state); }
                    catch (Exception e) { Console.Error.WriteLine(e); }
                }
            }
        }
    }
}
