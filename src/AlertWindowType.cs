/// <summary>
/// Lists alert kinds: a general error, a timeout, shortfalls of currency or fusion gems, and login,
/// timer, file, connection, video, user id and authorization failures.
/// </summary>
public enum AlertWindowType
{
	undefinedError,
	timeout5sec,
	insufficientCurrency1,
	insufficientCurrency2,
	insufficientCurrency3,
	insufficientCurrency6,
	insufficientFusionGems,
	facebookNotAuthenticated,
	timerNotFinished,
	fileNotFound,
	errorCode,
	notConnectedToServer,
	noInternetConnection,
	rewardedVideoFailedToLoad,
	rewardedVideoOutOfVideos,
	userIdNotFound,
	notAuthorized
}
