/*
 * Holds one player's UUID, username, win count, and private friend and match lists copied from the
 * arrays passed in. The list getters return fresh array copies, so edits happen only through the
 * Add and Remove methods. Add allows duplicates, and Remove drops only the first matching entry
 * and does nothing when none exists.
 */
using System.Collections.Generic;

public class PlayerData {
	private List<string> _friendList;
	private List<string> _matchList;

	public PlayerData(string inUUID, string inUsername, string[] inFriendList, string[] inMatchList, int inNumWins) {
        uuid = inUUID;
        username = inUsername;
		_friendList = new List<string>(inFriendList);
		_matchList = new List<string>(inMatchList);
		numWins = inNumWins;
	}

    public string uuid { get; private set; }
    public string username { get; private set; }
    public string[] friendList { get { return _friendList.ToArray(); } }
    public string[] matchList { get { return _matchList.ToArray(); } }
	public int numWins { get; private set; }

    public void UpdateUsername(string inNewUsername) {
        username = inNewUsername;
    }

    public void AddFriend(string inFriendUUID) {
        _friendList.Add(inFriendUUID);
    }

    public void RemoveFriend(string inFriendUUID) {
        _friendList.Remove(inFriendUUID);
    }

    public void AddMatch(string inMatchUUID) {
        _matchList.Add(inMatchUUID);
    }

    public void RemoveMatch(string inMatchUUID) {
        _matchList.Remove(inMatchUUID);
    }
}
