/*
 * The Obsolete attribute has its error flag set to true, so any use of this type fails to compile;
 * Start only localizes the headline, the cancel-selection label and the close button text.
 */
using System;
using UnityEngine;

[Obsolete("WindowMounts is obsolete!", true)]
public class WindowMounts : WindowPurchase
{
	public tk2dTextMesh textButtonCancelSelection;

	public override void Start ()
	{
		base.Start();
		SWHelper.SetShadowText(this.textHeadline, SWHelper.GetLocalizedString("Mounts"));
		this.textButtonCancelSelection.text = SWHelper.GetLocalizedString("Cancel Selection");
		this.buttonClose.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Ok");
	}

	public void Init()
	{

	}
}
