/*
 * Keeps nine tiles, each with a mark and an owner that change separately: SetTileXO sets the mark
 * and SetTileState sets the owner. Every change redraws the tile's text through UpdateTileUI.
 * Awake makes the tiles and hooks each button to its own tile id. A click on an empty tile places
 * the current picker mark and then reports the tile to XOManager, which can query the board
 * through CheckFor3InARow, CheckForStalemate and the counting methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The 3 x 3 grid, tile id = y * SIZE + x. Each tile holds a mark and an owner. A click on an empty
/// tile places the picker's mark and hands the place to XOManager.
/// </summary>
public class Board : MonoBehaviour
{
    public class Tile
    {
        /// <summary>
        /// NIL marks an empty tile; both the click check and the stalemate check test for it.
        /// </summary>
        public enum eXOState
        {
            NIL,
            X,
            O,
        }

        public eXOState XOState = eXOState.NIL;
        public ePlayer Owner = ePlayer.NIL;
    }

    public const int SIZE = 3;

    [SerializeField] private XOManager _xoManager;
    /// <summary>
    /// Awake and UpdateTileUI index these arrays with every tile id, so any arrays assigned here
    /// need at least SIZE * SIZE entries.
    /// </summary>
    [SerializeField] private Button[] _tileButtons = new Button[SIZE * SIZE];
    [SerializeField] private Text[] _tileTexts = new Text[SIZE * SIZE];

    private Tile[] _tiles = new Tile[SIZE * SIZE];
    private Tile.eXOState _xoPicker = Tile.eXOState.NIL;

    private void Awake()
    {
        for (int i = 0; i < _tiles.Length; i++)
        {
            // A copy is needed because a lambda in a for loop captures the one loop variable,
            // which would read 9 for every button after the loop ends.
            int tileId = i;
            _tiles[i] = new Tile();
            _tileButtons[i].onClick.AddListener(delegate { OnTileClicked(tileId); });
            // A new tile shows ". --".
            UpdateTileUI(i);
        }
    }

    public void SetXOPicker(Tile.eXOState inXOState)
    {
        _xoPicker = inXOState;
    }

    public void ClearBoard()
    {
        for (int i = 0; i < _tiles.Length; i++)
        {
            _tiles[i].XOState = Tile.eXOState.NIL;
            _tiles[i].Owner = ePlayer.NIL;
            UpdateTileUI(i);
        }
    }

    public void SetInteractable(bool inIsInteractable)
    {
        for (int i = 0; i < _tileButtons.Length; i++)
        {
            _tileButtons[i].interactable = inIsInteractable;
        }
    }

    private void OnTileClicked(int inTileId)
    {
        // A click on a marked tile does nothing more: no mark is changed and XOManager is not
        // told.
        if (_tiles[inTileId].XOState != Tile.eXOState.NIL)
        {
            Debug.Log("Tile " + inTileId + " already holds a mark.");
            return;
        }

        // The mark is placed before the event, so the board already holds it when XOManager
        // handles the placement.
        SetTileXO(inTileId, _xoPicker);
        _xoManager.OnXOPlace(new XOEventPlaceInfo { TilePlaced = inTileId });
    }

    /// <summary>
    /// Checks the row, the column and the diagonals through the placed tile. TileClearList gets every
    /// tile of each line that holds three of the placed mark.
    /// </summary>
    public bool CheckFor3InARow(ref XOEventPlaceInfo inXopi)
    {
        // For example, tile 5 gives x = 2 and y = 1.
        int x = inXopi.TilePlaced % SIZE;
        int y = inXopi.TilePlaced / SIZE;
        Tile.eXOState xoState = _tiles[inXopi.TilePlaced].XOState;
        // A new list replaces the old one on every call, including calls that return false.
        inXopi.TileClearList = new List<Vector2>();

        if (xoState == Tile.eXOState.NIL)
        {
            return false;
        }

        AddLineIfFull(inXopi.TileClearList, xoState, 0, y, 1, 0);
        AddLineIfFull(inXopi.TileClearList, xoState, x, 0, 0, 1);
        // Only tiles 0, 4 and 8 lie on the main diagonal and only tiles 2, 4 and 6 on the other,
        // so the centre tile checks four lines.
        if (x == y)
        {
            AddLineIfFull(inXopi.TileClearList, xoState, 0, 0, 1, 1);
        }
        if (x + y == SIZE - 1)
        {
            AddLineIfFull(inXopi.TileClearList, xoState, SIZE - 1, 0, -1, 1);
        }

        // For example, a mark on tile 4 that completes both row 1 and the main diagonal adds five
        // tiles, because the shared centre is added only once.
        return inXopi.TileClearList.Count > 0;
    }

    private void AddLineIfFull(List<Vector2> inTileClearList, Tile.eXOState inXOState, int inStartX, int inStartY, int inStepX, int inStepY)
    {
        for (int i = 0; i < SIZE; i++)
        {
            // All three tiles are checked before any is added, so a line with only two matching
            // marks adds nothing.
            if (_tiles[GetTileID(inStartX + i * inStepX, inStartY + i * inStepY)].XOState != inXOState)
            {
                return;
            }
        }

        for (int i = 0; i < SIZE; i++)
        {
            // The list holds (x, y) positions, not tile ids.
            Vector2 tile = new Vector2(inStartX + i * inStepX, inStartY + i * inStepY);
            if (!inTileClearList.Contains(tile))
            {
                inTileClearList.Add(tile);
            }
        }
    }

    public int GetTileID(int inX, int inY)
    {
        return inY * SIZE + inX;
    }

    public void SetTileState(int inTileId, ePlayer inPlayer)
    {
        _tiles[inTileId].Owner = inPlayer;
        UpdateTileUI(inTileId);
    }

    public void SetTileXO(int inTileId, Tile.eXOState inXOState)
    {
        _tiles[inTileId].XOState = inXOState;
        UpdateTileUI(inTileId);
    }

    /// <summary>
    /// Only marks count: the board is a stalemate once every tile holds a mark, whatever the owners
    /// are and even if a line is complete.
    /// </summary>
    public bool CheckForStalemate()
    {
        for (int i = 0; i < _tiles.Length; i++)
        {
            if (_tiles[i].XOState == Tile.eXOState.NIL)
            {
                return false;
            }
        }

        return true;
    }

    public List<int> GetPlayerXOList(ePlayer inPlayer)
    {
        // This matches marks, not owners, so it lists the tiles that hold the mark XOManager
        // assigns to the player.
        Tile.eXOState playerXO = XOManager.GetPlayerXO(inPlayer);
        List<int> playerXOList = new List<int>();
        for (int i = 0; i < _tiles.Length; i++)
        {
            if (_tiles[i].XOState == playerXO)
            {
                playerXOList.Add(i);
            }
        }

        return playerXOList;
    }

    public int GetNoOfPlayerTiles(ePlayer inPlayer)
    {
        // Unlike GetPlayerXOList, this counts by Owner.
        int noOfTiles = 0;
        for (int i = 0; i < _tiles.Length; i++)
        {
            if (_tiles[i].Owner == inPlayer)
            {
                noOfTiles++;
            }
        }

        return noOfTiles;
    }

    /// <summary>
    /// Shows the mark (X, O or .) and the owner (P1, P2 or --) of the tile.
    /// </summary>
    private void UpdateTileUI(int inTileId)
    {
        Tile tile = _tiles[inTileId];
        string xoText = tile.XOState == Tile.eXOState.NIL ? "." : tile.XOState.ToString();
        string ownerText = tile.Owner == ePlayer.PLAYERONE ? "P1" : tile.Owner == ePlayer.PLAYERTWO ? "P2" : "--";
        _tileTexts[inTileId].text = xoText + " " + ownerText;
    }
}
