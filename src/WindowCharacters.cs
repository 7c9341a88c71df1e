/*
 * Type marked obsolete as an error, so any reference fails to compile; Start only localizes its
 * headline and button.
 */
using System;
using UnityEngine;

[Obsolete("WindowCharacters class is obsolete!", true)]
public class WindowCharacters : WindowPurchase
{
	public override void Start()
	{
		base.Start();
		
		SWHelper.SetShadowText(textHeadline, SWHelper.GetLocalizedString("Characters"));
		buttonClose.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Ok");
	}
	
	public void Init()
	{
	}
}
