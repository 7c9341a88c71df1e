/*
 * Fills one buff shop entry from its store data and shows either a purchase button or a countdown.
 * SetData must run first, since it stores the short code and store controller that TimerFinished
 * and ButtonBuyTouched use later. When the countdown ends, the buff is removed from user data and
 * a buff update event is raised.
 */
using UnityEngine;
using System.Collections;

public class BuffElementController : MonoBehaviour
{
    public GameObject goCounter;
    public tk2dTextMesh textCounter;
    public tk2dSprite spriteIcon;
    public tk2dTextMesh textDesc;
    public tk2dTextMesh textName;
    public tk2dTextMesh textCost;
    public tk2dUIItem buttonPurchase;

    Hashtable htData;
    string virtualItemShortCode;
    SWTimer timer;
    PPUStoreController storeController;

    public void SetData(string shortCode, Hashtable data, PPUStoreController ppusc)
    {
        storeController = ppusc;
        virtualItemShortCode = shortCode;
        htData = data;
        string iconName = (string)htData["icon"];
        // An icon name missing from the sprite collection falls back to a half-transparent red
        // Gacha sprite and disables purchasing.
        if (spriteIcon.Collection.GetSpriteIdByName(iconName, -1) >= 0)
        {
            spriteIcon.SetSprite(iconName);
        }
        else
        {
            spriteIcon.SetSprite("Gacha");
            spriteIcon.color = new Color(1, 0, 0, 0.5f);
            buttonPurchase.enabled = false;
        }
        textName.text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(data["name"]));
        textDesc.text = SWHelper.GetLocalizedString(SWHelper.SafeStringCast(data["desc"]));
        textCost.text = SWHelper.GetPriceStringForVirtualItem(data);

        // A lock time takes precedence; only when it is 0 is the active buff's remaining time
        // used. A positive value from either starts a countdown and hides the purchase button.
        int remainingTime = SWUserData.shared.GetLockedTimeForBuff(shortCode);
        if (remainingTime == 0)
        {
            remainingTime = SWUserData.shared.GetActiveBuffRemainingTime(shortCode);
        }
        if (remainingTime > 0)
        {
            timer = new SWTimer();
            timer.GOTimerDisplay = goCounter;
            timer.textCounter = textCounter;
            timer.SetTimer(remainingTime);
            // The timer calls TimerFinished on this GameObject by name when it reaches zero.
            timer.SetCallbackReceiverTimerFinished(gameObject, "TimerFinished", null);
            buttonPurchase.gameObject.SetActive(false);
        }
        else
        {
            goCounter.SetActive(false);
            buttonPurchase.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Buy");
        }
    }

    void TimerFinished()
    {
        SWUserData.shared.DeleteActiveBuff(virtualItemShortCode);
        SWGM.shared.RaiseEvent_UpdateBuffs();
        timer = null;
    }

    void ButtonBuyTouched()
    {
        storeController.ButtonPurchaseBuff(virtualItemShortCode);
    }
}
