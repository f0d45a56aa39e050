/*
 * Spreads activation and deactivation of pool objects across frames: callers enqueue objects, and
 * RunQueue, run as a coroutine, shows up to RUNQUEUE_SIZE queued objects and hides as many per
 * frame, then waits for end of frame. Both queues are static and shared by every caller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Model.Level;

namespace Assets.Scripts.Helper
{
    public static class ActivationQueue
    {
        /// <summary>
        /// Caps work per queue per frame, so five queued activations finish over three frames (2,
        /// 2, 1).
        /// </summary>
        private const int RUNQUEUE_SIZE = 2;

        private static readonly YieldInstruction WaitInstruction = new WaitForEndOfFrame();
        private static readonly Queue<PoolObject> activateQueue = new Queue<PoolObject>(100);
        private static readonly Queue<PoolObject> deactivateQueue = new Queue<PoolObject>(100);

        public static IEnumerator RunQueue()
        {
            // The loop never exits on its own, so it ends only when its coroutine is stopped.
            while (true)
            {
                for (var i = 0; i < RUNQUEUE_SIZE && activateQueue.Count > 0; i++)
                {
                    activateQueue.Dequeue().GameObject.SetActive(true);
                }

                for (var i = 0; i < RUNQUEUE_SIZE && deactivateQueue.Count > 0; i++)
                {
                    var po = deactivateQueue.Dequeue();
                    po.GameObject.SetActive(false);
                    // The object is returned to its pool only after being hidden, so a reused
                    // object starts inactive.
                    po.Pool.Push(po);
                }

                yield return WaitInstruction;
            }
        }

        public static void Activate(PoolObject poolObject)
        {
            activateQueue.Enqueue(poolObject);
        }

        public static void Deactivate(PoolObject poolObject)
        {          
            deactivateQueue.Enqueue(poolObject);
        }
    }
}
