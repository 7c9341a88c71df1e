/*
 * Holds inspector references to one shop entry's banner, texts, sprites and reward view, plus a
 * Hashtable of entry data hidden from the inspector; it has no behaviour of its own.
 */
using UnityEngine;
using System.Collections;

public class ShopEntryController : MonoBehaviour 
{
	public GameObject				goBonusBanner;
	public tk2dTextMesh				textBonusBanner;
	
	public tk2dTextMesh				textAmountAndType;
	public tk2dTextMesh				textSubBonus;
	public tk2dTextMesh				textPrice;
	public tk2dTextMesh				textBuy;
	
	public tk2dSlicedSprite			spritePortraitBackground;

	public GameObject				goProposal;
	public tk2dTextMesh				textProposal;
	public tk2dSprite				bgProposal;
	
	public tk2dSprite				spritePortraitIcon;
	public tk2dClippedSprite		clippedSpriteIcon;
	public RewardElementController	baseReward;
	
	[HideInInspector]
	public Hashtable				htData;
}
