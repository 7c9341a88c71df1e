/*
 * Plays a pet-summon sequence for one pet. Init stores the pet's short code, sets the preview
 * sprite from the pet's 'prvname' and hides it, freezes the Spine animation and locks the window.
 * Init must run before pop-in, because the later steps use the stored code. Once pop-in finishes,
 * a sound and four particle systems start and two coroutines run side by side. The preview appears
 * after 1.6 seconds, and after 4 seconds a pet details window for the same pet is appended, pet
 * views are refreshed and this window pops out.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using GameSparks.Core;
using HedgehogTeam.EasyTouch;
using UnityEngine;

public class WindowSummon : Window
{
    #region Members
    public SkeletonAnimation saSummon;
    public tk2dSprite petPreview;
	public ParticleSystem ps1;
	public ParticleSystem ps2;
	public ParticleSystem ps3;
	public ParticleSystem ps4;

    private string shortCode;
    #endregion

    #region Init
    public void Init(string petShortCode)
    {
        this.shortCode = petShortCode;

        Hashtable htPet = SWVStoreData.shared.GetPetData(petShortCode);
        string petPreviewName = (string)htPet["prvname"];
        petPreview.SetSprite(ResourceHolder.sharedHolder.scdPetPreview, petPreviewName);
        petPreview.gameObject.SetActive(false);

        saSummon.timeScale = 0f;

        Lock();
    }
    #endregion
    #region PopIn Callback
    public override void OnPopInFinished()
    {
        SWDebug.Log("ON Pop in");

        MasterAudio.PlaySound("Summon Pet");
        ps1.Play();
        ps2.Play();
        ps3.Play();
        ps4.Play();
        StartCoroutine(PlayAnimation());
        StartCoroutine(ShowPet());
    }

    IEnumerator ShowPet()
    {
        yield return new WaitForSeconds(1.6f);

        petPreview.gameObject.SetActive(true);

        yield return null;
    }

    IEnumerator PlayAnimation()
    {
        saSummon.timeScale = 1f;
        
        yield return new WaitForSeconds(4f);

        SWDebug.Log("Add Window");
        WindowPetDetails window = windowManager.CreatePetsDetailsWindow();
        window.Init(shortCode, false);
        windowManager.InsertWindowAtTheEnd(window, WindowPosition.UseWindowLocalPosition);
        

        SWGM.shared.RaiseEvent_UpdatePetViews();

        popOut();
    }

    #endregion
}
