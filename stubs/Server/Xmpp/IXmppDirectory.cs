// What the XMPP server of the backend stand-in asks of the user store: passwords and friend lists.
using System.Collections.Generic;

public interface IXmppDirectory
{
	bool CheckPassword(string login, string password);

	// One row per friend: {friendLogin, displayName, subscription "both"/"to"/"from"/"none"}.
	IEnumerable<string[]> Roster(string login);
}
