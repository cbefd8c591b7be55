// Stand-in for the Unity engine (not here): the simulated clock and the player loop that the example and
// the tests drive frame by frame, with coroutines, Invoke and the deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Follows the simulated unscaled clock and advances only when Step runs, unlike Unity,
        /// which reports real elapsed time.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator m_Routine;
        internal MonoBehaviour m_Owner;
        internal string m_Name;
        internal object m_Wait;
        internal int m_ResumeFrame;
        internal float m_WakeTime;
        internal Coroutine m_Child;
        internal bool m_Done, m_Nested;
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Until;
        public WaitForSecondsRealtime(float seconds) { m_Until = Time.unscaledTime + seconds; }
        public override bool keepWaiting => Time.unscaledTime < m_Until;
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// No case in Ready or Advance handles this type, so a coroutine yielding it resumes on the
    /// next frame, as a yield of null does, rather than after the next FixedUpdate as in Unity.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Reports a fixed 0.9 until done, with no rising value in between, while Unity reports the
        /// real loading progress; allowSceneActivation is stored but never read in this file.
        /// </summary>
        public float progress => isDone ? 1 : 0.9f;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    /// <summary>The engine's main loop: the example and the tests advance the game with it.</summary>
    public static class PlayerLoop
    {
        /// <summary>The length of one frame on the simulated clock, in seconds.</summary>
        public static float frameTime = 1f / 60f;
        public static bool quitRequested { get; internal set; }
        internal static float s_LevelLoadTime;
        internal static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
        static readonly List<InvokeCall> s_Invokes = new List<InvokeCall>();
        class InvokeCall { public MonoBehaviour owner; public string name; public float time, repeat; }
        static readonly List<(float time, Action action)> s_Later = new List<(float, Action)>();

        /// <summary>Runs an outside service's answer later on the clock, as native callbacks arrive.</summary>
        internal static void CallLater(float delay, Action action) => s_Later.Add((Time.time + delay, action));

        /// <summary>Hooks that other stand-ins (tweens, physics, scenes) run each frame.</summary>
        internal static event Action s_OnUpdate, s_OnEndOfFrame, s_OnReset;

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            float dt = frameTime;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            RunStarts();
            Physics2D.Simulate();
            // FixedUpdate runs exactly once per frame with the frame's deltaTime, whereas Unity
            // runs it zero or more times per frame on its own fixed timestep.
            ForEachLive("FixedUpdate");
            ForEachLive("Update");
            RunInvokes();
            RunCoroutines(false);
            s_OnUpdate?.Invoke();
            ForEachLive("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            s_OnEndOfFrame?.Invoke();
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds - frameTime / 2;
            while (Time.unscaledTime < end && !quitRequested) Step();
        }

        /// <summary>Runs frames until the condition holds or the simulated seconds run out; says whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 60)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (Time.unscaledTime >= end || quitRequested) return false;
                Step();
            }
            return true;
        }

        /// <summary>Ends every object, coroutine, tween and pending call, and sets the clock and input back.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.s_All.ToArray()) if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_IsAsset) Lifecycle.DestroyNow(go);
            GameObject.s_All.Clear();
            s_PendingStart.Clear(); s_Coroutines.Clear(); s_Destroys.Clear(); s_Invokes.Clear(); s_Later.Clear();
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.frameCount = 0; Time.timeScale = 1; s_LevelLoadTime = 0;
            quitRequested = false;
            Input.ResetAll();
            s_OnReset?.Invoke();
        }

        static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                var list = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (var mb in list)
                {
                    if (mb.m_Started || mb.m_Destroyed) continue;
                    if (!mb.m_EnabledState) { s_PendingStart.Add(mb); continue; }
                    mb.m_Started = true;
                    Lifecycle.Send(mb, "Start");
                }
                if (list.All(m => !m.m_Started)) break;
            }
        }

        static void ForEachLive(string message)
        {
            foreach (var go in GameObject.s_All.ToArray())
            {
                if (!go.IsLive) continue;
                foreach (var c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_EnabledState && mb.m_Started && !mb.m_Destroyed && go.IsLive)
                        Lifecycle.Send(mb, message);
            }
        }

        internal static void ScheduleDestroy(Object obj, float t) => s_Destroys.Add((obj, Time.time + t));

        static void RunDestroys()
        {
            var due = s_Destroys.Where(d => d.time <= Time.time + 1e-5f).ToList();
            s_Destroys.RemoveAll(d => d.time <= Time.time + 1e-5f);
            foreach (var d in due) if (!d.obj.m_Destroyed) Lifecycle.DestroyNow(d.obj);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Routine = routine, m_Owner = owner, m_Name = name };
            s_Coroutines.Add(c);
            Advance(c, false);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in s_Coroutines.ToArray())
                if (c.m_Owner == (object)owner && which(c)) Stop(c);
        }

        static void Stop(Coroutine c)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
            if (c.m_Child != null && !c.m_Child.m_Done && c.m_Child.m_Nested) Stop(c.m_Child);
        }

        internal static void Forget(MonoBehaviour owner)
        {
            StopCoroutines(owner, c => true);
            s_Invokes.RemoveAll(i => i.owner == (object)owner);
            s_PendingStart.Remove(owner);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
                if (!c.m_Done) Advance(c, endOfFrame);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.m_Child != null)
            {
                if (!c.m_Child.m_Done) return false;
                c.m_Child = null;
            }
            switch (c.m_Wait)
            {
                case null: return true;
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return Time.time >= c.m_WakeTime - 1e-5f && !endOfFrame;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return Time.frameCount >= c.m_ResumeFrame && !endOfFrame;
            }
        }

        static void Advance(Coroutine c, bool endOfFrame)
        {
            while (!c.m_Done && Ready(c, endOfFrame))
            {
                c.m_Wait = null;
                bool more;
                try { more = c.m_Routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (!more || c.m_Owner.m_Destroyed) { c.m_Done = true; s_Coroutines.Remove(c); return; }
                object y = c.m_Routine.Current;
                switch (y)
                {
                    case IEnumerator e when !(y is CustomYieldInstruction):
                        c.m_Child = StartCoroutine(c.m_Owner, e, null);
                        if (c.m_Child != null) c.m_Child.m_Nested = true;
                        continue;
                    case Coroutine child:
                        c.m_Child = child;
                        continue;
                    case WaitForSeconds w:
                        c.m_Wait = w; c.m_WakeTime = Time.time + w.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                    case CustomYieldInstruction _:
                    case AsyncOperation _:
                        c.m_Wait = y;
                        return;
                    default:
                        c.m_Wait = c; c.m_ResumeFrame = Time.frameCount + 1;
                        return;
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat) =>
            s_Invokes.Add(new InvokeCall { owner = owner, name = name, time = Time.time + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour owner, string name) =>
            s_Invokes.RemoveAll(i => i.owner == (object)owner && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour owner, string name) =>
            s_Invokes.Any(i => i.owner == (object)owner && i.name == name);

        static void RunInvokes()
        {
            foreach (var later in s_Later.Where(l => l.time <= Time.time + 1e-5f).ToList())
            {
                s_Later.Remove(later);
                try { later.action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            foreach (var call in s_Invokes.Where(i => i.time <= Time.time + 1e-5f).ToList())
            {
                if (!s_Invokes.Contains(call)) continue;
                if (call.repeat > 0) call.time += call.repeat; else s_Invokes.Remove(call);
                if (call.owner.m_Destroyed) { s_Invokes.Remove(call); continue; }
                var m = Lifecycle.FindMethod(call.owner.GetType(), call.name);
                if (m == null) Debug.LogError("Trying to Invoke method: " + call.owner.GetType().Name + "." + call.name + " couldn't be called.");
                else Lifecycle.Call(call.owner, m);
            }
        }
    }
}
