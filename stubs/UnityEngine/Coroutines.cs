// Stand-in for the Unity engine (UnityEngine): coroutines and yield instructions (WaitForSeconds, WaitUntil, nested routines...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Unity runs these as nested routines: MoveNext returns keepWaiting.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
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
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        // wait state
        internal int m_waitFrame;          // resume only in a frame after this one
        internal double m_resumeTime = -1; // scaled time
        internal bool m_endOfFrame;
        internal Coroutine m_waitCoroutine;
        internal AsyncOperation m_waitAsync;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            m_owner = owner;
            m_stack.Push(root);
        }

        internal void Stop() { m_done = true; m_stack.Clear(); }

        internal bool Ready(bool endOfFramePhase)
        {
            if (m_done) return false;
            if (m_endOfFrame) return endOfFramePhase;
            if (endOfFramePhase) return false;
            if (FrameLoop.Frame <= m_waitFrame) return false;
            if (m_resumeTime >= 0 && Time.s_time + 1e-6 < m_resumeTime) return false;
            if (m_waitCoroutine != null && !m_waitCoroutine.m_done) return false;
            if (m_waitAsync != null && !m_waitAsync.isDone) return false;
            return true;
        }

        /// <summary>Runs the routine until its next yield.</summary>
        internal void Step()
        {
            m_endOfFrame = false; m_resumeTime = -1; m_waitCoroutine = null; m_waitAsync = null;
            while (!m_done)
            {
                if (m_stack.Count == 0) { m_done = true; return; }
                var e = m_stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { FrameLoop.ReportException(ex); Stop(); return; }
                if (m_done) return;
                if (!moved) { m_stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested && !(y is Coroutine)) { m_stack.Push(nested); continue; }
                m_waitFrame = FrameLoop.Frame;
                switch (y)
                {
                    case WaitForSeconds w: m_resumeTime = Time.s_time + w.m_Seconds; break;
                    // A WaitForEndOfFrame yielded during the end-of-frame pass clears the flag, so
                    // the routine resumes in the next frame's regular coroutine pass after Update,
                    // whereas Unity resumes it at the end of the next frame.
                    case WaitForEndOfFrame _: m_endOfFrame = !FrameLoop.InEndOfFrame; break;
                    case Coroutine c: m_waitCoroutine = c; break;
                    case AsyncOperation a: m_waitAsync = a; break;
                }
                return;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_isDone;
        internal float m_progress;
        bool m_allow = true;
        public bool isDone => m_isDone;
        /// <summary>
        /// Finish never reads this flag, so the operation completes even when it is false; in Unity
        /// a false value holds a scene load at progress 0.9 with isDone staying false.
        /// </summary>
        public bool allowSceneActivation { get => m_allow; set => m_allow = value; }
        Action<AsyncOperation> m_completed;
        internal void Finish()
        {
            if (m_isDone) return;
            m_progress = 1f; m_isDone = true;
            var c = m_completed; m_completed = null;
            try { c?.Invoke(this); } catch (Exception e) { FrameLoop.ReportException(e); }
        }
    }
}
