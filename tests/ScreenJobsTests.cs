/*
 * Drives the started game through its text screen. Each test opens a TestGame in a using block,
 * clicks buttons by name with TestGame.Type, and checks TestGame.Screen, the log, GameData or
 * PlayerPrefs. Some tests call the game's static entry points directly: GeneralPopup,
 * LoadingIndicator, and ShopIAP found in the scene. Others step frames themselves with
 * Engine.Frame and Engine.RunUntilSettled.
 */
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityStandIn;
using Xunit;

/// <summary>The player's jobs through the screen of the started game.</summary>
public class ScreenJobsTests
{
    [Fact]
    public void StartShowsTheFilledGateForHalfASecondThenTheMainMenuWithVersionAndShop()
    {
        // With inIsSettled false the test steps the frames itself, so the first frame's loading
        // gate can be seen before the menu replaces it.
        using (new TestGame(inIsSettled: false))
        {
            Stopwatch clock = Stopwatch.StartNew();
            Engine.Frame();
            Assert.Contains("== LoadingGate ==\n  Loading...\n  |####################|", TestGame.Screen);

            Engine.RunUntilSettled();

            // Wall-clock time, not a frame count, checks that the gate is held for half a second.
            Assert.True(clock.Elapsed.TotalSeconds >= 0.5);
            Assert.Equal("== MainMenu ==\n  n1.1.0r1\n  [Play]\n  [Tutorial]\n  [Credits]\n== Shop ==\n  [RemoveAds]\n", TestGame.Screen);
            Assert.True(TestGame.Find<GameData>().IsAllDataLoaded);
        }
    }

    [Fact]
    public void LocalGameCapturesLinesWinsAtFiveTilesAndBackReturnsToTheMenu()
    {
        using (new TestGame())
        {
            TestGame.Type("Play");
            Assert.Contains("Player 1's turn (X)\n  [Tile0] . --", TestGame.Screen);

            // The clicks pair up per turn: X on 0 and 1, O on 3 and 4. X's 2 then completes row
            // 0-1-2 for Player 1.
            TestGame.Type("Tile0", "Tile1", "Tile3", "Tile4", "Tile2");
            Assert.Contains("[Tile0] . P1\n  [Tile1] . P1\n  [Tile2] . P1\n  [Tile3] O --\n  [Tile4] O --", TestGame.Screen);

            // X's 8 ends its turn and O's 5 captures row 3-4-5. After O's 6, X retakes the emptied
            // 0 and 4 to fill diagonal 0-4-8, giving Player 1 five tiles: 0, 1, 2, 4 and 8.
            TestGame.Type("Tile8", "Tile5", "Tile6", "Tile0", "Tile4");
            // (off) marks tiles that no longer take clicks once the game is won.
            Assert.Contains("[Tile4](off) . P1", TestGame.Screen);
            Assert.Contains("Player 1 wins!", TestGame.Screen);

            TestGame.Type("Back");
            Assert.StartsWith("== MainMenu ==", TestGame.Screen);
            Assert.DoesNotContain("Tile0", TestGame.Screen);
        }
    }

    [Fact]
    public void TutorialStepsThroughItsSlidesAndClosesPastTheLast()
    {
        using (new TestGame())
        {
            TestGame.Type("Tutorial");
            Assert.Contains("== Tutorial ==\n  <slide 1 (blank placeholder)>\n  [Next]\n", TestGame.Screen);

            TestGame.Type("Next");
            Assert.Contains("<slide 2 (blank placeholder)>\n  [Prev]\n  [Next]\n", TestGame.Screen);

            TestGame.Type("Prev");
            Assert.Contains("<slide 1 (blank placeholder)>\n  [Next]\n", TestGame.Screen);

            // From slide 1, three Nexts carry the tutorial past its last slide, which closes it.
            TestGame.Type("Next", "Next", "Next");
            Assert.DoesNotContain("Tutorial ==", TestGame.Screen);
        }
    }

    [Fact]
    public void CreditsHideTheMenuAndShopAndBackReturns()
    {
        using (new TestGame())
        {
            TestGame.Type("Credits");
            Assert.Equal("== Credits ==\n  Credits: thanks for playing!\n  [Back]\n", TestGame.Screen);

            TestGame.Type("Back");
            Assert.Contains("== MainMenu ==", TestGame.Screen);
            Assert.Contains("== Shop ==", TestGame.Screen);
        }
    }

    [Fact]
    public void EscapeQuitsFromTheMainMenuOnly()
    {
        using (new TestGame())
        {
            // Escape is pressed on the credits screen and during a game, and neither press quits;
            // each Back returns to the main menu.
            TestGame.Type("Credits", "escape", "Back", "Play", "escape", "Back");
            Assert.False(Engine.HasQuit);

            TestGame.Type("escape");
            Assert.True(Engine.HasQuit);
        }
    }

