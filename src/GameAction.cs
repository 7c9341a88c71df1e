/// <summary>
/// Enumerates actions the game can trigger, with none at 0: restarts and runs, opening shops and
/// windows, highlights, social and referral steps, purchases, map unlocks, tutorial steps and event
/// logging.
/// </summary>
public enum GameAction
{
	none,
	restartGame,
	startRun,
	openShopGold,
	openShopHearts,
	openShopSkulls,
	loginFacebook,
	openExternLink,
	highlightLevelUpChar,
	highlightLevelUpMount,
	highlightGetMount,
	highlightGetSecondPet,
	highlightSummon,
	openFriendInvite,
	openMountsWindow,
	openCharacterWindow,
	openChangeNameWindow,
	openEnterReferralCodeWindow,
	openInviteFriendByReferral,
	openPetsWindow,
	openLevelUpOverview,
	openLeaderboardsWindow,
	openInbox,
	openSelectOwnCountryWindow,
	summonFreeNormalPet,
	fbShareMessage,
	purchaseInAppProduct,
	mapStartProgressLocked,
	mapUnlock,
	processNextTutorialStep,
	logEvent,
	logEventAsync,
	finishTutorialId,
	lockWindowRewardWhileAnimation
}
