/*
 * Sends JSON POST requests to a game API and passes each reply to caller-supplied handlers as a
 * JObject. Each public Send method builds a body from NewBaseRequestJSON plus its own fields,
 * appends an endpoint path to BASE_URL, and starts the SendPostRequest coroutine on this
 * MonoBehaviour. HTTP errors, network errors and unparseable replies are not thrown; they become a
 * JObject whose status field holds a numeric error code. Each call runs its own coroutine, so
 * nothing orders replies between separate requests.
 */
using UnityEngine;
using UnityEngine.Networking;

using Newtonsoft.Json.Linq;

using System.Text;
using System.Collections;

using DaburuTools.Utils;

public class NetworkHelper : MonoBehaviour {
    /// <summary>
    /// Read on every access, so setting the GAME_API_URL environment variable overrides the
    /// default. Endpoint paths are appended with no separator, so the value needs a trailing slash.
    /// </summary>
    private static string BASE_URL { get { return System.Environment.GetEnvironmentVariable("GAME_API_URL") ?? "https://game-api.example/"; } }
    /// <summary>
    /// Sent as the API field of every request body by NewBaseRequestJSON.
    /// </summary>
    private const string API_KEY = "YOUR_API_KEY";

    /// <summary>
    /// Receives either the parsed reply or, on failure, a JObject holding only a status error code.
    /// </summary>
    public delegate void ResponseHandler(JObject inResponseJSON);

    /// <summary>
    /// Bundles the URL, serialized body and handlers of one POST so the coroutine takes a single
    /// argument.
    /// </summary>
    private struct PostRequestConfig {
        public PostRequestConfig(string inURL, string inRequestJSONStr, params ResponseHandler[] inResponseHandlers) {
            url = inURL;
            requestJSONStr = inRequestJSONStr;
            responseHandlers = inResponseHandlers;
        }

        public string url { get; private set; }
        public string requestJSONStr { get; private set; }
        public ResponseHandler[] responseHandlers { get; private set; }
    }

    /// <summary>
    /// Any parse exception, including a reply that is valid JSON but not an object, yields a new
    /// object with status 9999 and a logged warning. Callers therefore always get a non-null
    /// JObject.
    /// </summary>
    private JObject TryParseResponseJSON(string inResponseJSON) {
        JObject obj = null;
        try {
            obj = JObject.Parse(inResponseJSON);
        } catch (System.Exception e) {
            obj = new JObject();
            obj["status"] = 9999; //Parse Fail Error
            Debug.LogWarning("Failed to parse ResponseJSON: " + e.Message);
        }
        return obj;
    }

    private IEnumerator SendPostRequest(PostRequestConfig inPostRequestConfig) {
        // Built by hand rather than with a form helper so the body goes out as raw UTF-8 JSON
        // under a JSON content type.
        UnityWebRequest webRequest = new UnityWebRequest(inPostRequestConfig.url, "POST");
        
        byte[] bodyRaw = Encoding.UTF8.GetBytes(inPostRequestConfig.requestJSONStr);
        webRequest.uploadHandler = new UploadHandlerRaw(bodyRaw);
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        webRequest.SetRequestHeader("Content-Type", "application/json");

        // Suspends until the request completes; everything below runs on a later frame.
        yield return webRequest.SendWebRequest();

        JObject responseJSON = null;

        // HTTP errors are checked first and mapped to 1000 plus the response code, so a 404
        // becomes status 1404. A network failure with no HTTP status gets plain 1000.
        if (webRequest.isHttpError) {
            responseJSON = new JObject();
            responseJSON["status"] = 1000 + webRequest.responseCode; //HTTP response error
        }
        else if (webRequest.isNetworkError) {
            responseJSON = new JObject();
            responseJSON["status"] = 1000; //Network Error

            Debug.LogError("Network Error: " + webRequest.error);
        }
        else {
            // Only a successful transfer is parsed; any body sent with an error response is
            // discarded.
            responseJSON = TryParseResponseJSON(webRequest.downloadHandler.text);
        }
        // Disposed before the handlers run, so handlers see only the JObject and never the
        // request.
        webRequest.Dispose();

        // Handlers run in the order given and null entries are skipped, so callers may pass an
        // unused callback slot as null.
        for (int i = 0; i < inPostRequestConfig.responseHandlers.Length; ++i) {
            if (inPostRequestConfig.responseHandlers[i] != null) {
                inPostRequestConfig.responseHandlers[i](responseJSON);
            }
        }
    }

    /// <summary>
    /// Every request body starts with the API key and the full version string, and each Send method
    /// then adds its own fields.
    /// </summary>
    private JObject NewBaseRequestJSON() {
        JObject requestJSON = new JObject();

        requestJSON["API"] = API_KEY;
        requestJSON["VER"] = VersionClass.FullVersionStr;

        return requestJSON;
    }

