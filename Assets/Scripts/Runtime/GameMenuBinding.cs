/*
 * Holds references to the in-game HUD and game-over widgets and controls the best-score popup,
 * whose tweeners are cached once in Awake and rewound each time the popup is shown or hidden.
 */
using UnityEngine;

namespace Assets.Scripts.Runtime
{
    public class GameMenuBinding : MonoBehaviour
    {
        public GameObject Panel;
        public UISprite SpritePower;
		public GameObject ButtonPause;
		public UILabel LabelDistance;
		public UILabel LabelCoins;
        public GameObject BestScorePopup;

        [System.NonSerialized]
        [HideInInspector]
        public UITweener[] BestScoreTween;

        public GameObject PanelGameOver;
		public GameObject ButtonGameOverRespawn;
		public UILabel LabelGameOverCoins;
        public UILabel LabelGameOverPrice;
        public GameObject ButtonGameOverQuit;
        public UILabel LabelGameOverQuit;
        public GameObject WindowGameOverResults;
        public GameObject ButtonGameOverReplay;

        public UILabel LabelGameOverDistance;
        public UILabel LabelGameOverGems;

        public GameObject PanelTutorial;

        private void Awake()
        {
            // Passing true includes tweeners on inactive children, so they are found even while
            // the popup is hidden.
            BestScoreTween = BestScorePopup.GetComponentsInChildren<UITweener>(true);
        }

	    public void ShowBestScore(bool show)
        {
            BestScorePopup.SetActive(show);
            
            // Null until Awake has run, since the field is not serialized.
            if (BestScoreTween == null) return;

            foreach (UITweener tween in BestScoreTween)
            {
                tween.ResetToBeginning();
            }
        }
        
        public void HideBestScore()
        {
            BestScorePopup.SetActive(false);

            if (BestScoreTween == null) return;

            foreach (UITweener tween in BestScoreTween)
            {
                // Hiding also re-enables every tween before rewinding it, which ShowBestScore does
                // not.
                tween.enabled = true;
                tween.ResetToBeginning();
            }
        }
    }
}
