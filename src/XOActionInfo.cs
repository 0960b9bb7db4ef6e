/*
 * Describes one recorded game action and packs a whole action history into a string, one byte per
 * action, then unpacks such a string back into actions.
 */
using System.Text;

public class XOActionInfo
{
    public enum ACTION_TYPE
    {
        NIL = -1,

        Place,
        Stalemate,
        Win,
    }

    public ACTION_TYPE eActionType = ACTION_TYPE.NIL;
    public int ActionValue = -1;

    public static string ActionHistoryToString(XOActionInfo[] inActionHistory)
    {
        int size = inActionHistory.Length;
        byte[] byteArray = new byte[size];
        XOActionInfo currentActionInfo = null;
        int byteData = 0;

        for (int i = 0; i < size; i++)
        {
            currentActionInfo = inActionHistory[i];
            byteData = (int)(currentActionInfo.eActionType);
            // The action type goes above bit 5 and the value is ORed into the low bits; for
            // example, Stalemate (1) with value 3 gives 32 | 3 = 35.
            byteData = byteData << 5;
            byteData = byteData | currentActionInfo.ActionValue;
            byteArray[i] = (byte)byteData;
        }

        return Encoding.UTF8.GetString(byteArray);
    }

    public static XOActionInfo[] StringToActionHistory(string inActionHistoryStr)
    {
        byte[] byteArray = Encoding.UTF8.GetBytes(inActionHistoryStr);
        int size = byteArray.Length;
        XOActionInfo[] cmdHistory = new XOActionInfo[size];
        int actionType = 0;
        int actionValue = 0;

        for (int i = 0; i < size; i++)
        {
            // Decoding takes the bits back apart: 35 >> 5 gives type 1, and 35 & 0x0F gives value
            // 3.
            actionType = byteArray[i] >> 5;
            actionValue = byteArray[i] & 0x0F;

            cmdHistory[i] = new XOActionInfo()
            {
                eActionType = (ACTION_TYPE)actionType,
                ActionValue = actionValue
            };
        }

        return cmdHistory;
    }
}
