/*
 * Keeps the player's progress in a lazily created singleton backed by PlayerPrefs.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerData
{
    public int level, gems, bestScore;
    public LevelConfig config;

    private static PlayerData instance = null;
    private PlayerData() { }
    public static PlayerData GetInstance()
    {
        // The first call loads the level (default 1), gems and best score; config is left null
        // here.
        if (instance == null)
        {
            instance = new PlayerData();
            instance.level = PlayerPrefs.GetInt("level", 1);
            instance.gems = PlayerPrefs.GetInt("gems", 0);
            instance.bestScore = PlayerPrefs.GetInt("bestScore", 0);
        }
        return instance;
    }

    public void Save() {
        PlayerPrefs.SetInt("level", level);
        PlayerPrefs.SetInt("gems", gems);
        // The level config is stored as JSON alongside the counters.
        PlayerPrefs.SetString("config", JsonUtility.ToJson(config));
        PlayerPrefs.SetInt("bestScore", bestScore);
    }
}
