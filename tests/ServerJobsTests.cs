/*
 * The tests check the game's data load, ad banner and API calls against an ApiServer listening on
 * a free local port. Each test builds the scene through TestGame, drives it by typing button
 * names, and reads the engine's screen text and log. API calls go through TestGame.Call, which
 * captures the JObject handed to the handler and runs the engine until settled, so the answer can
 * be asserted on the next line. Restart clears objects and statics but keeps PlayerPrefs and the
 * server, which lets tests check what survives a new start.
 */
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The data load, the ads banner and the API calls, against the API server stand-in.</summary>
public class ServerJobsTests
{
    [Fact]
    public void AllDataLoadedStartsTheBannerWithTheServersIds()
    {
        // The scene first starts with nothing listening on the port, so the ad ids below can only
        // reach the game through the load that Restart triggers.
        using (TestGame game = new TestGame(inIsServerUp: false))
        {
            game.StartServer();
            // Both ids are set before Restart because the banner is started from the data the
            // server returns.
            game.Server.AdApp = "app-7";
            game.Server.AdMainBanner = "banner-7";
            game.Restart();

            Assert.Contains("[log] MobileAds.Initialize: app app-7\n", game.Log.ToString());
            // One contiguous string also checks the order: create, then load, then show.
            Assert.Contains("[log] BannerView created: unit banner-7, SmartBanner, Bottom\n[log] BannerView.LoadAd: unit banner-7\n[log] BannerView.Show: unit banner-7\n", game.Log.ToString());
        }
    }

    [Fact]
    public void TheTutorialHidesTheBannerAndShowsItAfter()
    {
        using (TestGame game = new TestGame())
        {
            TestGame.Type("Tutorial");
            Assert.EndsWith("BannerView.Hide: unit stub-main-banner\n", game.Log.ToString());

            // The three Next presses step through to the tutorial's end, which is where the banner
            // must come back.
            TestGame.Type("Next", "Next", "Next");
            Assert.EndsWith("BannerView.Show: unit stub-main-banner\n", game.Log.ToString());
        }
    }

    [Fact]
    public void RemoveAdsOnAPaidStoreDestroysTheBannerSavesTheKeyAndHidesTheButtonAtTheNextUpdate()
    {
        using (TestGame game = new TestGame())
        {
            // The TestGame constructor resets IsPaid to false, so the paid store has to be set
            // after construction.
            StandInStore.IsPaid = true;
            TestGame.Type("RemoveAds");

            Assert.True(GameData.IsAdsRemoved);
            Assert.Contains("BannerView.Destroy: unit stub-main-banner", game.Log.ToString());
            Assert.True(PlayerPrefs.HasKey(GameData.ADS_REMOVED_KEY));

            // Another completed load is where the button's visibility is checked, so the flag
            // saved above must hide it.
            GameData.OnAllDataLoaded();
            Assert.DoesNotContain("RemoveAds", TestGame.Screen);
        }
    }

    [Fact]
    public void AFailedLoadOpensRetryAndRetryLoadsOnceTheServerIsUp()
    {
        using (TestGame game = new TestGame(inIsServerUp: false))
        {
            // With no server at start, the load fails and the retry panel is shown instead.
            Assert.Contains("== RetryPanel ==", TestGame.Screen);
            Assert.False(TestGame.Find<GameData>().IsAllDataLoaded);

            // The server reuses the same Port, so the GAME_API_URL set by the constructor reaches
            // it without change.
            game.StartServer();
            TestGame.Type("Retry");

            Assert.DoesNotContain("RetryPanel", TestGame.Screen);
            Assert.True(TestGame.Find<GameData>().IsAllDataLoaded);
            Assert.Contains("BannerView.Show", game.Log.ToString());
        }
    }

    [Fact]
    public void AnOutdatedVersionOpensItsPanelAndNeverLoadsEvenOnRetry()
    {
        using (TestGame game = new TestGame(inMinVer: "1.2.0"))
        {
            Assert.Contains("== VersionOutdatedPanel ==", TestGame.Screen);
            TestGame.Type("Update");
            Assert.Contains("Open store link.", game.Log.ToString());

            // No retry button is on screen, so the retry is called directly and the engine is run
            // until any request it makes has finished.
            GameData.OnRetryDataLoad();
            UnityStandIn.Engine.RunUntilSettled();
            Assert.False(TestGame.Find<GameData>().IsAllDataLoaded);
            // No MobileAds line shows that the banner start was never reached.
            Assert.DoesNotContain("MobileAds", game.Log.ToString());
        }
    }

