/*
 * Plays the local game by clicking tiles by name and reading each tile's line back from the
 * screen. Tile ids run 0 to 8 by rows, so 0-1-2 is a row and 0-3-6 is a column. Each line shows
 * the tile's mark (X, O, or . for none) and its owner (P1, P2, or --).
 */
using System.Text.RegularExpressions;
using UnityStandIn;
using Xunit;

/// <summary>The local game's rules: lines, captures, wins, stalemates, refusals.</summary>
public class BoardRulesTests
{
    /// <summary>
    /// Group 2 is the text after the button name and its optional (off), so a tile reads the same
    /// whether or not the board still takes clicks.
    /// </summary>
    private static string Tile(int inTileId)
    {
        return Regex.Match(TestGame.Screen, @"\[Tile" + inTileId + @"\](\(off\))? (.*)").Groups[2].Value;
    }

    [Fact]
    public void AMarkThatCompletesTwoLinesCapturesBothAndWinsAtOnceThenTheBoardRefusesClicksUntilANewGame()
    {
        using (new TestGame())
        {
            // The clicks go two to a turn: X takes 0 and 1, O takes 3 and 4, X takes 5 and 8, and
            // O takes 6 and 7. X's 2 then completes row 0-1-2 and column 2-5-8 together.
            TestGame.Type("Play", "Tile0", "Tile1", "Tile3", "Tile4", "Tile5", "Tile8", "Tile6", "Tile7", "Tile2");

            foreach (int tileId in new[] { 0, 1, 2, 5, 8 })
            {
                Assert.Equal(". P1", Tile(tileId));
            }
            Assert.Equal("O --", Tile(4));
            Assert.Contains("Player 1 wins!", TestGame.Screen);

            TestGame.Type("Tile4");
            Assert.Equal("O --", Tile(4));

            TestGame.Type("Back", "Play");
            Assert.Equal(". --", Tile(0));
            Assert.DoesNotContain("wins", TestGame.Screen);
            Assert.Contains("Player 1's turn (X)", TestGame.Screen);
        }
    }

    [Fact]
    public void ColumnsAndTheOtherDiagonalCaptureForTheirPlayerWithoutAWin()
    {
        using (new TestGame())
        {
            TestGame.Type("Play", "Tile0", "Tile3", "Tile2", "Tile4", "Tile1", "Tile8", "Tile6");

            foreach (int tileId in new[] { 2, 4, 6 })
            {
                Assert.Equal(". P2", Tile(tileId));
            }
            Assert.Equal("X --", Tile(0));
            Assert.DoesNotContain("wins", TestGame.Screen);

            TestGame.Type("Tile5", "Tile6");
            foreach (int tileId in new[] { 0, 3, 6 })
            {
                Assert.Equal(". P1", Tile(tileId));
            }
            Assert.Equal(". P2", Tile(4));
        }
    }

    [Fact]
    public void AFullBoardWithNoLineClearsOneMarkOfThePlayerNotOnTurn()
    {
        using (new TestGame())
        {
            // X ends with 0, 2, 3, 7 and 8 and O with 1, 4, 5 and 6, and neither has a line. Tile8
            // is X's first click of its turn, so O, which is not on turn, loses one of its four
            // marks.
            TestGame.Type("Play", "Tile0", "Tile2", "Tile1", "Tile4", "Tile3", "Tile7", "Tile5", "Tile6", "Tile8");

            Assert.Contains("Stalemate: the mark on tile ", TestGame.Screen);
            Assert.Equal(5, Regex.Matches(TestGame.Screen, @"\] X --").Count);
            Assert.Equal(3, Regex.Matches(TestGame.Screen, @"\] O --").Count);
            Assert.Contains("Player 1's turn (X)", TestGame.Screen);
        }
    }

    [Fact]
    public void AClickOnAMarkedTileIsRefusedAndTheTurnStays()
    {
        using (new TestGame())
        {
            TestGame.Type("Play", "Tile0", "Tile0", "Tile1");

            Assert.Equal("X --", Tile(0));
            Assert.Equal("X --", Tile(1));
            Assert.Contains("Player 2's turn (O)", TestGame.Screen);
        }
    }
}
