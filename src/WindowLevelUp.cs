/*
 * Shows the level-up window for a character or a mount. Init fills the headline, description,
 * advantage text and preview sprite from store data for the given short code and level. The OK
 * button opens the level-up overview and closes this window. Tutorial events fire when the pop-in
 * and pop-out finish, and the fireworks stay off from Awake until the pop-in ends.
 */
using System.Collections;
using UnityEngine;

public class WindowLevelUp : Window
{
    public tk2dTextMesh textHeadline;
    public tk2dTextMesh textDescription;
    public tk2dTextMesh textAdvantages;
    public tk2dSprite spriteWatermarkChar;
    public tk2dSprite spriteWatermarkMount;
    public tk2dSprite spriteShadow;
    public GameObject goFireworks;
    public GameObject goButtonOk;

    bool isChar;

    public override void Awake()
    {
        base.Awake();
        goFireworks.SetActive(false);
    }

    public override void OnPopInFinished()
    {
        TutorialManager.HandleTutorial("windowOpenedLevelUp");
        base.OnPopInFinished();
        goFireworks.SetActive(true);
    }

    public override void OnPopOutFinished()
    {
        TutorialManager.HandleTutorial("windowClosedLevelUp");
        base.OnPopOutFinished();
    }
    
    public void Init(string shortCode, int level)
    { 
        textHeadline.text = Lang.GetText(SWGM.constants.LocDefault,"Level Up","Level Up");

        // Short codes starting with CHAR are characters and anything else is a mount, which also
        // gets a shadow twice as wide (1.5 against 0.75).
        isChar = shortCode.StartsWith("CHAR");
        spriteShadow.scale = new Vector3((isChar ? 0.75f : 1.5f), 0.5f, 1);
        
        Hashtable htData = isChar ? SWVStoreData.shared.GetCharacterData(shortCode) : SWVStoreData.shared.GetMountData(shortCode);
        Hashtable htLvlBook = isChar ? SWVStoreData.shared.GetGameDataLevelUpCharacters() : SWVStoreData.shared.GetGameDataLevelUpMounts();
        // Level data is keyed "l" plus the level, so level 5 reads "l5".
        Hashtable htLevel = (Hashtable) htLvlBook["l" + level];

        string desc = Lang.GetText(SWGM.constants.LocDefault,"#name# is now level #val#","#name# is now level #val#");
        desc = desc.Replace("#name#", (string) htData["name"]);
        desc = desc.Replace("#val#", "" + level);

        textDescription.text = desc;

        string potentialStr = SWVStoreData.shared.GetAdvantageDescription(htLevel, true, false);
        // Every fifth level except 20 also announces a new look, for example 5, 10, 15 and 25.
        if(level != 20 && level % 5 == 0) {
            potentialStr += SWGM.constants.charColorPink + "+ " + SWHelper.GetLocalizedString("new Look");
        }
        textAdvantages.text = potentialStr;
        
        string previewSpriteName = isChar ? SWHelper.GetCharacterPreviewSpriteName(shortCode, level) : SWHelper.GetMountPreviewSpriteName(shortCode, level);
        // Only the matching watermark shows; the other one's renderer is turned off.
        if(isChar) {
            spriteWatermarkChar.SetSprite(ResourceHolder.sharedHolder.scdCharacterPreview, previewSpriteName);
            spriteWatermarkMount.GetComponent<Renderer>().enabled = false;
        } else {
            spriteWatermarkChar.GetComponent<Renderer>().enabled = false;
            spriteWatermarkMount.SetSprite(ResourceHolder.sharedHolder.scdMountPreview, previewSpriteName);
        }
    }

    void ButtonOkPressed()
    {
        TutorialManager.InterfaceButtonPressed("Window:LevelUp:Close");
        // Reopens the level-up overview it came from, with "windowOrder" "end", before popping out.
        int fixedIndex = (int) GameAction.openLevelUpOverview;
        Hashtable args = new Hashtable();
        args.Add("windowOrder", "end");
        WindowManager.ProcessGameAction((GameAction) fixedIndex, args);
        popOut();
    }
}
