/*
 * Drives a summon pet button: Start picks token type 0 (normal) or 1 (premium) and writes the
 * localized cost label, and a press buys one summon token with coins. The purchase runs as nested
 * async calls: buy the token, send an EVT_SUMMONPET event for each bought item, reload account
 * details, then update currencies and open a summon window for the pet id in the event's
 * scriptData. _buttonLocked blocks repeated presses from the moment of a press until the purchase
 * callback ends or fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class ButtonSummonController : MonoBehaviour
{
    public SummonButtonType buttonType;
    public tk2dTextMesh textSummon;
    private WindowManager windowManager;
    private int tokenType;
    
    private bool _buttonLocked;

	void Start ()
	{
        if (buttonType == SummonButtonType.normal)
        {
            tokenType = 0;
        }
        else
        {
            tokenType = 1;
        }
        windowManager = WindowManager.current;

        // textSummon
        string formatString = buttonType == SummonButtonType.normal ? "format_summon_normal" : "format_summon_premium";
        // Example: a cost of 50 replaces #cost# with "50", and #currency# receives the gold
        // currency character.
        textSummon.text = SWHelper.GetLocalizedPlaceholderExchangedString(formatString, new Hashtable { { "#cost#", "" + SWVStoreData.shared.GetSummonPetCost(tokenType) }, { "#currency#", "" + SWGM.constants.charGold } });
	}

	void ButtonSummonPet ()
	{
        // The tutorial is told of the press before the lock check, so it sees presses even while a
        // purchase is pending.
        TutorialManager.InterfaceButtonPressed("SummonButton");
        if (_buttonLocked)
        {
            return;
        }
        _buttonLocked = true;

        int summonPetCost = SWVStoreData.shared.GetSummonPetCost(tokenType);
        // Coins are checked locally first. Too few coins shows the insufficient-currency alert and
        // releases the lock without contacting the server.
        if (summonPetCost > SWUserData.shared.Coins)
        {
            SWDebug.Log("Open Coin Shop!");
            windowManager.ShowAlertWindow(AlertWindowType.insufficientCurrency1);
            _buttonLocked = false;
        }
        else
        {
            if (tokenType == 0)
            {
                PurchaseSummonToken(SWGM.constants.scTokenSummon);
            }
            else
            {
                PurchaseSummonToken(SWGM.constants.scTokenSummonPremium);
            }
        }
	}

    private void PurchaseSummonToken(string shortCode)
    {
        GameSparksController gsc = GameSparksController.current;
        windowManager.ShowProgressIndicator();
        gsc.StartTimer(".BuyVirtualGoodsRequest");
        gsc.PurchaseItemWithCurrencyAsync(shortCode, 1, 1, (obj) =>
        {
            gsc.StopTimer();
            Hashtable ht = GameSparksController.DictionaryToHashtable(obj);
            gsc.HandleCommonResponse(ht);
            if (!windowManager.HandleErrorWindow(ht))
            {
                _buttonLocked = false;
                return;
            }
            ArrayList boughtItems = (ArrayList)ht["boughtItems"];
            if (boughtItems != null)
            {
                string boughtShortCode;
                foreach (Hashtable boughtItem in boughtItems)
                {
                    boughtShortCode = (string)boughtItem["shortCode"];
                    if (boughtShortCode != null)
                    {
                        Hashtable data = new Hashtable();
                        // The event value is 1 when the bought token is the premium one and 0
                        // otherwise.
                        data.Add("EVT_SUMMONPET", (boughtShortCode.Equals(SWGM.constants.scTokenSummonPremium) ? 1 : 0));
                        gsc.SendAsyncEventRequest("EVT_SUMMONPET", data, delegate(System.Collections.Generic.IDictionary<string, object> res2)
                        {
                            Hashtable logEvent = GameSparksController.DictionaryToHashtable(res2);
                            gsc.HandleCommonResponse(logEvent);
                            if (!windowManager.HandleErrorWindow(logEvent))
                            {
                                return;
                            }
                            new AccountDetailsRequest().Send((AccountDetailsResponse gsResponse) => {
                                Hashtable details = GameSparksController.DictionaryToHashtable(gsResponse.JSONData);
                                gsc.HandleCommonResponse(details);
                                if (details.Contains("error"))
                                {
                                    windowManager.ShowAlertWindow(AlertWindowType.undefinedError);
                                }
                                else
                                {
                                    windowManager.HideProgressIndicator();
                                    SWUserData.shared.SetAccountDetails(details);
                                    SWGM.shared.RaiseEvent_UpdateCurrencies();

                                    // The summoned pet id comes from the event response captured
                                    // by the enclosing callback, not from the account details.
                                    Hashtable scriptData = (Hashtable)logEvent["scriptData"];
                                    if (scriptData != null)
                                    {
                                        string summonedPetId = (string)scriptData["summon"];
                                        WindowSummon ws = windowManager.CreateSummonWindow();
                                        ws.Init(summonedPetId);
                                        windowManager.InsertWindowAsChild(ws, WindowPosition.UseWindowLocalPosition);
                                    }
                                }
                            });
                        }, false);
                    }
                }
            }
            else
            {
                // A response without boughtItems is treated as an undefined error.
                windowManager.ShowAlertWindow(AlertWindowType.undefinedError);
            }
            // The lock is released as soon as the event requests are sent, before their responses
            // arrive and before the summon window opens.
            _buttonLocked = false;
        });
    }
}
