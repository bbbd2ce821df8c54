// Stand-in for the MEC coroutine plug-in (MovementEffects.Timing): IEnumerator<float> coroutines
// that yield the time to resume at, run from the engine loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public enum Segment
    {
        Update,
        FixedUpdate,
        LateUpdate,
        SlowUpdate
    }

    public class Timing : MonoBehaviour
    {
        private const float SlowUpdateInterval = 1f / 7f;
        private static Timing instance;
        private readonly List<Routine>[] routines = { new List<Routine>(), new List<Routine>(), new List<Routine>(), new List<Routine>() };
        private float nextSlowUpdate;

        private class Routine
        {
            public IEnumerator<float> Coroutine;
            public float ResumeAt;
        }

        public static float LocalTime
        {
            get { return Time.time; }
        }

        /// <summary>
        /// Returns nothing, so callers get no handle to stop or pause the coroutine. MEC's
        /// RunCoroutine returns one.
        /// </summary>
        public static void RunCoroutine(IEnumerator<float> coroutine, Segment segment = Segment.Update)
        {
            if (instance == null)
            {
                instance = new GameObject("Timing").AddComponent<Timing>();
            }
            Routine routine = new Routine { Coroutine = coroutine };
            if (Step(routine))
            {
                instance.routines[(int)segment].Add(routine);
            }
        }

        public static float WaitForSeconds(float seconds)
        {
            return LocalTime + seconds;
        }

        private static bool Step(Routine routine)
        {
            try
            {
                if (!routine.Coroutine.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                return false;
            }
            routine.ResumeAt = routine.Coroutine.Current;
            return true;
        }

        private void Tick(Segment segment)
        {
            List<Routine> list = routines[(int)segment];
            foreach (Routine routine in list.ToArray())
            {
                if (routine.ResumeAt <= LocalTime && !Step(routine))
                {
                    list.Remove(routine);
                }
            }
        }

        private void FixedUpdate()
        {
            Tick(Segment.FixedUpdate);
        }

        private void Update()
        {
            Tick(Segment.Update);
            if (LocalTime >= nextSlowUpdate)
            {
                nextSlowUpdate = LocalTime + SlowUpdateInterval;
                Tick(Segment.SlowUpdate);
            }
        }

        private void LateUpdate()
        {
            Tick(Segment.LateUpdate);
        }
    }
}
