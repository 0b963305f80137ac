// Stand-in for PlayerPrefsX, an outside helper script for Unity: keeps an int array in one
// PlayerPrefs string, the values joined by commas.
using UnityEngine;

public class PlayerPrefsX
{
    public static void SetIntArray(string key, int[] values)
    {
        PlayerPrefs.SetString(key, string.Join(",", values));
    }

    public static int[] GetIntArray(string key)
    {
        string value = PlayerPrefs.GetString(key);
        return value == "" ? new int[0] : System.Array.ConvertAll(value.Split(','), int.Parse);
    }
}
