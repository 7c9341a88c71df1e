/*
 * Shows one power-up entry in a store: its icon, name, description, price and owned count, with a
 * checkbox that activates it. Toggling the checkbox records the choice in user data and moves the
 * price between the user's balance and the store controller's running totals. SetData must run
 * first, since it stores the controller and short code that ActivatePowerUp uses.
 */
using System;
using System.Collections;
using UnityEngine;

public class PPUElementController : MonoBehaviour
{
	public string shortCode
	{
		get
		{
			return this.virtualItemShortCode;
		}
	}

	public bool disabled
	{
		get
		{
			return this._disabled;
		}
	}

	private void Start()
	{
	}

	public void SetData(string shortCode, Hashtable data, PPUStoreController ppusc)
	{
		this.storeController = ppusc;
		this.virtualItemShortCode = shortCode;
		this.htData = data;
		string iconName = (string)this.htData["icon"];
		// An icon that is not in the collection shows a red, half-transparent placeholder and
		// disables both the entry and its button.
		if (this.spriteIcon.Collection.GetSpriteIdByName(iconName, -1) >= 0)
		{
			this.spriteIcon.SetSprite(iconName);
		}
		else
		{
			this.spriteIcon.SetSprite("Gacha");
			this.spriteIcon.color = new Color(1f, 0f, 0f, 0.5f);
			this._disabled = true;
			base.GetComponent<tk2dUIItem>().enabled = false;
		}
		int virtualItemCount = SWUserData.shared.GetVirtualItemCount(shortCode);
		// The relay power-up has no checkbox while no relay character is set.
		if (shortCode.Equals("PPU_RELAY") && SWUserData.shared.GetRelayCharacterShortCode() == null)
		{
			this.checkbox.gameObject.SetActive(false);
		}
		// Owned items show their count instead of a checkbox. Otherwise, a power-up already marked
		// active is checked again and charged again, without writing to user data.
		if (virtualItemCount > 0)
		{
			this.goCounter.SetActive(true);
			this.textCounter.text = string.Empty + virtualItemCount;
			this.checkbox.gameObject.SetActive(false);
		}
		else
		{
			if (SWUserData.shared.IsPPUActiveInList(shortCode))
			{
				this.checkbox.IsOn = true;
				this.ActivatePowerUp(true, true, false);
			}
			this.goCounter.SetActive(false);
		}
		this.textName.text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(data["name"]));
		this.textDesc.text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(data["desc"]));
		int coinCost = SWHelper.SafeIntCast(data["currency1Cost"]);
		// Displays the coin price if it is positive, otherwise the skull price.
		if (coinCost > 0)
		{
			this.textCost.text = string.Empty + coinCost;
			this.spriteCurrency.SetSprite("Gold");
		}
		else
		{
			int skullCost = SWHelper.SafeIntCast(data["currency2Cost"]);
			this.textCost.text = string.Empty + skullCost;
			this.spriteCurrency.SetSprite("KristallSchaedel");
		}
	}

	public void UpdateData()
	{
		// Refreshes only the owned count, not the checkbox.
		int virtualItemCount = SWUserData.shared.GetVirtualItemCount(this.virtualItemShortCode);
		if (virtualItemCount > 0)
		{
			this.goCounter.SetActive(true);
			this.textCounter.text = string.Empty + virtualItemCount;
		}
		else
		{
			this.goCounter.SetActive(false);
		}
	}

	public Hashtable GetData()
	{
		return this.htData;
	}

	public void CheckboxToggled(tk2dUIItem control)
	{
		this.ActivatePowerUp(this.checkbox.IsOn, true, true);
		TutorialManager.InterfaceButtonPressed("StartScene:PPU:CheckBox:" + this.virtualItemShortCode);
	}

	public void ActivatePowerUp(bool activate, bool affectsCurrency = true, bool isManualSet = false)
	{
		if (isManualSet)
		{
			SWUserData.shared.ActivatePPU(this.shortCode, activate);
		}
		if (affectsCurrency)
		{
			long coinCost = SWHelper.SafeLongCast(SWVStoreData.shared.GetPPUData(this.shortCode)["currency1Cost"]);
			long skullCost = SWHelper.SafeLongCast(SWVStoreData.shared.GetPPUData(this.shortCode)["currency2Cost"]);
			int goldChange = 0;
			// The currency is chosen by the larger cost: coins only when coinCost exceeds
			// skullCost, so ties go to skulls. With coinCost 500, activating takes 500 coins, adds
			// 500 to the store's coin total and animates a -500 gold change.
			if (coinCost > skullCost)
			{
				if (!activate)
				{
					SWUserData.shared.Coins = SWUserData.shared.Coins + coinCost;
					this.storeController.currentPPUCostCurrency1 -= coinCost;
					goldChange = (int)coinCost;
				}
				else
				{
					SWUserData.shared.Coins = SWUserData.shared.Coins - coinCost;
					this.storeController.currentPPUCostCurrency1 += coinCost;
					goldChange = (int)(-coinCost);
				}
			}
			else if (!activate)
			{
				SWUserData.shared.Skulls += skullCost;
				this.storeController.currentPPUCostCurrency2 -= skullCost;
			}
			else
			{
				SWUserData.shared.Skulls -= skullCost;
				this.storeController.currentPPUCostCurrency2 += skullCost;
			}
			// Only coin changes animate in the top HUD, and only when that HUD exists; skull
			// changes and the case without a HUD raise the currency update event.
			if (goldChange != 0)
			{
				if (SWGM.shared.ssc != null)
				{
					SWGM.shared.ssc.TopHud_AnimateGoldChange(goldChange);
				}
				else
				{
					SWGM.shared.RaiseEvent_UpdateCurrencies();
				}
			}
			else
			{
				SWGM.shared.RaiseEvent_UpdateCurrencies();
			}
		}
	}

	public GameObject goCounter;

	public tk2dTextMesh textCounter;

	public tk2dSprite spriteIcon;

	public tk2dTextMesh textDesc;

	public tk2dTextMesh textName;

	public tk2dTextMesh textCost;

	public tk2dSprite spriteCurrency;

	public tk2dUIToggleControl checkbox;

	private Hashtable htData;

	private string virtualItemShortCode;

	private PPUStoreController storeController;

	private bool _disabled;
}
