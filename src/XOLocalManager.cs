/*
 * Runs a local two-player game on a shared board, where each player makes two placements per turn
 * before play passes to the other. When a placement completes a three-in-a-row, the listed tiles
 * are claimed for the placing player and their marks cleared, and a player holding at least five
 * tiles wins. When the board reports a stalemate, a random tile of the player not on turn is
 * picked for removal. Placements, stalemates and wins are appended to an action history that
 * LoadBoardFromHistory can replay step by step onto a cleared board.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class XOLocalManager : MonoBehaviour
{
    [SerializeField] private Button _replayButton;
    [SerializeField] private Button _refreshButton;
    [SerializeField] private BoardUIManager _boardUIManager;

    [Space(5)]
    [Header("Game Variables")]
    [SerializeField] private Board _board;
    /// <summary>
    /// SwitchPlayer runs when _placeCounter reaches this value, and the replay in
    /// LoadBoardFromHistory switches players at the same count.
    /// </summary>
    public const int NUM_PLAYERS = 2;
    public const int NUM_PLACES_PER_TURN = 2;
    public const int NUM_TILES_TO_WIN = 5;
    /// <summary>
    /// Guards LoadBoardFromHistory so that only one replay coroutine runs at a time.
    /// </summary>
    private bool _isLoadingBoard = false;
    private int _placeCounter = 0;

    [Header("UI")]
    [SerializeField] private Image[] _xoUIObjects = new Image[9];

    private List<XOActionInfo> _actionHistory = new List<XOActionInfo>();
    private int[] _playerTurnCounter = new int[NUM_PLAYERS];
    private ePlayer _currentPlayerTurn = ePlayer.NIL;

    private void Awake()
    {
        _replayButton.interactable = false;
        _refreshButton.interactable = false;
    }

    private void Update()
    {
    }

    public void PrepareLocalGame()
    {
        Debug.Log("Preparing local game");
        // Resets the history and counters and gives player one the first turn with X, then clears
        // and unlocks the board; the picker is set before interaction is enabled.
        _actionHistory.Clear();
        _playerTurnCounter[(int)ePlayer.PLAYERONE] = 0;
        _playerTurnCounter[(int)ePlayer.PLAYERTWO] = 0;
        _placeCounter = 0;
        _currentPlayerTurn = ePlayer.PLAYERONE;
        _boardUIManager.ResetBoardUI();
        _boardUIManager.SetCurrentPlayerUI(_currentPlayerTurn);
        _board.SetXOPicker(Board.Tile.eXOState.X);
        _board.ClearBoard();
        _board.SetInteractable(true);
    }

    public void OnXOPlace(XOEventPlaceInfo inXopi)
    {
        Debug.Log("XO Placed in local");
        XOActionInfo currentAction = new XOActionInfo();
        currentAction.eActionType = XOActionInfo.ACTION_TYPE.Place;
        currentAction.ActionValue = inXopi.TilePlaced;
        AddActionToHistory(currentAction);
        // Starts empty (type NIL) and is filled only on a win or a stalemate; it is added to
        // history after the Place action, so a replay meets the actions in the same order.
        XOActionInfo potentialWinOrStalemateAction = new XOActionInfo();

        // The player must be set before the row check, because Handle3InARow claims tiles for
        // inXopi.Player.
        inXopi.Player = _currentPlayerTurn;

        // Passed by ref; Handle3InARow then reads the TileClearList that the board leaves in it.
        bool found3InARow = _board.CheckFor3InARow(ref inXopi);
        if (found3InARow == true)
        {
            Handle3InARow(ref inXopi);

            // A win is checked only after a row, since only rows claim tiles and raise a player's
            // count.
            ePlayer result = CheckForWinner();
            if (result != ePlayer.NIL)
            {
                potentialWinOrStalemateAction.eActionType = XOActionInfo.ACTION_TYPE.Win;
                potentialWinOrStalemateAction.ActionValue = (int)inXopi.Player;

                _board.SetInteractable(false);
                _boardUIManager.StartWinAnimation(inXopi.Player);
            }
        }

        if (potentialWinOrStalemateAction.eActionType != XOActionInfo.ACTION_TYPE.Win)
        {
            _placeCounter++;

            // For example, the first placement of a turn takes the counter to 1, and the second
            // takes it to 2 and switches players.
            if (_placeCounter == NUM_PLACES_PER_TURN)
            {
                SwitchPlayer();
            }

            // Checked after any switch, so HandleStalemate sees the player whose turn comes next.
            bool isStalemate = _board.CheckForStalemate();
            if (isStalemate == true)
            {
                potentialWinOrStalemateAction.eActionType = XOActionInfo.ACTION_TYPE.Stalemate;
                // The recorded value is the tile chosen for removal, which the replay clears.
                potentialWinOrStalemateAction.ActionValue = HandleStalemate(ref inXopi, _currentPlayerTurn);
            }
        }

        if (potentialWinOrStalemateAction.eActionType != XOActionInfo.ACTION_TYPE.NIL)
        {
            AddActionToHistory(potentialWinOrStalemateAction);
        }
    }

    private void Handle3InARow(ref XOEventPlaceInfo inXopi)
    {
        // Each entry is an (x, y) board coordinate turned into a tile id; the tile is claimed for
        // the player and its X or O mark is removed.
        for (int i = 0; i < inXopi.TileClearList.Count; i++)
        {
            int tileId = _board.GetTileID((int)inXopi.TileClearList[i].x, (int)inXopi.TileClearList[i].y);
            _board.SetTileState(tileId, inXopi.Player);

            _board.SetTileXO(tileId, Board.Tile.eXOState.NIL);
        }
    }

    private void SwitchPlayer()
    {
        // Credits the finished turn to the player who is leaving, before the switch.
        _playerTurnCounter[(int)_currentPlayerTurn]++;
        if (_currentPlayerTurn == ePlayer.PLAYERONE)
        {
            _currentPlayerTurn = ePlayer.PLAYERTWO;
            _board.SetXOPicker(Board.Tile.eXOState.O);
        }
        else
        {
            _currentPlayerTurn = ePlayer.PLAYERONE;
            _board.SetXOPicker(Board.Tile.eXOState.X);
        }

        // Resets the per-turn count so the new player gets a full two placements.
        _placeCounter = 0;

        _boardUIManager.SetCurrentPlayerUI(_currentPlayerTurn);
    }

    private int HandleStalemate(ref XOEventPlaceInfo inXopi, ePlayer nextPlayerToPlace)
    {
        ePlayer playerNotOnTurn = ePlayer.PLAYERONE;

        if(_currentPlayerTurn == ePlayer.PLAYERONE)
        {
            playerNotOnTurn = ePlayer.PLAYERTWO;
        }

        // Delete one tile of player who didn't place to prevent stalemate
        List<int> playerXOList = _board.GetPlayerXOList(playerNotOnTurn);
        // The int overload of Random.Range excludes the upper bound, so the index stays within the
        // list.
        int randomIndex = Random.Range(0, playerXOList.Count);

        int tileToDestroy = playerXOList[randomIndex];

        // Only the animation starts here; the tile id is returned for the history record.
        _boardUIManager.StartStalemateAnimation(tileToDestroy);

        return tileToDestroy;
    }

    public ePlayer GetCurrentPlayer()
    {
        return _currentPlayerTurn;
    }

    private ePlayer CheckForWinner()
    {
        if (_board.GetNoOfPlayerTiles(ePlayer.PLAYERONE) >= NUM_TILES_TO_WIN)
        {
            return ePlayer.PLAYERONE;
        }

        if(_board.GetNoOfPlayerTiles(ePlayer.PLAYERTWO) >= NUM_TILES_TO_WIN)
        {
            return ePlayer.PLAYERTWO;
        }

        return ePlayer.NIL;
    }

    private void AddActionToHistory(XOActionInfo inXoai)
    {
        _actionHistory.Add(inXoai);
    }

    private IEnumerator LoadBoardFromHistory()
    {
        // A second start while a replay is running returns at once without touching the board.
        if(_isLoadingBoard)
        {
            Debug.Log("Failed to load board from history. Board is in the middle of loading something ");
            yield break;
        }

        Debug.Log("Loading board from action history. History size: " + _actionHistory.Count);

        _isLoadingBoard = true;
        _board.SetInteractable(false);
        _board.ClearBoard();

        Queue<XOActionInfo> actionQueue = new Queue<XOActionInfo>();
        for (int i = 0; i < _actionHistory.Count; i++)
        {
            actionQueue.Enqueue(_actionHistory[i]);
        }

        // The replay rebuilds whose turn it is from the actions alone, starting with player one
        // and switching after every two Place actions, as OnXOPlace does.
        ePlayer currentPlayer = ePlayer.PLAYERONE;
        int placeCounter = 0;
        bool isGameWon = false;
        while(actionQueue.Count > 0)
        {
            XOActionInfo currentAction = actionQueue.Dequeue();
            Board.Tile.eXOState playerXOState = Board.Tile.eXOState.NIL;
            XOEventPlaceInfo xopi = new XOEventPlaceInfo();

            if (currentPlayer == ePlayer.PLAYERONE)
            {
                playerXOState = Board.Tile.eXOState.X;
            }
            else if(currentPlayer == ePlayer.PLAYERTWO)
            {
                playerXOState = Board.Tile.eXOState.O;
            }
            else
            {
                Debug.Log("playerXOState should not be NIL. Saved to action history wrongly?");
            }

            switch(currentAction.eActionType)
            {
                case XOActionInfo.ACTION_TYPE.Place:
                    _board.SetTileXO(currentAction.ActionValue, playerXOState);
                    xopi.TilePlaced = currentAction.ActionValue;
                    xopi.Player = currentPlayer;
                    bool found3InARow = _board.CheckFor3InARow(ref xopi);
                    if (found3InARow == true)
                    {
                        Handle3InARow(ref xopi);
                    }

                    placeCounter++;
                    if (placeCounter == NUM_PLACES_PER_TURN)
                    {
                        if (currentPlayer == ePlayer.PLAYERONE)
                        {
                            currentPlayer = ePlayer.PLAYERTWO;
                        }
                        else if(currentPlayer == ePlayer.PLAYERTWO)
                        {
                            currentPlayer = ePlayer.PLAYERONE;
                        }
                        else
                        {
                            Debug.LogError("currentPlayer is NIL.");
                        }

                        placeCounter = 0;
                    }

                    break;

                case XOActionInfo.ACTION_TYPE.Stalemate:
                    // Clears the tile that HandleStalemate chose when the stalemate was recorded.
                    _board.SetTileXO(currentAction.ActionValue, Board.Tile.eXOState.NIL);
                    break;

                case XOActionInfo.ACTION_TYPE.Win:
                    _board.SetInteractable(false);
                    isGameWon = true;
                    break;
            }

            // Each action waits 0.3 seconds, so a history of 20 actions takes about 6 seconds to
            // replay.
            yield return new WaitForSeconds(0.3f);
        }

        _isLoadingBoard = false;
        // A replayed win leaves the board locked, as in live play.
        _board.SetInteractable(!isGameWon);
    }
}
