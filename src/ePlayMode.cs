/// <summary>
/// NIL is the default: no game is running.
/// </summary>
public enum ePlayMode
{
    NIL,

    LOCAL,
}
