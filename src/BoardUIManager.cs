using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows whose turn it is and how the game went. The animations finish at once.
/// </summary>
public class BoardUIManager : MonoBehaviour
{
    [SerializeField] private Board _board;
    [SerializeField] private Text _currentPlayerText;
    [SerializeField] private Text _resultText;

    public void ResetBoardUI()
    {
        _currentPlayerText.text = string.Empty;
        _resultText.text = string.Empty;
    }

    public void SetCurrentPlayerUI(ePlayer inPlayer)
    {
        _currentPlayerText.text = GetPlayerName(inPlayer) + "'s turn (" + XOManager.GetPlayerXO(inPlayer) + ")";
        _resultText.text = string.Empty;
    }

    public void StartWinAnimation(ePlayer inPlayer)
    {
        _resultText.text = GetPlayerName(inPlayer) + " wins!";
    }

    /// <summary>
    /// Clears the mark that XOLocalManager chose to break the stalemate.
    /// </summary>
    public void StartStalemateAnimation(int inTileId)
    {
        _board.SetTileXO(inTileId, Board.Tile.eXOState.NIL);
        _resultText.text = "Stalemate: the mark on tile " + inTileId + " is cleared.";
    }

    private string GetPlayerName(ePlayer inPlayer)
    {
        return inPlayer == ePlayer.PLAYERONE ? "Player 1" : "Player 2";
    }
}
