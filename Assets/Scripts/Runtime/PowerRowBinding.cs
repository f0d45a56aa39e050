/*
 * Holds the widgets of one power-up row that MainMenuBinding fills; CurrencyMain and
 * CurrencyGreater are sprite names and BuyKey and ChargeKey localization keys, chosen by whether
 * the power is purchased.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Runtime
{
    public class PowerRowBinding : MonoBehaviour
    {
        public UISprite SpriteIcon;
        public UILabel LabelName;
        public UILabel LabelDesc;
        public GameObject[] SpriteValues;
        public GameObject ButtonAction;
        public UILabel LabelAction;
        public UILabel LabelPrice;
        public UISprite SpriteCurrency;
        public GameObject ButtonSelect;
        public GameObject CheckSelect;
        public GameObject CheckPurchase;

        public String CurrencyMain;
        public String CurrencyGreater;
        public string BuyKey;
        public string ChargeKey;

        public UIDragScrollView DragScrollView;
    }
}
