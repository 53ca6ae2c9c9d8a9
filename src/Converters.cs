/*
 * Converts between int and string; String2Int returns 0 whenever int.TryParse fails, for example
 * on null, "abc" or an out-of-range value.
 */
using UnityEngine;

public static class Converters {
    public static string Int2String(int i)
    {
        return i.ToString();
    }

    public static int String2Int(string s)
    {
        int i;
        bool convertSuccess = int.TryParse(s, out i);
        if (convertSuccess)
            return i;
        else
            return 0;
    }
}
