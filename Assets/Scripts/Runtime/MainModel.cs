/*
 * Acts as the scene-wide hub: Start publishes the component through the static Instance, picks the
 * localization language from the Android activity's locale and creates the game services object,
 * and static helpers elsewhere reach other components through Instance. It also paces pooled
 * object activation: Activate and Deactivate enqueue objects, and Update drains up to five of each
 * queue per timed cycle, returning deactivated objects to their pool. ImmediateActivation drains
 * both queues at once.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Helper;
using Assets.Scripts.Model.Common;
using Assets.Scripts.Model.Level;
using Assets.Scripts.Model.Player;
using UnityEngine;

namespace Assets.Scripts.Runtime
{
    public class MainModel: MonoBehaviour
    {
        public static MainModel Instance;

        public Sounds Sounds;
        public LevelController LevelController;
        public PlayerController PlayerController;
        public CameraRepeater CameraRepeater;
        public AdSupport AdSupport;

        public IGameServices GameServices;

        [NonSerialized, HideInInspector]
        public bool FacebookInitialized;

        /// <summary>
        /// Pending pool objects; Awake creates both queues with room for 100, and they grow beyond
        /// that as needed.
        /// </summary>
        private Queue<PoolObject> activateQueue;
        private Queue<PoolObject> deactivateQueue;

        private float activationTime;

        private void Awake()
        {
            activateQueue = new Queue<PoolObject>(100);
            deactivateQueue = new Queue<PoolObject>(100);
        }

        private void Start()
        {
            // Global audio starts muted; Sounds.UpdateAfterInit sets it again from the pause flag.
            AudioListener.volume = 0.0f;
            Localization.language = "English";
            Debug.Log("unity/Thief: Started");
            // Instance is assigned only here, so the static Activate, Deactivate and
            // ImmediateActivation calls need Start to have run first.
            Instance = this;
            Application.targetFrameRate = 60;
            Application.runInBackground = true;

            var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            var locale = currentActivity.Get<string>("locale");
            Debug.Log("Locale: " + locale);

            // Only these three locale strings select Russian; any other value falls back to
            // English.
            if (locale == "ru" || locale == "rus" || locale == "Russian")
            {
                Localization.language = "Russian";
            }
            else
            {
                Localization.language = "English";
            }

            GameServices = new AndroidGameServices();
        }

        public static string GetLocal(string key)
        {
            return Localization.Get(key);
        }

        private void OnBillingItemsResult(string result)
        {
}

        private void OnBillingBuyResult(string result)
        {
        }

        private void OnBillingConsumeResult(string result)
        {
        }

        /// <summary>
        /// Forwards the sign-in result to the services object created in Start.
        /// </summary>
        private void GameServicesSignInFailed()
        {
            GameServices.OnSignInFailed();
        }

        private void GameServicesSignInSucceeded()
        {
            GameServices.OnSignInSucceeded();
        }

        private void Update()
        {
            if (activationTime > 0)
            {
                activationTime -= Time.deltaTime;
                return;
            }

            // Sets the gap between cycles to 0.3/9, about 0.033 s; at 60 fps the next two frames
            // only count it down, so the queues drain roughly every third frame.
            activationTime = 0.3f/9.0f;

            const int numActivatedPerCycle = 5;
            for (int i = 0; (i < numActivatedPerCycle) && (activateQueue.Count > 0); i++)
            {
                var activatedPoolObject = activateQueue.Dequeue();
                activatedPoolObject.GameObject.SetActive(true);
            }

            for (int i = 0; (i < numActivatedPerCycle) && (deactivateQueue.Count > 0); i++)
            {
                var deactivatedPoolObject = deactivateQueue.Dequeue();
                deactivatedPoolObject.GameObject.SetActive(false);
                // The object is hidden before it is pushed back to its pool, in the queued,
                // instant and immediate paths alike.
                deactivatedPoolObject.Pool.Push(deactivatedPoolObject);
            }
        }

        public static void Activate(PoolObject poolObject)
        {
            Instance.activateQueue.Enqueue(poolObject);
        }

        /// <summary>
        /// With instant set the object is hidden and pooled now; otherwise it waits in the queue
        /// for an Update cycle.
        /// </summary>
        public static void Deactivate(PoolObject poolObject, bool instant)
        {
            if (instant)
            {
                poolObject.GameObject.SetActive(false);
                poolObject.Pool.Push(poolObject);
            }
            else
            {
                Instance.deactivateQueue.Enqueue(poolObject);
            }
        }

        /// <summary>
        /// Empties both queues without the throttle, activations first, then deactivations.
        /// </summary>
        public static void ImmediateActivation()
        {
            while (Instance.activateQueue.Count > 0)
            {
                var activatedPoolObject = Instance.activateQueue.Dequeue();
                activatedPoolObject.GameObject.SetActive(true);
            }

            while (Instance.deactivateQueue.Count > 0)
            {
                var deactivatedPoolObject = Instance.deactivateQueue.Dequeue();
                deactivatedPoolObject.GameObject.SetActive(false);
                deactivatedPoolObject.Pool.Push(deactivatedPoolObject);
            }
        }
    }
}
