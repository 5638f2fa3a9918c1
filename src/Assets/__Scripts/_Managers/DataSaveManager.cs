/*
 * Keeps the player's coins and chosen skin and the claimed-event count in two static objects, and
 * stores each as JSON in its own file, key plus .json, under Application.persistentDataPath.
 * LoadData swaps in new objects, so references taken before it keep the old data.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class PlayerSaveData
{
    public int idChosen_skinhole;
    public int m_coin;
}

[Serializable]
public class DailyRewardData
{
    public int m_eventClaim;
}

public static class DataSaveManager
{
    public static PlayerSaveData playerSaveData = new PlayerSaveData();
    public static DailyRewardData dailyRewardData = new DailyRewardData();

    // What was saved last, or new data where nothing was.
    public static void LoadData()
    {
        playerSaveData = Load<PlayerSaveData>("PlayerSaveData");
        dailyRewardData = Load<DailyRewardData>("DailyRewardData");
    }

    public static void SavePlayerData()
    {
        Save("PlayerSaveData", playerSaveData);
    }

    public static void SaveDailyRewardData()
    {
        // Copies the popup's count first, so MainCanvas must exist, and any value set on
        // dailyRewardData beforehand is overwritten.
        dailyRewardData.m_eventClaim = Singleton<MainCanvas>.Instance.popupGameplay.m_EventClaim;
        Save("DailyRewardData", dailyRewardData);
    }

    private static T Load<T>(string key) where T : new()
    {
        var path = Path.Combine(Application.persistentDataPath, key + ".json");
        return File.Exists(path) ? JsonUtility.FromJson<T>(File.ReadAllText(path)) : new T();
    }

    private static void Save(string key, object data)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(Path.Combine(Application.persistentDataPath, key + ".json"), JsonUtility.ToJson(data));
    }
}
