/*
 * Switches between the main menu and the board, keeps the current play mode, and forwards
 * placements to the local game manager only while that mode is LOCAL. StartLocalPlayMode shows the
 * board canvases and prepares a fresh local game. ExitBoard hides the canvases, returns to the
 * main menu for a local game and resets the mode to NIL. Static helpers map players to marks and
 * look up match data.
 */
using System.Collections.Generic;
using UnityEngine;
using DaburuTools.Utils;

public class XOManager : MonoBehaviour
{
    [Header("UI")]
    [SerializeField] private Canvas _gameCanvas;
    [SerializeField] private Canvas _boardCanvasPanel;

    [Space(5)]
    [Header("Game Variables")]
    [SerializeField] private Board _board;
    [SerializeField] private XOLocalManager _xoLocalManager;

    private ePlayMode _playMode;

    [Space(5)]
    [Header("Misc")]
    [SerializeField] private MainMenu _mainMenu;

    private void Awake()
    {
        _gameCanvas.enabled = false;
        _boardCanvasPanel.enabled = false;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void StartLocalPlayMode()
    {
        _playMode = ePlayMode.LOCAL;

        _gameCanvas.enabled = true;
        _boardCanvasPanel.enabled = true;

        _mainMenu.DisableAllMenus();

        _xoLocalManager.PrepareLocalGame();
    }

    public void OnXOPlace(XOEventPlaceInfo xopi)
    {
        switch(_playMode)
        {
            case ePlayMode.LOCAL:
                _xoLocalManager.OnXOPlace(xopi);
                break;

            default:
                Debug.LogWarning("Placing XO when game mode is NIL?");
                break;
        }
    }

    public void ExitBoard()
    {
        _gameCanvas.enabled = false;
        _boardCanvasPanel.enabled = false;

        switch(_playMode)
        {
            case ePlayMode.LOCAL:
                _mainMenu.EnterMainMenu();
                break;

            default:
                Debug.Log("_playMode is NIL. Attempting to ExitBoard when there is no game?");
                break;
        }

        // The mode is reset even when it was already NIL, so a later placement is only logged as a
        // warning.
        _playMode = ePlayMode.NIL;
    }

    public static bool IsPlayerOne(MatchData inMatch)
    {
        bool isPlayerOne = true;

        // Only a match whose Ouuid equals the local player's id makes this false; every other
        // match counts as player one.
        if (inMatch.Ouuid == GameData.PlayerUUID)
        {
            isPlayerOne = false;
        }

        return isPlayerOne;
    }

    public static Board.Tile.eXOState GetPlayerXO(ePlayer inPlayer)
    {
        if(inPlayer == ePlayer.PLAYERONE)
        {
            return Board.Tile.eXOState.X;
        }
        else if(inPlayer == ePlayer.PLAYERTWO)
        {
            return Board.Tile.eXOState.O;
        }

        return Board.Tile.eXOState.NIL;
    }

    public static bool HasMatchAgainstPlayer(string inOpponentID)
    {
        for(int i = 0; i < GameData.Player.matchList.Length; i++)
        {
            // Takes characters 16 to 31 of each entry; String.Substring throws for an entry
            // shorter than 32 characters.
            string matchId = GameData.Player.matchList[i].Substring(16, 16);
            if(matchId == inOpponentID)
            {
                return true;
            }
        }

        return false;
    }
}
public class XOEventPlaceInfo
{
    /// <summary>
    /// Filled in stages: the tile id comes from the placement, Player is set by XOLocalManager, and
    /// TileClearList is read after CheckFor3InARow.
    /// </summary>
    public int TilePlaced = -1;
    public List<Vector2> TileClearList;
    public ePlayer Player = ePlayer.NIL;
}