    /* Global Info */
    public void SendDownloadVersionDataRequest(params ResponseHandler[] inResponseHandlers) {
        // Sends only the base fields, so the server receives just the API key and client version.
        JObject postJSON = NewBaseRequestJSON();

        // Formatting.None serializes the body on one line without indentation; every Send method
        // does the same.
        string postJSONStr = postJSON.ToString(Newtonsoft.Json.Formatting.None);
        string url = BASE_URL + "data/version";

        PostRequestConfig config = new PostRequestConfig(url, postJSONStr, inResponseHandlers);
        StartCoroutine(SendPostRequest(config));
    }

    /* Player Services */
    public void SendCreateNewPlayerRequest(string inNewPlayerUsername, params ResponseHandler[] inResponseHandlers) {
        JObject postJSON = NewBaseRequestJSON();
        // The desired username is the only player-specific field sent for creation.
        postJSON["username"] = inNewPlayerUsername;

        string postJSONStr = postJSON.ToString(Newtonsoft.Json.Formatting.None);
        string url = BASE_URL + "players/create_new_player";

        PostRequestConfig config = new PostRequestConfig(url, postJSONStr, inResponseHandlers);
        StartCoroutine(SendPostRequest(config));
    }

    public void SendRetrievePlayerRequest(string inUUID, params ResponseHandler[] inResponseHandlers) {
        JObject postJSON = NewBaseRequestJSON();
        postJSON["uuid"] = inUUID;

        string postJSONStr = postJSON.ToString(Newtonsoft.Json.Formatting.None);
        string url = BASE_URL + "players/retrieve_player";

        PostRequestConfig config = new PostRequestConfig(url, postJSONStr, inResponseHandlers);
        StartCoroutine(SendPostRequest(config));
    }

    public void SendRetrieveUsernamesByUUIDRequest(string[] inUUIDs, params ResponseHandler[] inResponseHandlers) {
        JObject postJSON = NewBaseRequestJSON();
        // The UUID array becomes a JSON array under uuids; for example, two IDs a and b are sent
        // as ["a","b"] alongside the base fields.
        postJSON["uuids"] = new JArray(inUUIDs);

        string postJSONStr = postJSON.ToString(Newtonsoft.Json.Formatting.None);
        string url = BASE_URL + "players/retrieve_usernames_by_uuid";

        PostRequestConfig config = new PostRequestConfig(url, postJSONStr, inResponseHandlers);
        StartCoroutine(SendPostRequest(config));
    }

    public void SendChangePlayerUsernameRequest(string inUUID, string inNewUsername, params ResponseHandler[] inResponseHandlers) {
        JObject postJSON = NewBaseRequestJSON();
        postJSON["uuid"] = inUUID;
        // Hyphenated keys such as new-username and friend-uuid are sent exactly as written.
        postJSON["new-username"] = inNewUsername;

        string postJSONStr = postJSON.ToString(Newtonsoft.Json.Formatting.None);
        string url = BASE_URL + "players/change_player_username";

        PostRequestConfig config = new PostRequestConfig(url, postJSONStr, inResponseHandlers);
        StartCoroutine(SendPostRequest(config));
    }

    public void SendAddPlayerFriendRequest(string inUUID, string inFriendUUID, params ResponseHandler[] inResponseHandlers) {
        JObject postJSON = NewBaseRequestJSON();
        postJSON["uuid"] = inUUID;
        postJSON["friend-uuid"] = inFriendUUID;

        string postJSONStr = postJSON.ToString(Newtonsoft.Json.Formatting.None);
        // The add-friend and remove-friend requests send identical bodies; only the endpoint path
        // differs.
        string url = BASE_URL + "players/add_player_friend";

        PostRequestConfig config = new PostRequestConfig(url, postJSONStr, inResponseHandlers);
        StartCoroutine(SendPostRequest(config));
    }

    public void SendRemovePlayerFriendRequest(string inUUID, string inFriendUUID, params ResponseHandler[] inResponseHandlers) {
        JObject postJSON = NewBaseRequestJSON();
        postJSON["uuid"] = inUUID;
        postJSON["friend-uuid"] = inFriendUUID;

        string postJSONStr = postJSON.ToString(Newtonsoft.Json.Formatting.None);
        string url = BASE_URL + "players/remove_player_friend";

        PostRequestConfig config = new PostRequestConfig(url, postJSONStr, inResponseHandlers);
        StartCoroutine(SendPostRequest(config));
    }

    public void SendRemoveMatchFromPlayerListRequest(string inUUID, string inMatchUUID, params ResponseHandler[] inResponseHandlers) {
        JObject postJSON = NewBaseRequestJSON();
        postJSON["uuid"] = inUUID;
        // Identifies both the player and the match so only that player's list entry is targeted.
        postJSON["match-uuid"] = inMatchUUID;

        string postJSONStr = postJSON.ToString(Newtonsoft.Json.Formatting.None);
        string url = BASE_URL + "players/remove_match_from_list";

        PostRequestConfig config = new PostRequestConfig(url, postJSONStr, inResponseHandlers);
        StartCoroutine(SendPostRequest(config));
    }