    [Fact]
    public void PlayerAccountCallsReachTheServerAndTheSavedPlayerIsReadBackAtTheNextStart()
    {
        using (TestGame game = new TestGame())
        {
            // The second player created, "ann", becomes the current player, and its uuid is the
            // one the game keeps.
            string friend = (string)TestGame.Call(h => GameData.CreateNewPlayer("bo", h))["uuid"];
            string uuid = (string)TestGame.Call(h => GameData.CreateNewPlayer("ann", h))["uuid"];
            Assert.Equal(16, uuid.Length);
            Assert.Equal("ann", GameData.Player.username);

            // Restart keeps the PlayerPrefs file, so the uuid and username here must come from
            // what the game saved.
            game.Restart();
            Assert.Equal(uuid, GameData.PlayerUUID);
            Assert.Equal("ann", GameData.Player.username);

            TestGame.Call(h => GameData.AddPlayerFriend(uuid, friend, h));
            Assert.Equal(new[] { friend }, GameData.Player.friendList);
            JObject usernames = TestGame.Call(h => GameData.RetrieveUsernamesByUUID(new[] { uuid, friend }, h));
            Assert.Equal(new[] { "ann", "bo" }, GameData.GetUsernamesFromJSON(usernames));
            TestGame.Call(h => GameData.ChangePlayerUsername(uuid, "anna", h));
            Assert.Equal("anna", GameData.Player.username);
            TestGame.Call(h => GameData.RemovePlayerFriend(uuid, friend, h));
            Assert.Empty(GameData.Player.friendList);
            Assert.Contains((string)TestGame.Call(h => GameData.RetrieveRandPlayerForMatch(h))["uuid"], new[] { uuid, friend });
            Assert.Equal("anna", (string)TestGame.Call(h => GameData.RetrievePlayerData(uuid, h))["username"]);

            // Linking by id switches the current player to the friend and writes it to the "UUID"
            // key.
            TestGame.Call(h => GameData.LinkByPlayerID(friend, h));
            Assert.Equal(friend, GameData.PlayerUUID);
            Assert.Equal(friend, PlayerPrefs.GetString("UUID"));
            // A successful refresh gives status 0.
            Assert.Equal(0, GameData.GetStatusCode(TestGame.Call(h => GameData.RefreshPlayerData(h))));

            int status = GameData.GetStatusCode(TestGame.Call(h => GameData.RetrievePlayerData("unknown", h)));
            Assert.Equal("Player not found.", GameData.GetErrorText(status));
        }
    }

