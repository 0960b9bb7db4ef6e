/*
 * Holds one match's identifiers, history and state strings. Both update methods replace their
 * value and stamp lastUpdate with the current UTC time. The constructor keeps the caller's
 * timestamp exactly as given.
 */
using System;

public class MatchData {
	public MatchData(string inMatchUUID, DateTime inLastUpdate, string inXuuid, string inOuuid, string inHistory, string inState) {
		matchUUID = inMatchUUID;
		lastUpdate = inLastUpdate;
		Xuuid = inXuuid;
		Ouuid = inOuuid;
		history = inHistory;
		state = inState;
	}

	public string matchUUID { get; private set; }
	public DateTime lastUpdate { get; private set; }
	public string Xuuid { get; private set; }
	public string Ouuid { get; private set; }
	public string history { get; private set; }
	public string state { get; private set; }

    public void UpdateHistory(string inNewHistory) {
        history = inNewHistory;
        lastUpdate = DateTime.UtcNow;
    }

    public void UpdateState(string inNewState) {
        state = inNewState;
        lastUpdate = DateTime.UtcNow;
    }
}
