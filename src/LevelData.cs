/*
 * Serializable level settings for move limits, three score thresholds, gather goals, special spawn
 * timing and active colors, plus small records for gather goals and per-element coin rewards.
 */
using Match3Framework;
using Match3Framework.Core;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class LevelData : LevelDataDefault
{
    public int maxMoves;
    public int score1;
    public int score2;
    public int score3;
    public string missionType;
    public List<GameTokenKeyValue> objectsToGather;
    public int scoreToGet;
    public int specialsFirstSpawnDelay;
    public int specialsSpawnDelay;
    public List<string> activeColorTypes;
    public LevelData()
    {
        // Starts the gather list empty, so a newly constructed level never has a null list.
        objectsToGather = new List<GameTokenKeyValue>();
    }
}

[System.Serializable] 
public class GameTokenKeyValue
{
    public string prefab;
    public string color;
    public int amount;
    /// <summary>
    /// Pairs a prefab name and a color name with the amount needed.
    /// </summary>
    public GameTokenKeyValue(string prefab, string color, int amount)
    {
        this.prefab = prefab;
        this.color = color;
        this.amount = amount;
    }
}
[System.Serializable] 
public class ElementTypeCoinReward
{
    public int coins;
    public Match3Framework.ElementType type;
}