    [Fact]
    public void MatchCallsReachTheServerAndTheHistoryReadsBack()
    {
        using (TestGame game = new TestGame())
        {
            string opponent = (string)TestGame.Call(h => GameData.CreateNewPlayer("bo", h))["uuid"];
            string uuid = (string)TestGame.Call(h => GameData.CreateNewPlayer("ann", h))["uuid"];
            XOActionInfo[] actions = {
                new XOActionInfo { eActionType = XOActionInfo.ACTION_TYPE.Place, ActionValue = 8 },
                new XOActionInfo { eActionType = XOActionInfo.ACTION_TYPE.Stalemate, ActionValue = 4 },
                new XOActionInfo { eActionType = XOActionInfo.ACTION_TYPE.Win, ActionValue = (int)ePlayer.PLAYERTWO },
            };
            // The action list is turned into the history string that the match stores, and it is
            // read back below.
            string history = XOActionInfo.ActionHistoryToString(actions);

            MatchData match = GameData.JSONToMatchData(TestGame.Call(h => GameData.CreateNewMatch(uuid, opponent, history, h)));
            Assert.Contains("Analytics event CREATE_ONLINE_MATCH: uuid=" + uuid, game.Log.ToString());
            // The refresh reloads the player's data, so XOManager sees the match that was just
            // created.
            TestGame.Call(h => GameData.RefreshPlayerData(h));
            Assert.True(XOManager.HasMatchAgainstPlayer(opponent));
            // "ann" created the match, so she is player one, and player two is shown as O.
            Assert.True(XOManager.IsPlayerOne(match));
            Assert.Equal(Board.Tile.eXOState.O, XOManager.GetPlayerXO(ePlayer.PLAYERTWO));

            XOActionInfo[] readBack = XOActionInfo.StringToActionHistory(GameData.JSONToMatchData(TestGame.Call(h => GameData.RetrieveMatch(match.matchUUID, h))).history);
            // The Win value (int)ePlayer.PLAYERTWO reads back as 1.
            Assert.Equal(new[] { "Place 8", "Stalemate 4", "Win 1" }, System.Array.ConvertAll(readBack, a => a.eActionType + " " + a.ActionValue));

            // Each update returns the stored match, so the new fields can be read straight from
            // the answer.
            Assert.Equal("h2", (string)TestGame.Call(h => GameData.UpdateMatchHistory(match.matchUUID, "h2", h))["history"]);
            Assert.Equal("s2", (string)TestGame.Call(h => GameData.UpdateMatchState(match.matchUUID, "s2", h))["state"]);
            JObject updated = TestGame.Call(h => GameData.UpdateMatch(match.matchUUID, "h3", "s3", h));
            Assert.Equal("h3 s3", updated["history"] + " " + updated["state"]);

            TestGame.Call(h => GameData.RemoveMatchFromPlayerList(uuid, match.matchUUID, h));
            Assert.Empty(GameData.Player.matchList);
            // The match has already left the player's list, and deleting it makes the next
            // RetrieveMatch return the "Match not found." status.
            TestGame.Call(h => GameData.DeleteMatchFromServer(match.matchUUID, h));
            int status = GameData.GetStatusCode(TestGame.Call(h => GameData.RetrieveMatch(match.matchUUID, h)));
            Assert.Equal("Match not found.", GameData.GetErrorText(status));
        }
    }

    [Fact]
    public void NetworkErrorsAndIncompleteRequestsReachTheHandlersAsStatusCodes()
    {
        using (TestGame game = new TestGame())
        {
            // A null username yields the incomplete-request status.
            int status = GameData.GetStatusCode(TestGame.Call(h => GameData.CreateNewPlayer(null, h)));
            Assert.Equal("Request data was incomplete.", GameData.GetErrorText(status));

            // The same server at a path it does not serve gives status 1404.
            System.Environment.SetEnvironmentVariable("GAME_API_URL", "http://127.0.0.1:" + game.Port + "/unknown/");
            Assert.Equal(1404, GameData.GetStatusCode(TestGame.Call(h => GameData.RetrieveMatch("m", h))));

            // A newly found free port has nothing listening on it, so the call fails before any
            // answer is received.
            System.Environment.SetEnvironmentVariable("GAME_API_URL", "http://127.0.0.1:" + TestGame.FreePort() + "/");
            Assert.Equal("Network Error", GameData.GetErrorText(GameData.GetStatusCode(TestGame.Call(h => GameData.RetrieveMatch("m", h)))));

            // A body that is not JSON gives 9999, and an empty JSON object gives 9998.
            Assert.Equal(9999, StatusFromBody("not json"));
            Assert.Equal(9998, StatusFromBody("{}"));
        }
    }

    /// <summary>The status that a call gets from a server that answers with this body.</summary>
    private static int StatusFromBody(string inBody)
    {
        int port = TestGame.FreePort();
        using (HttpListener listener = new HttpListener())
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // The background task answers only one request, writing the raw body and closing the
            // response.
            Task.Run(async delegate
            {
                HttpListenerContext context = await listener.GetContextAsync();
                byte[] body = Encoding.UTF8.GetBytes(inBody);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            // GAME_API_URL stays pointed here after the helper returns; each test's TestGame
            // constructor sets it again.
            System.Environment.SetEnvironmentVariable("GAME_API_URL", "http://127.0.0.1:" + port + "/");
            // TestGame.Call runs the engine until settled, so the answer is in before the using
            // block stops the listener.
            return GameData.GetStatusCode(TestGame.Call(h => GameData.RetrieveMatch("m", h)));
        }
    }
}
