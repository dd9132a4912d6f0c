// Stands in for the engine (Unity): scripts, their coroutines and invokes, run by Engine's frames.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Routine> routines = new List<Routine>();
        internal List<Invocation> invocations = new List<Invocation>();

        /// <summary>
        /// Runs the coroutine to its first yield at once; later steps run in Engine's frames.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Routine running = new Routine(routine);
            // On an inactive object the coroutine still runs to its first yield and is then
            // dropped, unlike Unity, which does not start it and logs an error.
            if (running.Step() && gameObject.activeInHierarchy)
            {
                routines.Add(running);
            }
            return running;
        }

        /// <summary>
        /// Returns nothing in this stub, unlike Unity, which also returns a Coroutine when started
        /// by a method name.
        /// </summary>
        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)Call(methodName));
        }

        public void StartCoroutine(string methodName, object value)
        {
            StartCoroutine((IEnumerator)Call(methodName, value));
        }

        public void Invoke(string methodName, float time)
        {
            invocations.Add(new Invocation(methodName, Engine.time + time, 0));
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invocations.Add(new Invocation(methodName, Engine.time + time, repeatRate));
        }

        public void CancelInvoke(string methodName)
        {
            invocations.RemoveAll(i => i.methodName == methodName);
        }

        /// <summary>
        /// Calls a method of the script by name, private or public, as the engine calls messages;
        /// a message the script does not have is skipped.
        /// </summary>
        internal object Call(string methodName, params object[] arguments)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return method == null ? null : method.Invoke(this, arguments);
        }

        internal void RunInvocations()
        {
            foreach (Invocation invocation in invocations.ToArray())
            {
                if (invocations.Contains(invocation) && Engine.Reached(invocation.due))
                {
                    if (invocation.repeatRate > 0)
                    {
                        invocation.due += invocation.repeatRate;
                    }
                    else
                    {
                        invocations.Remove(invocation);
                    }
                    Call(invocation.methodName);
                }
            }
        }

        internal void RunRoutines()
        {
            foreach (Routine routine in routines.ToArray())
            {
                if (routines.Contains(routine) && routine.Due() && !routine.Step())
                {
                    routines.Remove(routine);
                }
            }
        }

        internal override Component Clone()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Clone();
            copy.awoken = copy.started = false;
            copy.routines = new List<Routine>();
            copy.invocations = new List<Invocation>();
            return copy;
        }
    }

    internal class Invocation
    {
        public string methodName;
        public double due;
        public float repeatRate;

        public Invocation(string methodName, double due, float repeatRate)
        {
            this.methodName = methodName;
            this.due = due;
            this.repeatRate = repeatRate;
        }
    }

    /// <summary>
    /// A coroutine waits for the frame after its yield, for a WaitForSeconds' time as well, and
    /// for the end of a coroutine that it yields.
    /// </summary>
    public class Coroutine
    {
        internal bool done;
    }

    internal class Routine : Coroutine
    {
        IEnumerator body;
        int frame;
        double resumeAt;

        public Routine(IEnumerator body)
        {
            this.body = body;
        }

        public bool Step()
        {
            if (!body.MoveNext())
            {
                done = true;
                return false;
            }
            WaitForSeconds wait = body.Current as WaitForSeconds;
            frame = Engine.frame;
            resumeAt = Engine.time + (wait == null ? 0 : wait.seconds);
            return true;
        }

        public bool Due()
        {
            Coroutine inner = body.Current as Coroutine;
            return Engine.frame > frame && Engine.Reached(resumeAt) && (inner == null || inner.done);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Carries nothing, and Routine treats it like any plain yield, so a coroutine that yields it
    /// resumes in the next frame, unlike Unity, which resumes it at the end of the same frame.
    /// </summary>
    public class WaitForEndOfFrame
    {
    }
}
