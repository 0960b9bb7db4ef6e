/*
 * Keeps the game's session data in one persistent singleton. At startup it tracks the loading of
 * version data, shop purchasing, a locally stored player UUID and that player's record. It then
 * offers static wrappers that send player, friend and match requests through NetworkHelper. Each
 * startup step writes its status through UpdateDownloadStatus, which re-runs
 * CheckAndStartDataDownloads to start pending steps and, once nothing is in progress, raise
 * OnDataLoadFailed or OnAllDataLoaded. Wrappers whose replies change the player put a GameData
 * handler first so the cached Player follows the server, while match wrappers only forward the
 * caller's handlers. Static members work only after Awake has set _instance.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameData : MonoBehaviour {

    /// <summary>
    /// Startup sources tracked in _downloadStatusDict. The status loops stop below AllData, so only
    /// VersionData and ShopIAPData decide the overall result; LocalData and PlayerData come after
    /// it and are stored but never examined by those loops.
    /// </summary>
    private enum eDataType
    {
        VersionData,
        ShopIAPData,
        AllData,
        LocalData,
        PlayerData
    }

    /// <summary>
    /// A source moves from PendingStart to InProgress, then to Success or Failed;
    /// RetryFailedDownloads turns Failed back into PendingStart.
    /// </summary>
    private enum eStatus
    {
        PendingStart,
        InProgress,
        Success,
        Failed
    }

	/// <summary>
	/// PlayerPrefs key for the player UUID, written when a player is created or linked and read
	/// back in LoadLocalData.
	/// </summary>
	private const string PLAYER_UUID_KEY = "UUID";
    /// <summary>
    /// The one live instance; every static wrapper dereferences it, so they need Awake to have run
    /// first.
    /// </summary>
    private static GameData _instance = null;

    [SerializeField] private NetworkHelper _networkHelper;
    [SerializeField] private ShopIAP _shopIAP;

    /// <summary>
    /// Awake seeds only VersionData, ShopIAPData and AllData; LocalData and PlayerData entries
    /// appear when UpdateDownloadStatus first writes them through the indexer.
    /// </summary>
    private Dictionary<eDataType, eStatus> _downloadStatusDict;
    /// <summary>
    /// Once true, CheckAndStartDataDownloads returns at its first line, so nothing else starts and
    /// neither completion event is raised again.
    /// </summary>
    private bool _isVersionOutdated;
    /// <summary>
    /// Set when both tracked sources report Success; the local-data and shop paths stop writing
    /// statuses after that.
    /// </summary>
    private bool _isAllDataLoaded;

    public static TelrivanTools.Utils.GenericVoidDelegate OnOutdatedVersionDetected;
    public static TelrivanTools.Utils.GenericVoidDelegate OnAllDataLoaded;
    public static TelrivanTools.Utils.GenericVoidDelegate OnDataLoadFailed;
    /// <summary>
    /// Awake subscribes RetryFailedDownloads, so raising this from elsewhere restarts failed
    /// startup steps.
    /// </summary>
    public static TelrivanTools.Utils.GenericVoidDelegate OnRetryDataLoad;
    public static TelrivanTools.Utils.GenericVoidDelegate OnNoAdsValChanged;

    public bool IsAllDataLoaded {
        get {
            return _isAllDataLoaded;
        }
    }

    public static string PlayerUUID {
        get;
        private set;
    }

    public static string MinVer {
        get;
        private set;
    }

    public static string AdAppID {
        get;
        private set;
    }

    public static string AdMainBannerID {
        get;
        private set;
    }
    
    /// <summary>
    /// PlayerPrefs key under which OnNoAdsPurchased stores the purchase.
    /// </summary>
    public const string ADS_REMOVED_KEY = "RAND_SEED";
    public static bool IsAdsRemoved {
        get;
        private set;
    }

    /// <summary>
    /// Null when no UUID is stored; the username, friend, match-removal and refresh paths
    /// dereference it, so they require a loaded player.
    /// </summary>
    public static PlayerData Player {
        get;
        private set;
    }

    // Use this for initialization
    void Awake () {
        // The first instance becomes the singleton and survives scene loads. Event subscriptions
        // come before CheckAndStartDataDownloads, which calls InitializePurchasing, so the shop
        // callbacks already have handlers when they fire.
        if (_instance == null) {
            _instance = this;
            DontDestroyOnLoad(_instance.gameObject);

            _downloadStatusDict = new Dictionary<eDataType, eStatus>();
            _downloadStatusDict.Add(eDataType.VersionData, eStatus.PendingStart);
            _downloadStatusDict.Add(eDataType.ShopIAPData, eStatus.PendingStart);
            _downloadStatusDict.Add(eDataType.AllData, eStatus.PendingStart);
            _isAllDataLoaded = false;
            _isVersionOutdated = false;
            OnRetryDataLoad += RetryFailedDownloads;

            _shopIAP.OnShopIAPInitSuccess += OnShopIAPInitSuccess;
            _shopIAP.OnShopIAPInitFail += OnShopIAPInitFail;
            _shopIAP.OnProductNoAdsPurchased += OnNoAdsPurchased;

            CheckAndStartDataDownloads();
            // Reads back the UUID that CreateNewPlayer or LinkByPlayerID saved, then its player.
            LoadLocalData();
            DownloadPlayerData();
        }
        else if (_instance != this) {
            // A later copy destroys its own GameObject, leaving one GameData running.
            Destroy(this.gameObject);
        }
	}

    void OnDestroy()
    {
        // Clears the reference only when this is the registered instance, so a destroyed duplicate
        // does not wipe out the live one.
        if (_instance == this) {
            _instance = null;
        }
    }

    void CheckAndStartDataDownloads()
    {
        if (_isVersionOutdated) {
            return;
        }

        // DownloadVersionData's InProgress write re-enters this method, and that nested call
        // starts the shop. By the time this outer call reaches the shop check, ShopIAPData is
        // already InProgress, so it is not started twice.
        if (_downloadStatusDict[eDataType.VersionData] == eStatus.PendingStart) {
            DownloadVersionData();
        }
        if (_downloadStatusDict[eDataType.ShopIAPData] == eStatus.PendingStart) {
            InitialiseShopIAP();
        }

        bool isRunningAnyDataDownloads = false;
        // (int)AllData is 2, so i covers VersionData (0) and ShopIAPData (1) only.
        for (int i = 0; i < (int)eDataType.AllData; i++) {
            eDataType dataType = (eDataType)i;
            eStatus downloadStatus = _downloadStatusDict[dataType];
            if (downloadStatus == eStatus.InProgress) {
                isRunningAnyDataDownloads = true;
                break;
            }
        }
        // Results are judged only when nothing is in progress; one Failed source raises
        // OnDataLoadFailed even if the other succeeded.
        if (!isRunningAnyDataDownloads) {
            bool isAnyDataDownloadFailed = false;
            for (int i = 0; i < (int)eDataType.AllData; i++) {
                eDataType dataType = (eDataType)i;
                eStatus downloadStatus = _downloadStatusDict[dataType];
                if (downloadStatus == eStatus.Failed) {
                    isAnyDataDownloadFailed = true;
                    break;
                }
            }

            if (isAnyDataDownloadFailed) {
                if (OnDataLoadFailed != null) OnDataLoadFailed();
            }
            else {
                bool isAllDataDownloadSuccess = true;
                for (int i = 0; i < (int)eDataType.AllData; i++) {
                    eDataType dataType = (eDataType)i;
                    eStatus downloadStatus = _downloadStatusDict[dataType];
                    if (downloadStatus != eStatus.Success) {
                        isAllDataDownloadSuccess = false;
                        break;
                    }
                }
                if (isAllDataDownloadSuccess) {
                    _isAllDataLoaded = true;
                    if (OnAllDataLoaded != null) OnAllDataLoaded();
                }
                else {
                    // Reached when a tracked source is still PendingStart while none is in
                    // progress or failed.
                    Debug.LogError("Something went horrible wrong. Supposed to be all success.");
                }
            }
        }
    }

    /// <summary>
    /// Every write re-runs the check. Once both tracked sources are Success, each later write
    /// raises OnAllDataLoaded again, which is why the local and shop paths skip writes after
    /// IsAllDataLoaded.
    /// </summary>
    void UpdateDownloadStatus(eDataType inDataType, eStatus inStatus)
    {
        _downloadStatusDict[inDataType] = inStatus;
        CheckAndStartDataDownloads();
    }

    void ResetFailedDownloadsAsPendingStart()
    {
        // Only the two tracked sources are reset; a failed LocalData or PlayerData entry keeps its
        // status.
        for (int i = 0; i < (int)eDataType.AllData; i++) {
            eDataType dataType = (eDataType)i;
            if (_downloadStatusDict[dataType] == eStatus.Failed) {
                _downloadStatusDict[dataType] = eStatus.PendingStart;
            }
        }
    }

    void RetryFailedDownloads()
    {
        ResetFailedDownloadsAsPendingStart();
        CheckAndStartDataDownloads();
    }

    /// <summary>
    /// Returns the "status" field, where zero means success for every caller here. A missing or
    /// non-integer field, or a null object, is caught and leaves 9998, which GetErrorText maps to
    /// its retrieval-failure message.
    /// </summary>
    public static int GetStatusCode(JObject inResponseJSON)
    {
        int errorCode = 9998;
        try {
            errorCode = inResponseJSON["status"].ToObject<int>();
        }
        catch (Exception e) {
            Debug.Log("Failed to parse inResponseJSON: " + e.Message);
        }

        return errorCode;
    }

    /// <summary>
    /// Turns a status code into display text. Any unlisted code falls to the default, e.g. 42 gives
    /// "ERROR CODE: 42".
    /// </summary>
    public static string GetErrorText(int inStatusCode)
    {
        string text = string.Empty;
        switch (inStatusCode) {
            case -1:
                text = "Unable to process request.";
                break;
            case 1:
                text = "Request data was incomplete.";
                break;
            case 2:
                text = "Failed to perform database operation.";
                break;
            case 10:
                text = "Failed to attach request payload.";
                break;
            case 666:
                text = "Failed to authenticate with server.";
                break;
            case 704:
                text = "Player not found.";
                break;
            case 710:
                text = "Friend is already in friend list.";
                break;
            case 714:
                text = "Friend does not exist.";
                break;
            case 724:
                text = "Friend not found in friend list.";
                break;
            case 774:
                text = "Unable to find opponent.";
                break;
            case 798:
                text = "Friend list empty.";
                break;
            case 799:
                text = "Friend list max.";
                break;
            case 804:
                text = "Match not found.";
                break;
            case 810:
                text = "X and O cannot be the same.";
                break;
            case 814:
                text = "X or O does not exist.";
                break;
            case 820:
                text = "Match already exists.";
                break;
            case 824:
                text = "Match not found in list.";
                break;
            case 830:
                text = "Failed to Delete Match.";
                break;
            case 831:
                text = "Unable to update match state as match as concluded.";
                break;
            case 899:
                text = "Match list max.";
                break;
            case 1000:
                text = "Network Error";
                break;
            case 1400:
                text = "HTTP Error: 400 BasRequest.";
                break;
            case 1401:
                text = "HTTP Error: 401 Unauthorized.";
                break;
            case 1403:
                text = "HTTP Error: 403 Forbidden.";
                break;
            case 1404:
                text = "HTTP Error: 404 Not Found.";
                break;
            case 1500:
                text = "HTTP Error: 500 Internal Server Error.";
                break;
            case 1502:
                text = "HTTP Error: 502 Bad Gateway.";
                break;
            case 1503:
                text = "HTTP Error: 503 Service Unavailable.";
                break;
            case 1504:
                text = "HTTP Error: 504 Gateway Timeout.";
                break;
            case 9998:
                text = "Failed to retrieve status from response JSON.";
                break;
            case 9999:
                text = "Failed to parse response JSON.";
                break;
            default:
                text = "ERROR CODE: " + inStatusCode;
                break;
        }
        return text;
    }

    /* Utility Methods */

    static NetworkHelper.ResponseHandler[] ConcatnateResponseHandlers(NetworkHelper.ResponseHandler inMainResponseHandler, params NetworkHelper.ResponseHandler[] inResponseHandlers)
    {
        // Array.Resize builds a new array, so the caller's array is not changed. Trace for [a, b]:
        // resize gives [a, b, null], the copy gives [a, b, a], then [main, b, a]. For an empty
        // array the result is just [main].
        Array.Resize<NetworkHelper.ResponseHandler>(ref inResponseHandlers, inResponseHandlers.Length + 1);
        inResponseHandlers[inResponseHandlers.Length - 1] = inResponseHandlers[0];
        inResponseHandlers[0] = inMainResponseHandler;
        return inResponseHandlers;
    }


    /* Data Downloading */

    void DownloadVersionData(params NetworkHelper.ResponseHandler[] inNetworkResponseHandlers)
    {
        // Marked InProgress before sending, so the nested status check does not start it a second
        // time.
        UpdateDownloadStatus(eDataType.VersionData, eStatus.InProgress);
        inNetworkResponseHandlers = ConcatnateResponseHandlers(DownloadVersionDataResponseHandler, inNetworkResponseHandlers);
        _networkHelper.SendDownloadVersionDataRequest(inNetworkResponseHandlers);
    }

    void DownloadVersionDataResponseHandler(JObject inResponseJSON)
    {
        int errorCode = GetStatusCode(inResponseJSON);
        if (errorCode == 0) {
            // These three fields are read and stored only on a zero status.
            MinVer = inResponseJSON["minVer"].ToObject<string>();
            AdAppID = inResponseJSON["adApp"].ToObject<string>();
            AdMainBannerID = inResponseJSON["adMainBanner"].ToObject<string>();
            // A negative comparison result marks this build as outdated and notifies listeners.
            if (VersionClass.OrdinalCompareBundleVersion(MinVer) < 0) {
                _isVersionOutdated = true;
                if (OnOutdatedVersionDetected != null) OnOutdatedVersionDetected();
            }
            // Success is still recorded, but with _isVersionOutdated set the check returns at
            // once, so OnAllDataLoaded is never raised.
            UpdateDownloadStatus(eDataType.VersionData, eStatus.Success);
        }
        else {
            string customMessage = GetErrorText(errorCode);
            Debug.Log("Error code: " + errorCode + ". " + customMessage);
            // If the shop is no longer in progress, this write makes the check raise
            // OnDataLoadFailed; OnRetryDataLoad can then restart the download.
            UpdateDownloadStatus(eDataType.VersionData, eStatus.Failed);
        }
    }

    void LoadLocalData()
    {
        // Status writes are skipped after loading, because each one would re-raise
        // OnAllDataLoaded.
        if (!IsAllDataLoaded) {
            UpdateDownloadStatus(eDataType.LocalData, eStatus.InProgress);
        }
        try {
            if (PlayerPrefs.HasKey(PLAYER_UUID_KEY))
            {
                PlayerUUID = PlayerPrefs.GetString(PLAYER_UUID_KEY);
            }
            else {
                // An empty UUID means no player yet; DownloadPlayerData then sets Player to null
                // without a request.
                PlayerUUID = string.Empty;
            }
            if (!IsAllDataLoaded) {
                UpdateDownloadStatus(eDataType.LocalData, eStatus.Success);
            }
        }
        catch (Exception e) {
            Debug.Log("Failed to load local data: " + e.Message);
            if (!IsAllDataLoaded) {
                UpdateDownloadStatus(eDataType.LocalData, eStatus.Failed);
            }
        }
    }

    void DownloadPlayerData()
    {
        UpdateDownloadStatus(eDataType.PlayerData, eStatus.InProgress);
        // With no UUID, no request is sent and the step counts as Success with a null Player.
        if (string.IsNullOrEmpty(PlayerUUID)) {
            Player = null;
            UpdateDownloadStatus(eDataType.PlayerData, eStatus.Success);
        }
        else {
            // Only the GameData handler is passed, so no caller is notified of this reply
            // directly.
            _networkHelper.SendRetrievePlayerRequest(PlayerUUID, DownloadPlayerDataResponseHandler);
        }
    }
    
    void DownloadPlayerDataResponseHandler(JObject inResponseJSON)
    {
        int errorCode = GetStatusCode(inResponseJSON);
        if (errorCode == 0) {
            // A zero status whose body lacks the player fields is still recorded as Failed.
            if (SetPlayerFromJSON(inResponseJSON))
            {
                UpdateDownloadStatus(eDataType.PlayerData, eStatus.Success);
            }
            else {
                UpdateDownloadStatus(eDataType.PlayerData, eStatus.Failed);
            }
        }
        else {
            string customMessage = GetErrorText(errorCode);
            Debug.Log("Error code: " + errorCode + ". " + customMessage);
            UpdateDownloadStatus(eDataType.PlayerData, eStatus.Failed);
        }
    }

    /// <summary>
    /// Reads uuid, username, friend-list, match-list and num-wins. Any missing or mistyped field
    /// throws and is caught, leaving Player unchanged and returning false.
    /// </summary>
    bool SetPlayerFromJSON(JObject inResponseJSON)
    {
        bool success = false;
        try
        {
            string uuid = inResponseJSON["uuid"].ToObject<string>();
            string username = inResponseJSON["username"].ToObject<string>();
            string[] friendList = inResponseJSON["friend-list"].ToObject<string[]>();
            string[] matchList = inResponseJSON["match-list"].ToObject<string[]>();
            int numWins = inResponseJSON["num-wins"].ToObject<int>();
            Player = new PlayerData(uuid, username, friendList, matchList, numWins);
            success = true;
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to set Player from JSON: " + e.Message);
            success = false;
        }
        return success;
    }
    
    /// <summary>
    /// The outcome of InitializePurchasing arrives through OnShopIAPInitSuccess or
    /// OnShopIAPInitFail, both subscribed in Awake.
    /// </summary>
    void InitialiseShopIAP()
    {
        if (!IsAllDataLoaded)
        {
            UpdateDownloadStatus(eDataType.ShopIAPData, eStatus.InProgress);
        }
        _shopIAP.InitializePurchasing();
    }
    
    void OnShopIAPInitSuccess()
    {
        if (!IsAllDataLoaded)
        {
            UpdateDownloadStatus(eDataType.ShopIAPData, eStatus.Success);
        }
    }
    
    void OnShopIAPInitFail()
    {
        if (!IsAllDataLoaded)
        {
            // Failure is recorded as Success too, so shop initialisation never leads to
            // OnDataLoadFailed or a retry.
            UpdateDownloadStatus(eDataType.ShopIAPData, eStatus.Success);
        }
    }

    void OnNoAdsPurchased()
    {
        // Sets the in-memory flag, stores the purchase under ADS_REMOVED_KEY, then notifies
        // listeners.
        IsAdsRemoved = true;
        PlayerPrefs.SetInt(ADS_REMOVED_KEY, 10);
        if (OnNoAdsValChanged != null) OnNoAdsValChanged();
        Debug.Log("No Ads Purchased.");
    }

    /* Player Specific Methods */

    public static void CreateNewPlayer(string inNewPlayerUsername, params NetworkHelper.ResponseHandler[] inResponseHandlers)
    {
        // The GameData handler goes to index 0, ahead of the caller's handlers, in the order
        // ConcatnateResponseHandlers produces.
        inResponseHandlers = ConcatnateResponseHandlers(_instance.CreateNewPlayerResponseHandler, inResponseHandlers);
        _instance._networkHelper.SendCreateNewPlayerRequest(inNewPlayerUsername, inResponseHandlers);
    }

    void CreateNewPlayerResponseHandler(JObject inResponseJSON)
    {
        int errorCode = GetStatusCode(inResponseJSON);
        // On a zero status the UUID is saved, so the next launch's LoadLocalData finds it. The
        // SetPlayerFromJSON result is ignored, so a body without player fields still updates
        // PlayerUUID but keeps the previous Player. A non-zero status changes nothing.
        if (errorCode == 0)
        {
            string uuid = inResponseJSON["uuid"].ToObject<string>();
            Debug.Log("uuid: " + uuid);
            PlayerPrefs.SetString(PLAYER_UUID_KEY, uuid);
            PlayerUUID = uuid;

            SetPlayerFromJSON(inResponseJSON);
        }
    }

    public static void RetrievePlayerData(string inUUID, params NetworkHelper.ResponseHandler[] inResponseHandlers)
    {
        // No GameData handler is added, so this reply changes neither Player nor PlayerUUID.
        _instance._networkHelper.SendRetrievePlayerRequest(inUUID, inResponseHandlers);
    }

    public static void LinkByPlayerID(string inUUID, params NetworkHelper.ResponseHandler[] inResponseHandlers)
    {
        // The list is built by hand with ValidatePlayerUUID first, then the caller's handlers in
        // their given order. This differs from ConcatnateResponseHandlers, which moves the first
        // caller handler to the end.
        List<NetworkHelper.ResponseHandler> responseHandlersList = new List<NetworkHelper.ResponseHandler>();
        responseHandlersList.Add(_instance.ValidatePlayerUUID);

        foreach (var responseHandler in inResponseHandlers)
        {
            responseHandlersList.Add(responseHandler);
        }

        _instance._networkHelper.SendRetrievePlayerRequest(inUUID, responseHandlersList.ToArray());
    }

    void ValidatePlayerUUID(JObject inResponseJSON)
    {
        int errorCode = GetStatusCode(inResponseJSON);
        if (errorCode == 0)
        {
            // The UUID the server returns replaces the stored one, linking this device to that
            // player.
            string uuid = inResponseJSON["uuid"].ToObject<string>();
            Debug.Log("uuid: " + uuid);
            PlayerPrefs.SetString(PLAYER_UUID_KEY, uuid);
            PlayerUUID = uuid;

            SetPlayerFromJSON(inResponseJSON);
        }
    }

    public static void RefreshPlayerData(params NetworkHelper.ResponseHandler[] inResponseHandlers)
    {
        inResponseHandlers = ConcatnateResponseHandlers(_instance.RefreshPlayerDataResponseHandler, inResponseHandlers);
        // Uses the cached Player's uuid, so Player must be non-null here.
        _instance._networkHelper.SendRetrievePlayerRequest(GameData.Player.uuid, inResponseHandlers);
    }

    void RefreshPlayerDataResponseHandler(JObject inResponseJSON)
    {
        int errorCode = GetStatusCode(inResponseJSON);
        // Only a zero status refreshes Player; on error the cached copy is kept.
        if (errorCode == 0) {
            SetPlayerFromJSON(inResponseJSON);
        }
    }

    public static void RetrieveUsernamesByUUID(string[] inUUIDs, params NetworkHelper.ResponseHandler[] inResponseHandlers)
    {
        _instance._networkHelper.SendRetrieveUsernamesByUUIDRequest(inUUIDs, inResponseHandlers);
    }
    
    public static string[] GetUsernamesFromJSON(JObject inResponseJSON)
    {
        int errorCode = GetStatusCode(inResponseJSON);
        if (errorCode == 0)
        {
            string[] usernames = inResponseJSON["usernames"].ToObject<string[]>();
            return usernames;
        }
        // A non-zero status yields an empty array rather than null.
        return new string[0];
    }
    
    public static void ChangePlayerUsername(string inUUID, string inNewUsername, params NetworkHelper.ResponseHandler[] inResponseHandlers)
    {
        inResponseHandlers = ConcatnateResponseHandlers(_instance.ChangePlayerUsernameHandler, inResponseHandlers);
        _instance._networkHelper.SendChangePlayerUsernameRequest(inUUID, inNewUsername, inResponseHandlers);
    }

    void ChangePlayerUsernameHandler(JObject inResponseJSON)
    {
        int errorCode = GetStatusCode(inResponseJSON);
        if (errorCode == 0) {
            Debug.Log("Successfully changed player username.");
            string newUsername = inResponseJSON["new-username"].ToObject<string>();
            // Applies the server's echoed username to the cached Player, which must already be
            // loaded.
            GameData.Player.UpdateUsername(newUsername);
        }
    }

    public static void AddPlayerFriend(string inUUID, string inFriendUUID, params NetworkHelper.ResponseHandler[] inResponseHandlers)
    {
        inResponseHandlers = ConcatnateResponseHandlers(_instance.AddPlayerFriendHandler, inResponseHandlers);
        _instance._networkHelper.SendAddPlayerFriendRequest(inUUID, inFriendUUID, inResponseHandlers);
    }

    void AddPlayerFriendHandler(JObject inResponseJSON)
    {
        int errorCode = GetStatusCode(inResponseJSON);
        if (errorCode == 0)
        {
            Debug.Log("Successfully added friend.");
            string friendUUID = inResponseJSON["friend-uuid"].ToObject<string>();
            // The friend UUID is taken from the reply, not from the request arguments.
            GameData.Player.AddFriend(friendUUID);
        }
    }
    
    public static void RemovePlayerFriend(string inUUID, string inFriendUUID, params NetworkHelper.ResponseHandler[] inResponseHandlers)
    {
        inResponseHandlers = ConcatnateResponseHandlers(_instance.RemovePlayerFriendHandler, inResponseHandlers);
        _instance._networkHelper.SendRemovePlayerFriendRequest(inUUID, inFriendUUID, inResponseHandlers);
    }
    
    void RemovePlayerFriendHandler(JObject inResponseJSON)
    {
        int errorCode = GetStatusCode(inResponseJSON);
        if (errorCode == 0)
        {
            Debug.Log("Successfully removed friend.");
            string friendUUID = inResponseJSON["friend-uuid"].ToObject<string>();
            // As with adding, the cached Player is changed only on a zero status, using the UUID
            // the server echoes.
            GameData.Player.RemoveFriend(friendUUID);
        }
    }
    
    public static void RemoveMatchFromPlayerList(string inUUID, string inMatchUUID, params NetworkHelper.ResponseHandler[] inResponseHandlers)
    {
        // The local handler is added only when the list belongs to this device's player, so
        // removing a match from another player's list leaves Player alone.
        if (inUUID == GameData.PlayerUUID) {
            inResponseHandlers = ConcatnateResponseHandlers(_instance.RemoveMatchFromPlayerListHandler, inResponseHandlers);
        }
        _instance._networkHelper.SendRemoveMatchFromPlayerListRequest(inUUID, inMatchUUID, inResponseHandlers);
    }
    
    void RemoveMatchFromPlayerListHandler(JObject inResponseJSON)
    {
        int errorCode = GetStatusCode(inResponseJSON);
        if (errorCode == 0)
        {
            string matchUUID = inResponseJSON["match-uuid"].ToObject<string>();
            // The match UUID comes from the reply, and the cached Player must be loaded.
            GameData.Player.RemoveMatch(matchUUID);
        }
    }
    
    public static void RetrieveRandPlayerForMatch(params NetworkHelper.ResponseHandler[] inResponseHandlers)
    {
        _instance._networkHelper.SendRetrieveRandPlayerForMatch(inResponseHandlers);
    }

    /* Match Specific Methods */

    public static MatchData JSONToMatchData(JObject inJSON)
    {
        // Stays null if any field is missing or "last-update" fails DateTime.Parse, so callers
        // must check for null.
        MatchData matchData = null;
        try
        {
            matchData = new MatchData(  inJSON["match-uuid"].ToObject<string>(),
                                        DateTime.Parse(inJSON["last-update"].ToObject<string>()),
                                        inJSON["xuuid"].ToObject<string>(),
                                        inJSON["ouuid"].ToObject<string>(),
                                        inJSON["history"].ToObject<string>(),
                                        inJSON["state"].ToObject<string>());
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to parse JSON to MatchData: " + e.Message);
        }
        return matchData;
    }

    public static void CreateNewMatch(string inXuuid, string inOuuid, string inInitHistory, params NetworkHelper.ResponseHandler[] inResponseHandlers)
    {
        _instance._networkHelper.SendCreateNewMatchRequest(inXuuid, inOuuid, inInitHistory, inResponseHandlers);

        // The analytics event is recorded as soon as the request is sent, whatever the reply turns
        // out to be.
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("uuid", GameData.PlayerUUID);
        UnityEngine.Analytics.Analytics.CustomEvent("CREATE_ONLINE_MATCH", eventData);
    }

    public static void RetrieveMatch(string inMatchUUID, params NetworkHelper.ResponseHandler[] inResponseHandlers)
    {
        // Like the update and delete wrappers below, this forwards only the caller's handlers, so
        // the reply does not change Player; callers can turn it into a MatchData with
        // JSONToMatchData.
        _instance._networkHelper.SendRetrieveMatchRequest(inMatchUUID, inResponseHandlers);
    }

    public static void UpdateMatchHistory(string inMatchUUID, string inNewHistory, params NetworkHelper.ResponseHandler[] inResponseHandlers)
    {
        _instance._networkHelper.SendUpdateMatchHistoryRequest(inMatchUUID, inNewHistory, inResponseHandlers);
    }

    public static void UpdateMatchState(string inMatchUUID, string inMatchState, params NetworkHelper.ResponseHandler[] inResponseHandlers)
    {
        _instance._networkHelper.SendUpdateMatchStateRequest(inMatchUUID, inMatchState, inResponseHandlers);
    }

    public static void UpdateMatch(string inMatchUUID, string inMatchHistory, string inMatchState, params NetworkHelper.ResponseHandler[] inResponseHandlers)
    {
        _instance._networkHelper.SendUpdateMatchRequest(inMatchUUID, inMatchHistory, inMatchState, inResponseHandlers);
    }

    public static void DeleteMatchFromServer(string inMatchUUID, params NetworkHelper.ResponseHandler[] inResponseHandlers)
    {
        _instance._networkHelper.SendDeleteMatchRequest(inMatchUUID, inResponseHandlers);
    }
}
