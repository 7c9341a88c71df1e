// Stand-in for the Game Center plug-in (GameCenter, GameCenterEvents): the local player is never authenticated.
// AuthenticateLocalUser answers "did not authenticate"; GenerateIdentityVerificationSignature answers that it failed.
using System;
using UnityEngine;

public class GameCenterEvents : MonoBehaviour
{
	public static event Action<string> authenticationChangedPlayerDidAthenticateWithPlayerID;
	public static event Action authenticationChangedPlayerDidNotAthenticate;
	public static event Action<string, string, string, string> identityVerificationSignatureCreated;
	public static event Action<string> identityVerificationSignatureCreationFailed;

	internal static void RaiseDidNotAuthenticate()
	{
		if (authenticationChangedPlayerDidNotAthenticate != null)
		{
			authenticationChangedPlayerDidNotAthenticate();
		}
	}

	internal static void RaiseSignatureCreationFailed(string error)
	{
		if (identityVerificationSignatureCreationFailed != null)
		{
			identityVerificationSignatureCreationFailed(error);
		}
	}
}

public static class GameCenter
{
	public static void AuthenticateLocalUser()
	{
		GameCenterEvents.RaiseDidNotAuthenticate();
	}

	public static void GenerateIdentityVerificationSignature()
	{
		GameCenterEvents.RaiseSignatureCreationFailed("stand-in: not authenticated");
	}

	/// <summary>Null: no player is authenticated.</summary>
	public static string GetDisplayName()
	{
		return null;
	}
}
