// Stand-in for the "MovementEffects" coroutine package: Timing runs IEnumerator<float> coroutines, each yielded
// float being the game time to resume at.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public struct CoroutineHandle
    {
        internal int Id;
    }

    /// <summary>
    /// Made on first use and kept across scene loads. Each frame its Update resumes every coroutine whose wait is
    /// over, in the order they were started.
    /// </summary>
    public class Timing : MonoBehaviour
    {
        public const float WaitForOneFrame = float.NegativeInfinity;

        static Timing _instance;
        static int _lastId;
        readonly List<Routine> _routines = new List<Routine>();

        class Routine
        {
            public int Id, Frame;
            public float ResumeAt;
            public bool Done;
            public IEnumerator<float> Steps;
        }

        public static float WaitForSeconds(float seconds) { return Time.time + seconds; }

        /// <summary>Runs the coroutine at once to its first yield.</summary>
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            if (_instance == null)
            {
                var go = new GameObject("Timing");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<Timing>();
            }
            var routine = new Routine { Id = ++_lastId, Steps = coroutine };
            _instance._routines.Add(routine);
            Advance(routine);
            return new CoroutineHandle { Id = routine.Id };
        }

        /// <summary>Also from inside the coroutine itself: it is not resumed again.</summary>
        public static void KillCoroutines(CoroutineHandle handle)
        {
            if (_instance != null)
                foreach (var routine in _instance._routines)
                    if (routine.Id == handle.Id)
                        routine.Done = true;
        }

        void Update()
        {
            for (int i = 0; i < _routines.Count; i++)
            {
                var routine = _routines[i];
                if (!routine.Done && routine.Frame < Time.frameCount && Time.time >= routine.ResumeAt)
                    Advance(routine);
            }
            _routines.RemoveAll(r => r.Done);
        }

        static void Advance(Routine routine)
        {
            routine.Frame = Time.frameCount;
            try
            {
                if (routine.Steps.MoveNext())
                    routine.ResumeAt = routine.Steps.Current;
                else
                    routine.Done = true;
            }
            catch (Exception e)
            {
                routine.Done = true;
                Debug.LogException(e);
            }
        }
    }
}
