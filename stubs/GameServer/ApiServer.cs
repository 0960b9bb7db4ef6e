// Stand-in for the game's API server: a plain stand-in, not the real server. It answers
// NetworkHelper's POSTs on 127.0.0.1 from memory, as JSON with "status" (0 on success).
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ApiServer
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly Dictionary<string, JObject> _players = new Dictionary<string, JObject>();
    private readonly Dictionary<string, JObject> _matches = new Dictionary<string, JObject>();
    private readonly Random _random = new Random();

    /// <summary>The server's settings that data/version answers with.</summary>
    public string MinVer = "1.0.0";
    public string AdApp = "stub-ad-app";
    public string AdMainBanner = "stub-main-banner";

    public ApiServer(int inPort)
    {
        _listener.Prefixes.Add("http://127.0.0.1:" + inPort + "/");
    }

    public void Start()
    {
        _listener.Start();
        Task.Run(Serve);
    }

    public void Stop()
    {
        _listener.Close();
    }

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            JObject answer;
            lock (_players)
            {
                answer = Answer(context.Request.Url.AbsolutePath.Trim('/'), body);
            }
            if (answer == null)
            {
                context.Response.StatusCode = 404;
            }
            else
            {
                byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            context.Response.Close();
        }
    }

    /// <summary>
    /// Null for an unknown path; status -1 for a body that is not JSON, 1 for a missing field.
    /// </summary>
    private JObject Answer(string inPath, string inBody)
    {
        JObject request;
        try
        {
            request = JObject.Parse(inBody);
        }
        catch (JsonException)
        {
            return Status(-1);
        }
        try
        {
            return Answer(inPath, request);
        }
        catch (MissingFieldException)
        {
            return Status(1);
        }
    }

    private JObject Answer(string inPath, JObject inRequest)
    {
        JObject player;
        JObject match;
        switch (inPath)
        {
            case "data/version":
                return Ok(new JObject { ["minVer"] = MinVer, ["adApp"] = AdApp, ["adMainBanner"] = AdMainBanner });

            case "players/create_new_player":
                player = new JObject
                {
                    ["uuid"] = Guid.NewGuid().ToString("N").Substring(0, 16),
                    ["username"] = Need(inRequest, "username"),
                    ["friend-list"] = new JArray(),
                    ["match-list"] = new JArray(),
                    ["num-wins"] = 0,
                };
                _players[(string)player["uuid"]] = player;
                return Ok(player);

            case "players/retrieve_player":
                player = Find(_players, inRequest, "uuid");
                return player == null ? Status(704) : Ok(player);

            case "players/retrieve_usernames_by_uuid":
                JArray usernames = new JArray();
                foreach (JToken uuid in (JArray)Need(inRequest, "uuids"))
                {
                    if (!_players.TryGetValue((string)uuid, out player)) return Status(704);
                    usernames.Add(player["username"]);
                }
                return Ok(new JObject { ["usernames"] = usernames });

            case "players/change_player_username":
                string newUsername = (string)Need(inRequest, "new-username");
                player = Find(_players, inRequest, "uuid");
                if (player == null) return Status(704);
                player["username"] = newUsername;
                return Ok(new JObject { ["new-username"] = newUsername });

            case "players/add_player_friend":
                string friendUUID = (string)Need(inRequest, "friend-uuid");
                player = Find(_players, inRequest, "uuid");
                if (player == null) return Status(704);
                if (!_players.ContainsKey(friendUUID)) return Status(714);
                if (!ListAdd(player, "friend-list", friendUUID)) return Status(710);
                return Ok(new JObject { ["friend-uuid"] = friendUUID });

            case "players/remove_player_friend":
                friendUUID = (string)Need(inRequest, "friend-uuid");
                player = Find(_players, inRequest, "uuid");
                if (player == null) return Status(704);
                if (!ListRemove(player, "friend-list", friendUUID)) return Status(724);
                return Ok(new JObject { ["friend-uuid"] = friendUUID });

            case "players/remove_match_from_list":
                string matchUUID = (string)Need(inRequest, "match-uuid");
                player = Find(_players, inRequest, "uuid");
                if (player == null) return Status(704);
                if (!ListRemove(player, "match-list", matchUUID)) return Status(824);
                return Ok(new JObject { ["match-uuid"] = matchUUID });

            case "players/retrieve_rand_player_for_match":
                if (_players.Count == 0) return Status(774);
                player = _players.Values.ElementAt(_random.Next(_players.Count));
                return Ok(new JObject { ["uuid"] = player["uuid"], ["username"] = player["username"] });

            case "match/create_match":
                string xuuid = (string)Need(inRequest, "xuuid");
                string ouuid = (string)Need(inRequest, "ouuid");
                string history = (string)Need(inRequest, "history");
                if (xuuid == ouuid) return Status(810);
                if (!_players.ContainsKey(xuuid) || !_players.ContainsKey(ouuid)) return Status(814);
                matchUUID = xuuid + ouuid;
                if (_matches.ContainsKey(matchUUID)) return Status(820);
                match = new JObject
                {
                    ["match-uuid"] = matchUUID,
                    ["last-update"] = DateTime.UtcNow.ToString("o"),
                    ["xuuid"] = xuuid,
                    ["ouuid"] = ouuid,
                    ["history"] = history,
                    ["state"] = string.Empty,
                };
                _matches[matchUUID] = match;
                ListAdd(_players[xuuid], "match-list", matchUUID);
                ListAdd(_players[ouuid], "match-list", matchUUID);
                return Ok(match);

            case "match/retrieve_match":
                match = Find(_matches, inRequest, "match-uuid");
                return match == null ? Status(804) : Ok(match);

            case "match/update_match_history":
            case "match/update_match_state":
            case "match/update_match":
                string[] fields = inPath == "match/update_match" ? new[] { "history", "state" } : new[] { inPath.Substring("match/update_match_".Length) };
                JObject changes = new JObject();
                foreach (string field in fields)
                {
                    changes[field] = Need(inRequest, field);
                }
                match = Find(_matches, inRequest, "match-uuid");
                if (match == null) return Status(804);
                match.Merge(changes);
                match["last-update"] = DateTime.UtcNow.ToString("o");
                return Ok(match);

            case "match/delete_match":
                match = Find(_matches, inRequest, "match-uuid");
                if (match == null) return Status(804);
                _matches.Remove((string)match["match-uuid"]);
                return Ok(new JObject { ["match-uuid"] = match["match-uuid"] });

            default:
                return null;
        }
    }

    private static JToken Need(JObject inRequest, string inField)
    {
        JToken value = inRequest[inField];
        if (value == null || value.Type == JTokenType.Null) throw new MissingFieldException(inField);
        return value;
    }

    private static JObject Find(Dictionary<string, JObject> inTable, JObject inRequest, string inKeyField)
    {
        JObject found;
        inTable.TryGetValue((string)Need(inRequest, inKeyField), out found);
        return found;
    }

    /// <summary>False when the list already holds the value.</summary>
    private static bool ListAdd(JObject inPlayer, string inList, string inValue)
    {
        JArray list = (JArray)inPlayer[inList];
        if (list.Any(t => (string)t == inValue)) return false;
        list.Add(inValue);
        return true;
    }

    /// <summary>False when the list does not hold the value.</summary>
    private static bool ListRemove(JObject inPlayer, string inList, string inValue)
    {
        JToken item = ((JArray)inPlayer[inList]).FirstOrDefault(t => (string)t == inValue);
        if (item == null) return false;
        item.Remove();
        return true;
    }

    private static JObject Ok(JObject inData)
    {
        JObject answer = (JObject)inData.DeepClone();
        answer["status"] = 0;
        return answer;
    }

    private static JObject Status(int inStatus)
    {
        return new JObject { ["status"] = inStatus };
    }
}