    [Fact]
    public void RemoveAdsOnTheUnpaidStoreChangesNothing()
    {
        using (TestGame game = new TestGame())
        {
            TestGame.Type("RemoveAds");

            Assert.Contains("Purchase of no_ads failed", game.Log.ToString());
            Assert.False(GameData.IsAdsRemoved);
            Assert.False(PlayerPrefs.HasKey(GameData.ADS_REMOVED_KEY));
            Assert.Contains("[RemoveAds]", TestGame.Screen);
        }
    }

    [Fact]
    public void RestorePurchasesRestoresNoAdsOnlyFromAPaidStore()
    {
        using (new TestGame())
        {
            TestGame.Find<ShopIAP>().RestorePurchases();
            Assert.False(GameData.IsAdsRemoved);

            StandInStore.IsPaid = true;
            TestGame.Find<ShopIAP>().RestorePurchases();
            Assert.True(GameData.IsAdsRemoved);
        }
    }

    [Fact]
    public void PopupShowsOnceRunsItsCallbackOnDismissAndCloses()
    {
        using (new TestGame())
        {
            int dismissed = 0;
            GeneralPopup.Popup("Saved.", "OK", delegate { dismissed++; });
            // A popup asked for while one is open is dropped: the first stays shown, and after the
            // dismiss no popup is left.
            GeneralPopup.Popup("Second", "No");
            Assert.Contains("== Popup ==\n  Saved.\n  [Dismiss] OK\n", TestGame.Screen);

            TestGame.Type("Dismiss");
            Assert.Equal(1, dismissed);
            Assert.DoesNotContain("Popup ==", TestGame.Screen);

            // A dismiss action may open the next popup, and a popup from a newly loaded scene takes over.
            GeneralPopup.Popup("Saved.", "OK", delegate { GeneralPopup.Popup("Next", "OK"); });
            TestGame.Type("Dismiss");
            Assert.Contains("== Popup ==\n  Next\n", TestGame.Screen);
            Scene.Build();
            Engine.RunUntilSettled();
            GeneralPopup.Popup("New scene", "OK");
            Assert.Contains("== Popup ==\n  New scene\n", TestGame.Screen);
        }
    }

    [Fact]
    public void DoublePopupRunsTheClickedSidesCallbackAndCloses()
    {
        using (new TestGame())
        {
            string clicked = string.Empty;
            GeneralPopup.DoublePopup("Leave?", "No", "Yes", delegate { clicked += "left "; }, delegate { clicked += "right"; });
            Assert.Contains("== DoublePopup ==\n  Leave?\n  [Left] No\n  [Right] Yes\n", TestGame.Screen);

            TestGame.Type("Left");
            Assert.DoesNotContain("DoublePopup ==", TestGame.Screen);
            GeneralPopup.DoublePopup("Leave?", "No", "Yes", delegate { clicked += "left "; }, delegate { clicked += "right"; });
            TestGame.Type("Right");
            Assert.Equal("left right", clicked);
            Assert.DoesNotContain("DoublePopup ==", TestGame.Screen);

            // A null left callback is accepted. The right one opens another double popup from
            // inside the click, and that new one stays shown.
            GeneralPopup.DoublePopup("Leave?", "No", "Yes", null, delegate { GeneralPopup.DoublePopup("Sure?", "No", "Yes"); });
            TestGame.Type("Right");
            Assert.Contains("== DoublePopup ==\n  Sure?\n", TestGame.Screen);
        }
    }

    [Fact]
    public void LoadingIndicatorSpinsWhileShownAndIgnoresAShowWithin100ms()
    {
        using (new TestGame())
        {
            // Sleeping 150 ms first lets more than 100 ms pass before this show, so it is not the
            // ignored kind checked at the end.
            Thread.Sleep(150);
            LoadingIndicator.SetVisible(true);
            Engine.Frame();
            Engine.Frame();
            Assert.Contains("<spinner (blank placeholder)>", TestGame.Screen);
            // _pivot is private, so reflection reads it from the scene's LoadingIndicator.
            Transform pivot = (Transform)typeof(LoadingIndicator).GetField("_pivot", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(TestGame.Find<LoadingIndicator>());
            // AngleAxis gives w = cos(angle / 2), so any turn that is not a multiple of 360
            // degrees moves w off 1; a 90 degree turn, for example, gives about 0.707.
            Assert.NotEqual(Quaternion.identity.w, pivot.localRotation.w);

            LoadingIndicator.SetVisible(false);
            // The hide and this show fall within 100 ms of each other, so the show is ignored and
            // the indicator stays off the screen.
            LoadingIndicator.SetVisible(true);
            Assert.DoesNotContain("LoadingIndicator ==", TestGame.Screen);
        }
    }
}
