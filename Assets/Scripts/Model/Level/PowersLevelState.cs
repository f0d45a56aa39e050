/*
 * Runs the power-up screen of the main menu. It swaps the main panel for the powers panel, wires
 * the back, action and select buttons of each power row, and spends player currency to buy
 * power-ups or add charges. Back starts a new game through the controller.
 */
using System.Collections.Generic;
using Assets.Scripts.Helper;
using Assets.Scripts.Model.Player;
using Assets.Scripts.Runtime;
using GameModel;
using UnityEngine;

namespace Assets.Scripts.Model.Level
{
	public class PowersLevelState : InterfaceLevelState
	{
		public PowersLevelState(LevelController controller)
			: base(controller)
		{
		}

		public override void PostInitialize()
		{
			MainMenuBinding menu = controller.MainMenuBinding;
			menu.Panel.SetActive(false);
			menu.PanelPowers.SetActive(true);
			menu.ButtonPowers.SetActive(false);
			menu.UpdatePowerRows(controller.Player, true);
			UIEventListener.Get(menu.ButtonPowersBack).onClick = OnBackClicked;
			foreach (KeyValuePair<PowerUpType, PowerRowBinding> pair in menu.MapPowerRows)
			{
				// Copied into a local so each row's delegates capture their own power type rather
				// than a shared loop variable.
				PowerUpType powerType = pair.Key;
				UIEventListener.Get(pair.Value.ButtonAction).onClick = delegate { OnPowerAction(powerType); };
				UIEventListener.Get(pair.Value.ButtonSelect).onClick = delegate { OnPowerSelect(powerType); };
			}
		}

		private void OnPowerSelect(PowerUpType powerType)
		{
			if (ignoreEvents)
			{
				return;
			}
			// Only a purchased power-up can become selected; the rows are redrawn either way.
			if (SerializationHelper.PlayerModel.PurchasedPowerUp[powerType])
			{
				SerializationHelper.PlayerModel.SelectedPowerUp = powerType;
			}
			controller.MainMenuBinding.UpdatePowerRows(controller.Player, false);
		}

		private void OnPowerAction(PowerUpType powerType)
		{
			if (ignoreEvents)
			{
				return;
			}
			PlayerModel playerModel = SerializationHelper.PlayerModel;
			PowerUpBinding powerUp = controller.Player.MapPowers[powerType];
			// The first press buys the power-up with CurrencyGreater. Later presses add one charge
			// for CurrencyMain and are refused when funds are short or the power-up already has
			// five charges. Example: with 4 charges, a BoostCost of 10 and CurrencyMain 30, a
			// press gives 5 charges and leaves 20; the next press does nothing.
			if (!playerModel.PurchasedPowerUp[powerType])
			{
				int cost = Mathf.RoundToInt(powerUp.PurchaseCost);
				if (cost > playerModel.CurrencyGreater)
				{
					return;
				}
				playerModel.PurchasedPowerUp[powerType] = true;
				playerModel.CurrencyGreater -= cost;
			}
			else
			{
				int cost = Mathf.RoundToInt(powerUp.BoostCost);
				int charges;
				if (cost > playerModel.CurrencyMain || (playerModel.PowerUpCharges.TryGetValue(powerType, out charges) && charges >= 5))
				{
					return;
				}
				playerModel.PowerUpCharges[powerType] = charges + 1;
				playerModel.CurrencyMain -= cost;
			}
			controller.MainMenuBinding.UpdatePowerRows(controller.Player, false);
		}

		public override void Destroy()
		{
			MainMenuBinding b = controller.MainMenuBinding;
			UIEventListener.Get(b.ButtonPowersBack).onClick = null;
			foreach (KeyValuePair<PowerUpType, PowerRowBinding> pair in b.MapPowerRows)
			{
				UIEventListener.Get(pair.Value.ButtonAction).onClick = null;
			}
		}

		private void OnBackClicked(GameObject go)
		{
			if (ignoreEvents)
			{
				return;
			}
			// Set first so that further clicks or back presses are ignored while the new game
			// starts.
			ignoreEvents = true;
			controller.StartNewGame(false);
		}

		public override void OnBackPressed()
		{
			if (!ignoreEvents)
			{
				OnBackClicked(null);
			}
		}
	}
}