	public void SendRetrieveRandPlayerForMatch(params ResponseHandler[] inResponseHandlers) {
		// No player fields are added; the request carries only the base API key and version.
		JObject postJSON = NewBaseRequestJSON();

		string postJSONStr = postJSON.ToString(Newtonsoft.Json.Formatting.None);
		string url = BASE_URL + "players/retrieve_rand_player_for_match";

		PostRequestConfig config = new PostRequestConfig(url, postJSONStr, inResponseHandlers);
		StartCoroutine(SendPostRequest(config));
	}

    /* Match Services */
    public void SendCreateNewMatchRequest(string inXuuid, string inOuuid, string inInitHistory, params ResponseHandler[] inResponseHandlers) {
        // Carries both player UUIDs and the starting history; no match UUID is sent when a match
        // is created.
        JObject postJSON = NewBaseRequestJSON();
        postJSON["xuuid"] = inXuuid;
        postJSON["ouuid"] = inOuuid;
        postJSON["history"] = inInitHistory;

        string postJSONStr = postJSON.ToString(Newtonsoft.Json.Formatting.None);
        string url = BASE_URL + "match/create_match";

        PostRequestConfig config = new PostRequestConfig(url, postJSONStr, inResponseHandlers);
        StartCoroutine(SendPostRequest(config));
    }

    public void SendRetrieveMatchRequest(string inMatchUUID, params ResponseHandler[] inResponseHandlers) {
        JObject postJSON = NewBaseRequestJSON();
        // Looks up a match by its UUID alone.
        postJSON["match-uuid"] = inMatchUUID;

        string postJSONStr = postJSON.ToString(Newtonsoft.Json.Formatting.None);
        string url = BASE_URL + "match/retrieve_match";

        PostRequestConfig config = new PostRequestConfig(url, postJSONStr, inResponseHandlers);
        StartCoroutine(SendPostRequest(config));
    }

    public void SendUpdateMatchHistoryRequest(string inMatchUUID, string inNewHistory, params ResponseHandler[] inResponseHandlers) {
        JObject postJSON = NewBaseRequestJSON();
        postJSON["match-uuid"] = inMatchUUID;
        // Sends only the history field; the state is left out of this request.
        postJSON["history"] = inNewHistory;

        string postJSONStr = postJSON.ToString(Newtonsoft.Json.Formatting.None);
        string url = BASE_URL + "match/update_match_history";

        PostRequestConfig config = new PostRequestConfig(url, postJSONStr, inResponseHandlers);
        StartCoroutine(SendPostRequest(config));
    }

    public void SendUpdateMatchStateRequest(string inMatchUUID, string inNewState, params ResponseHandler[] inResponseHandlers) {
        JObject postJSON = NewBaseRequestJSON();
        postJSON["match-uuid"] = inMatchUUID;
        // Sends only the state field; the history is left out of this request.
        postJSON["state"] = inNewState;

        string postJSONStr = postJSON.ToString(Newtonsoft.Json.Formatting.None);
        string url = BASE_URL + "match/update_match_state";

        PostRequestConfig config = new PostRequestConfig(url, postJSONStr, inResponseHandlers);
        StartCoroutine(SendPostRequest(config));
    }

    public void SendUpdateMatchRequest(string inMatchUUID, string inNewHistory, string inNewState, params ResponseHandler[] inResponseHandlers) {
        JObject postJSON = NewBaseRequestJSON();
        // Sends history and state together in one request instead of two separate update calls.
        postJSON["match-uuid"] = inMatchUUID;
        postJSON["history"] = inNewHistory;
        postJSON["state"] = inNewState;

        string postJSONStr = postJSON.ToString(Newtonsoft.Json.Formatting.None);
        string url = BASE_URL + "match/update_match";

        PostRequestConfig config = new PostRequestConfig(url, postJSONStr, inResponseHandlers);
        StartCoroutine(SendPostRequest(config));
    }

    public void SendDeleteMatchRequest(string inMatchUUID, params ResponseHandler[] inResponseHandlers) {
        JObject postJSON = NewBaseRequestJSON();
        // Deletion needs only the match UUID besides the base fields.
        postJSON["match-uuid"] = inMatchUUID;

        string postJSONStr = postJSON.ToString(Newtonsoft.Json.Formatting.None);
        string url = BASE_URL + "match/delete_match";

        PostRequestConfig config = new PostRequestConfig(url, postJSONStr, inResponseHandlers);
        StartCoroutine(SendPostRequest(config));
    }
}
