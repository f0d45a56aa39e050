/*
 * Holds scene references for the pause panel, its countdown label, the resume and quit buttons and
 * the quit confirmation window.
 */
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Runtime
{
    public class PauseMenuBinding : MonoBehaviour
    {
        public GameObject Panel;
        public UILabel LabelCountdown;
        
        public GameObject ButtonResume;
        public GameObject ButtonQuit;
        public GameObject SpriteDarkCover;

        public GameObject WindowQuitConfirm;
        public GameObject ButtonQuitYes;
        public GameObject ButtonQuitNo;
    }
}
