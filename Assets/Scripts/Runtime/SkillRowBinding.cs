/*
 * Holds the widgets of one skill row; MainMenuBinding fills them and shows one SpriteValues pip
 * per skill point.
 */
using UnityEngine;

namespace Assets.Scripts.Runtime
{
    public class SkillRowBinding : MonoBehaviour
    {
        public UISprite SpriteIcon;
        public UILabel LabelName;
        public UILabel LabelDesc;
        public GameObject[] SpriteValues;
        public GameObject ButtonPlus;
        public UILabel LabelPrice;

        public UIDragScrollView DragScrollView;
    }
}
