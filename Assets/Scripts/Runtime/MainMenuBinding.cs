/*
 * Drives the main menu's skill and power-up shop lists from the saved player model. The first time
 * each list is updated, rows are instantiated from a prefab under a scroll root, stacked downward,
 * and stored in a map keyed by skill or power type. Every later update looks the rows up in that
 * map and rewrites icons, pips, prices, labels and buttons from SerializationHelper.PlayerModel
 * and the PlayerController's definitions. When asked, the scroll view is reset by a coroutine that
 * runs on MainModel.Instance two frames later. The remaining fields are scene references for
 * panels, buttons and labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Helper;
using Assets.Scripts.Model.Common;
using Assets.Scripts.Model.Player;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Runtime
{
    public class MainMenuBinding : MonoBehaviour
    {
        public GameObject PanelInitialize;
        public GameObject Panel;
        public GameObject ButtonSettings;
        public GameObject PanelSettings;

        public GameObject ButtonSounds;
        public UISprite SpriteSounds;
        public GameObject ButtonMusic;
        public UISprite SpriteMusic;
        public string SpriteSoundOn;
        public string SpriteSoundOff;

        public GameObject ButtonTutorial;
        public GameObject SpriteCheckTutorial;
        public GameObject ButtonSettingsBack;

        public GameObject ButtonSkills;
        public GameObject PanelSkills;
        public UILabel LabelSkillsCurrency;

        public GameObject ScrollSkillsRoot;
        public GameObject SkillRowPrefab;
        public float ScrollSkillsY;
        public float SkillRowHeight;

        /// <summary>
        /// Built at runtime by CreateSkillRows and never serialized; a null or empty map makes
        /// UpdateSkillRows build the rows again.
        /// </summary>
        [NonSerialized, HideInInspector]
        public Dictionary<SkillType, SkillRowBinding> MapSkillRows;
        public GameObject ButtonSkillsBack;

        public GameObject ButtonScores;
        public GameObject PanelScores;
        public UILabel LabelScoreTotal;
        public UILabel LabelScoreDistance;
        public UILabel LabelScorePureDistance;
        public UILabel LabelScoreLifetime;
        public UILabel LabelScoreHardcore;
        public GameObject ButtonScoresBack;

        public GameObject ButtonPowers;
        public GameObject PanelPowers;
        public UILabel LabelPowersCurrencyMain;
        public UILabel LabelPowersCurrencyGreater;
        public PowerIconBinding[] PowerIcons;
        public GameObject PowerRowPrefab;
        public GameObject ScrollPowersRoot;
        public float ScrollPowersY;
        public float PowerRowHeight;
        /// <summary>
        /// Runtime-only map from power type to its row, built by CreatePowerRows on the first
        /// UpdatePowerRows call.
        /// </summary>
        [NonSerialized, HideInInspector]
        public Dictionary<PowerUpType, PowerRowBinding> MapPowerRows;
        public GameObject ButtonPowersBack;

        public Transform PlayerHead;
        public GameObject SpeechBubble;

        public GameObject ButtonRate;

        public GameObject ButtonHardcore;

        /// <summary>
        /// Refreshes every skill row from the saved points; the controller's Skills must be the
        /// same set used to build the rows, since each type is looked up in MapSkillRows by
        /// indexer.
        /// </summary>
        public void UpdateSkillRows(PlayerController playerController, bool resetScrollView)
        {
            if ((MapSkillRows == null) || (MapSkillRows.Count == 0))
            {
                CreateSkillRows(playerController);
            }

            foreach (var skill in playerController.Skills)
            {
                var row = MapSkillRows[skill.Type];

                var points = SerializationHelper.PlayerModel.GetSkill(skill.Type);

                // Five points is the cap here: the plus button disappears once a skill reaches it.
                row.ButtonPlus.SetActive(points < 5);
                row.SpriteIcon.spriteName = GetSpriteName(skill, points);
                // GetCost is cast to int, so a fractional price is truncated before formatting,
                // e.g. 149.9 shows as 149.
                row.LabelPrice.text = StringPool.GetSimpleNumber((int) skill.GetCost(points));

                // Lights the first points pips: with 3 points and 5 pips, indices 0 to 2 are shown
                // and 3 to 4 hidden.
                for (int i = 0; i < row.SpriteValues.Length; i++)
                {
                    row.SpriteValues[i].SetActive(i < points);
                }

                row.LabelDesc.text = GetSkillText(skill, points);
            }

            LabelSkillsCurrency.text = StringPool.GetSimpleNumber(SerializationHelper.PlayerModel.CurrencyMain);

            if (resetScrollView)
            {
                // The reset runs on MainModel's object, so it does not depend on this menu's
                // object staying active.
                MainModel.Instance.StartCoroutine(ResetPosition(ScrollSkillsRoot));
            }
        }

        /// <summary>
        /// Delays the scroll reset until two frames have ended, after the rows were changed.
        /// </summary>
        private static IEnumerator ResetPosition(GameObject scrollRoot)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // The root may have been destroyed during the wait; Unity's object test catches that
            // and ends the coroutine.
            if (!scrollRoot)
            {
                yield break;
            }

            var scrollView = scrollRoot.GetComponent<UIScrollView>();
            if (scrollView)
            {
                scrollView.ResetPosition();
            }
        }

        /// <summary>
        /// Builds the row description from the localized text of PerValueDescriptionKey and the
        /// skill's effect at these points; a description type not listed returns the text
        /// unformatted.
        /// </summary>
        private static string GetSkillText(SkillBinding skill, int points)
        {
            var value = skill.GetEffect(points);

            switch (skill.DescriptionType)
            {
                default:
                    return MainModel.GetLocal(skill.PerValueDescriptionKey);

                case SkillDescriptionType.SingleTime:
                case SkillDescriptionType.SingleAmount:
                    return string.Format(MainModel.GetLocal(skill.PerValueDescriptionKey), StringPool.GetSimpleNumber((int) value));

                // Percent effects are stored as fractions: 0.25 becomes 25, and 0.257 truncates to
                // 25.
                case SkillDescriptionType.SinglePercent:
                    return string.Format(MainModel.GetLocal(skill.PerValueDescriptionKey), StringPool.GetSimpleNumber((int) (value * 100)));

                case SkillDescriptionType.MultipleDistance:
                    // Each point level has its own localized string, found by appending a space
                    // and the points, so 3 points looks up the key followed by " 3".
                    return string.Format(MainModel.GetLocal(skill.PerValueDescriptionKey + " " + points), StringPool.GetSimpleNumber((int) value));

            }
        }

        /// <summary>
        /// Instantiates one row per skill in array order, placing row i at ScrollSkillsY minus i
        /// row heights: with Y 100 and height 40, rows sit at 100, 60, 20 and so on.
        /// </summary>
        private void CreateSkillRows(PlayerController playerController)
        {
            MapSkillRows = new Dictionary<SkillType, SkillRowBinding>();
            for (int i = 0; i < playerController.Skills.Length; i++)
            {
                var go = (GameObject) Instantiate(SkillRowPrefab);
                go.transform.parent = ScrollSkillsRoot.transform;
                // Setting the parent keeps the world scale, so the local scale is reset to match
                // the parent's.
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = new Vector3(0, ScrollSkillsY - SkillRowHeight*i, 0);

                var row = go.GetComponent<SkillRowBinding>();
                var skill = playerController.Skills[i];

                // Two skills with the same type would make Add throw, leaving the map half built.
                MapSkillRows.Add(skill.Type, row);

                row.LabelName.text = MainModel.GetLocal(skill.NameKey);
                row.DragScrollView.scrollView = ScrollSkillsRoot.GetComponent<UIScrollView>();
            }
        }

        /// <summary>
        /// Distance-type skills have one icon per level, named like their description keys; all
        /// other types use a single icon.
        /// </summary>
        private static string GetSpriteName(SkillBinding skill, int points)
        {
            switch (skill.DescriptionType)
            {
                case SkillDescriptionType.MultipleDistance:
                    return skill.IconKey + " " + points;
            }
            return skill.IconKey;
        }

        /// <summary>
        /// Refreshes one row per entry in PowerIcons, so only powers listed there appear; rows are
        /// built first if the map is null or empty.
        /// </summary>
        public void UpdatePowerRows(PlayerController playerController, bool resetScrollView)
        {
            if ((MapPowerRows == null) || (MapPowerRows.Count == 0))
            {
                CreatePowerRows(playerController);
            }

            var playerModel = SerializationHelper.PlayerModel;
            foreach (var powerIcon in PowerIcons)
            {
                var type = powerIcon.Type;

                powerIcon.Icon.SetActive(type == playerModel.SelectedPowerUp);

                var row = MapPowerRows[type];

                var charges = playerModel.PowerUpCharges[type];
                for (int i = 0; i < row.SpriteValues.Length; i++)
                {
                    row.SpriteValues[i].SetActive(i < charges);
                }

                // Purchase state picks the row's mode: unpurchased rows show the buy label, the
                // purchase price in the greater currency and the purchase check; purchased rows
                // show the charge label, the boost price in the main currency and the select
                // button.
                var isPurchased = playerModel.PurchasedPowerUp[type];

                row.LabelAction.text = MainModel.GetLocal(isPurchased ? row.ChargeKey : row.BuyKey);

                var powerUp = playerController.MapPowers[type];

                row.LabelPrice.text = StringPool.GetSimpleNumber(Mathf.RoundToInt(isPurchased
                    ? powerUp.BoostCost
                    : powerUp.PurchaseCost));

                row.SpriteCurrency.spriteName = isPurchased ? row.CurrencyMain : row.CurrencyGreater;

                row.CheckSelect.SetActive(type == playerModel.SelectedPowerUp);
                row.CheckPurchase.SetActive(!isPurchased);

                row.ButtonSelect.SetActive(isPurchased);
                // The action button stays for buying, or for charging while below five charges: a
                // purchased power with 5 charges hides it.
                row.ButtonAction.SetActive((!isPurchased) || (charges < 5));
            }

            LabelPowersCurrencyMain.text = StringPool.GetSimpleNumber(playerModel.CurrencyMain);
            LabelPowersCurrencyGreater.text = StringPool.GetSimpleNumber(playerModel.CurrencyGreater);

            if (resetScrollView)
            {
                MainModel.Instance.StartCoroutine(ResetPosition(ScrollPowersRoot));
            }
        }

        private void CreatePowerRows(PlayerController playerController)
        {
            MapPowerRows = new Dictionary<PowerUpType, PowerRowBinding>();
            for (int i = 0; i < PowerIcons.Length; i++)
            {
                var go = (GameObject) Instantiate(PowerRowPrefab);
                go.transform.parent = ScrollPowersRoot.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = new Vector3(0, ScrollPowersY - PowerRowHeight * i, 0);

                var row = go.GetComponent<PowerRowBinding>();
                var powerUp = playerController.MapPowers[PowerIcons[i].Type];

                // A power that is not selectable is only logged; its row is still created and
                // mapped.
                if (!powerUp.IsSelectable)
                {
                    Debug.Log("wrong power icon, power is not selectable: " + powerUp.Type);
                }

                MapPowerRows.Add(powerUp.Type, row);

                row.SpriteIcon.spriteName = powerUp.IconKey;
                row.LabelName.text = MainModel.GetLocal(powerUp.NameKey);

                // Effect is a multiplier: 1.25 yields 25 for the description's percent.
                var percent = Mathf.RoundToInt((powerUp.Effect - 1)*100);
                row.LabelDesc.text = string.Format(MainModel.GetLocal(powerUp.DescKey), StringPool.GetSimpleNumber(percent));
                row.DragScrollView.scrollView = ScrollPowersRoot.GetComponent<UIScrollView>();
            }
        }
    }
}
