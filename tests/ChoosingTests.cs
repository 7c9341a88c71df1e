using Example;
using UnityEngine;
using Xunit;

// Choosing what the player runs with, as a player's taps flip the cards' toggles: each choice is
// sent with the chosen one's shortCode (the answers' player owns two characters, two mounts and
// two running pets).
public class ChoosingTests : GameTest
{
	static void TapAndWait(string method, float seconds = 1f)
	{
		ExampleHost.Tap(method);
		StandIn.Run(seconds);
	}

	[Fact]
	public void ChoosingAMountACharacterAndARunningPetSendsItsShortCode()
	{
		StartAtTheStartView();
		// The mounts come dearest first: the wolf, then the bat the player rides.
		TapAndWait("ButtonOpenMountsWindow");
		TapAndWait("ButtonSelectCallback");
		Assert.Equal(1, Sent("\"EVT_SCURMOUNT\":\"MOUNT02\""));
		Assert.Contains("model MountWolf", ExampleHost.Screen());

		// The characters: the vampiress, then the count, the current one.
		TapAndWait("Tab2Callback");
		TapAndWait("ButtonSelectCallback");
		Assert.Equal(1, Sent("\"EVT_SCURCHAR\":\"CHAR02\""));

		// The pets come rarest first: the rat, then the pug, the running pet, and the raven. The
		// rat is chosen in the list, then in its details.
		TapAndWait("Tab3Callback");
		TapAndWait("ButtonSelectCallback");
		TapAndWait("ButtonOpenPetDetailsCallback", 2f);
		TapAndWait("ButtonSelectPressed");
		Assert.Equal(2, Sent("\"EVT_SCURRPET\":\"PET03\""));
		Assert.DoesNotContain("An undefined error occured.", ExampleHost.Screen());
	}
}
