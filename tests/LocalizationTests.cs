using System.IO;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// The localization the server offers at the start (EVT_CHECKLOC, then its downloadable): saved as
// the dictionary's .loc file, whose texts the start view then shows.
public class LocalizationTests : GameTest
{
	[Fact]
	public void TheOfferedLocIsSavedAndItsTextsShowWithTheCallersDefaultForAKeyItLacks()
	{
		const string loc = "Missions=Aufträge\nrank_description=Rang #val#: #title#\n";
		AnswersWith(Path.Combine("downloads", "en.loc"), loc);
		StartAtTheStartView();

		Assert.Contains(GSStandIn.SentRequests, r => r.Contains("GetDownloadableRequest") && r.Contains("LOC_EN"));
		Assert.Equal(loc, File.ReadAllText(Path.Combine(Application.persistentDataPath, SWGM.constants.LocDefault + ".loc")));
		Assert.Equal("Aufträge", SWGM.shared.ssc.rvGeneralRightInterfaceController.tmMissions.text);
		// The file has no rank title (titleUserRank_3) and no "Mailbox": each caller's default shows.
		Assert.Equal("Rang 3: titleUserRank_3", SWGM.shared.ssc.statsOverview.textRankDescription.text);
		Assert.Equal("Mailbox", SWGM.shared.ssc.rvGeneralRightInterfaceController.tmMails.text);
	}
}
