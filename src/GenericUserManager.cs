// Plain stand-in for a platform sign-in service (console user accounts, Steam and the like):
// on this desktop build there is one local user, who is always signed in at once; the host reports a sign-out.

/// <summary>
/// Signs in the local user and keeps the rich-presence string the game sets.
/// </summary>
public class GenericUserManager
{
	public delegate void UserSignInDelegate(bool success, GenericUserManager userMgr);

	private static GenericUserManager instance;

	private string richPresence = string.Empty;

	/// <summary>
	/// Created on first use, so it is never null.
	/// </summary>
	public static GenericUserManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GenericUserManager();
			}
			return instance;
		}
	}

	/// <summary>
	/// The last rich-presence string set.
	/// </summary>
	public string RichPresence
	{
		get { return richPresence; }
	}

	/// <summary>
	/// Signs in the local account for the given input device. It always succeeds, and the callback
	/// is called before this returns.
	/// </summary>
	public void UserSignIn(InputType inputType, UserSignInDelegate callback)
	{
		Logger.Log(LogChannels.IO, "User signed in: " + System.Environment.UserName + " (" + inputType + ")");
		if (callback != null)
		{
			callback(true, this);
		}
	}

	/// <summary>
	/// The platform's notice that its user signed out: the game goes back to its initial screen and tells the
	/// player on the signed-out screen.
	/// </summary>
	public void SignOut()
	{
		Logger.Log(LogChannels.IO, "User signed out: " + System.Environment.UserName);
		GameSetupInfo.Instance.goToUserSignedOutScreen = true;
		GameSetupInfo.Instance.wantsToGoBackToInitialScreen = true;
	}

	public void SetRichPresenceString(string presence)
	{
		richPresence = presence;
		Logger.Log(LogChannels.Menus, "Rich presence: " + presence);
	}
}
