/*
 * Shows and hides the tutorial hint indicators. Each item binds a tutorial type and a gesture to
 * an indicator; Awake collects the indicator's tweeners and indexes the items in MapItems by a
 * TutorialKey, which compares by those two fields, so callers can find an item with one of the
 * predefined keys. Activating or deactivating an item toggles its indicator and restarts its
 * tweens, and the menu's Deactivate forces every item off.
 */
using System.Collections.Generic;
using Assets.Scripts.Model.Common;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Runtime
{
    [System.Serializable]
    public class TutorialMenuItemBinding
    {
        public TutorialType TutorialType;
        public UserMotionType MotionType;
        public GameObject Indicator;

        [HideInInspector]
        public UITweener[] Tween;

        /// <summary>
        /// Tracks whether the indicator is shown, so repeated Activate calls do nothing.
        /// </summary>
        private bool isActive;

        public void Activate()
        {
            if (isActive)
            {
                return;
            }

            isActive = true;

            if (Indicator)
            {
                Indicator.SetActive(true);
            }

            // Tweens restart from their beginning each time the indicator appears or hides.
            foreach (var uiTweener in Tween)
            {
                uiTweener.ResetToBeginning();
            }
        }

        /// <summary>
        /// force skips the state check, hiding the indicator even when the flag already says
        /// inactive, which matters when the flag and the indicator's actual state differ.
        /// </summary>
        public void Deactivate(bool force)
        {
            if (!isActive && !force)
            {
                return;
            }

            isActive = false;

            if (Indicator)
            {
                Indicator.SetActive(false);
            }

            foreach (var uiTweener in Tween)
            {
                uiTweener.ResetToBeginning();
            }
        }
    }

    public class TutorialKey
    {
        private readonly TutorialType tutorialType;
        private readonly UserMotionType motionType;

        public TutorialKey(TutorialType tutorialType, UserMotionType motionType)
        {
            this.tutorialType = tutorialType;
            this.motionType = motionType;
        }

        /// <summary>
        /// Predefined keys; the tilt and double-tap tutorials have no gesture and use None.
        /// </summary>
        public static readonly TutorialKey RoadTurnLeft = new TutorialKey(TutorialType.RoadTurn, UserMotionType.SwipeLeft);
        public static readonly TutorialKey RoadTurnRight = new TutorialKey(TutorialType.RoadTurn, UserMotionType.SwipeRight);
        public static readonly TutorialKey RoadJump = new TutorialKey(TutorialType.RoadJump, UserMotionType.SwipeUp);
        public static readonly TutorialKey RoadSlide = new TutorialKey(TutorialType.RoadSlide, UserMotionType.SwipeDown);
        public static readonly TutorialKey RoadTap = new TutorialKey(TutorialType.RoadTap, UserMotionType.Tap);
        public static readonly TutorialKey RoadTilt = new TutorialKey(TutorialType.RoadTilt, UserMotionType.None);
        public static readonly TutorialKey RoadDoubleTap = new TutorialKey(TutorialType.RoadDoubleTap, UserMotionType.None);

        /// <summary>
        /// Two keys are equal when both fields match, so a new key built from an item's fields
        /// finds the same map entry as these statics.
        /// </summary>
        protected bool Equals(TutorialKey other)
        {
            return tutorialType.Equals(other.tutorialType) && motionType.Equals(other.motionType);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact runtime types must match, so an instance of a subclass never equals a base
            // key.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((TutorialKey) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes the two enum hashes with the multiplier 397; unchecked lets the product
                // wrap instead of throwing.
                return (tutorialType.GetHashCode()*397) ^ motionType.GetHashCode();
            }
        }
    }

    public class TutorialMenuBinding : MonoBehaviour
    {
        public GameObject Panel;
        public TutorialMenuItemBinding[] Items;

        [HideInInspector]
        public Dictionary<TutorialKey, TutorialMenuItemBinding> MapItems;

        private void Awake()
        {
            MapItems = new Dictionary<TutorialKey, TutorialMenuItemBinding>();

            foreach (var item in Items)
            {
                // Includes inactive children, so tweens under a hidden indicator are still
                // collected.
                item.Tween = item.Indicator.GetComponentsInChildren<UITweener>(true);
                // Two items with the same type and gesture would make Add throw.
                MapItems.Add(new TutorialKey(item.TutorialType, item.MotionType), item);
            }
        }

        /// <summary>
        /// Forces every item off regardless of its tracked state.
        /// </summary>
        public void Deactivate()
        {
            foreach (var item in Items)
            {
                item.Deactivate(true);
            }
        }
    }
}
