/// <summary>
/// PLAYERONE and PLAYERTWO index arrays of XOLocalManager.NUM_PLAYERS, so they stay 0 and 1.
/// </summary>
public enum ePlayer
{
    NIL = -1,

    PLAYERONE,
    PLAYERTWO,
}
