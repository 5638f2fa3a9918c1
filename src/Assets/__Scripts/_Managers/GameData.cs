/*
 * On waking, reads the hole-level and skin tables from CSV text assets in Resources and then loads
 * the save data. Columns are taken by position, and the hole table's decimals are parsed with the
 * invariant culture, so 1.5 reads the same on every locale.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

[Serializable]
public class CSVHoleData
{
    public int ExpToUpSize;
    public float Scale;
    public float Speed;
}

[Serializable]
public class CSVSkinHole
{
    public int ID;
    public string URL_Prefab;
}

public class GameData : Singleton<GameData>
{
    public CSVHoleData[] cSVHoleDatas;
    public CSVSkinHole[] cSVSkinHoles;

    private void Awake()
    {
        cSVHoleDatas = Array.ConvertAll(ReadCSV("CSV/HoleData"), row => new CSVHoleData
        {
            ExpToUpSize = int.Parse(row[0]),
            Scale = float.Parse(row[1], CultureInfo.InvariantCulture),
            Speed = float.Parse(row[2], CultureInfo.InvariantCulture)
        });
        cSVSkinHoles = Array.ConvertAll(ReadCSV("CSV/SkinHole"), row => new CSVSkinHole { ID = int.Parse(row[0]), URL_Prefab = row[1] });
        DataSaveManager.LoadData();
    }

    // The rows under the header line, split at commas.
    private static string[][] ReadCSV(string path)
    {
        // Trimming each line drops the \r of Windows line endings, and blank lines are removed.
        var lines = Resources.Load<TextAsset>(path).text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        return lines.Skip(1).Select(line => line.Split(',')).ToArray();
    }
}
