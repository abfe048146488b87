using System;
using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools;
using UnityEngine;

namespace Rentetor.Helpers.Coroutines
{
    /// <summary>Runs routines over frames, as Unity's coroutines, without a MonoBehaviour.</summary>
    public static class CoroutineHelper
    {
        private static List<WaitForRentetorCoroutine> _running;
        private static List<WaitForRentetorCoroutine> Running => _running ??= new List<WaitForRentetorCoroutine>(10);

        public static WaitForRentetorCoroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new WaitForRentetorCoroutine(routine);
            Running.Add(coroutine);
            return coroutine;
        }

        /// <summary>Steps every running routine once: the player loop calls it each frame.</summary>
        public static void Update()
        {
            using (Running.Pool(out var running))
                foreach (var coroutine in running)
                    if (coroutine.keepWaiting && coroutine.Step() == false)
                        coroutine.Dispose();
        }

        internal static void Stop(WaitForRentetorCoroutine coroutine)
            => Running.Remove(coroutine);
    }

    /// <summary>Waits for a routine started by the <see cref="CoroutineHelper"/>; disposing it stops the routine.</summary>
    public class WaitForRentetorCoroutine : CustomYieldInstruction, IDisposable
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>(4);
        private bool _stopped;

        public IEnumerator Routine { get; }
        public override bool keepWaiting => _stopped == false;

        public WaitForRentetorCoroutine(IEnumerator routine)
        {
            Routine = routine;
            _stack.Push(routine);
        }

        /// <summary>Runs the routine to its next yield; an enumerator it yields runs to its end before it goes on.</summary>
        /// <returns>False once the routine has ended.</returns>
        internal bool Step()
        {
            while (_stack.Count > 0)
            {
                var current = _stack.Peek();

                if (current.MoveNext() == false)
                    _stack.Pop();
                else if (current.Current is IEnumerator nested)
                    _stack.Push(nested);
                else
                    return true;
            }

            return false;
        }

        public void Dispose()
        {
            _stopped = true;
            CoroutineHelper.Stop(this);
        }
    }
}
