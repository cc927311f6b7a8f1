/*
 * Tracks the player's score for the current game and stores the best result for each setting. A
 * single instance survives scene loads, and gameplay reports each won battle through BattleWon.
 * TotalScore combines these counters with the player's live army size, owned cells, destroyed
 * castles and a difficulty bonus. The static helpers build a key from map size and difficulty,
 * then save and read a best round count in PlayerPrefs, where fewer rounds is better; Clear
 * deletes the nine keys.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class Score : MonoBehaviour
{
    public static Score Instance = null;

    int battleScore;
    int unitsDestroyedScore;
    int castlesDestroyed = 0;

    void Awake()
    {
        // Only the first instance survives scene loads; every scene's copy clears the surviving
        // counters for the new game.
        if (FindObjectsOfType(GetType()).Length > 1)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;

            DontDestroyOnLoad(gameObject);
        }

        Instance.castlesDestroyed = Instance.unitsDestroyedScore = Instance.battleScore = 0;
    }

    public void BattleWon(int unitsDestroyed, bool isCastle)
    {
        battleScore++;
        unitsDestroyedScore += unitsDestroyed;
        if (isCastle)
            castlesDestroyed++;
    }


    /// <summary>
    /// Example: 3 battles won, 12 units destroyed, 20 units left, 15 cells owned and 1 castle on
    /// NORMAL give 3 + 12 + 20 + 15 + 5 + 25 = 80; army and land parts are read live each time.
    /// </summary>
    public int TotalScore { get { return BattleScore + UnitsDestroyedScore + ArmySizeScore + LandScore + CastleScore + DifficultyBonus; } }
    public int BattleScore { get { return battleScore; } }
    public int UnitsDestroyedScore { get { return unitsDestroyedScore; } }
    public int ArmySizeScore { get { return Army.PLAYER.totalUnits; } }
    /// <summary>
    /// Scans the whole field for cells the player occupies each time the property is read.
    /// </summary>
    public int LandScore { get { return GraphEngine.GetAllCells(Army.PLAYER, BattleField.Instance.cellsArray).Count; } }
    public int CastleScore { get { return castlesDestroyed * 5; } }
    public int DifficultyBonus
    {
        get
        {
            // Any difficulty other than EASY and NORMAL gets the HARD bonus of 50.
            switch (GameValues.Instance.difficulty)
            {
                case GameConstants.DifficultyLevel.EASY:
                    return 0;
                case GameConstants.DifficultyLevel.NORMAL:
                    return 25;
                case GameConstants.DifficultyLevel.HARD:
                default:
                    return 50;
            }
        }
    }

    /// <summary>
    /// Builds the key as the map-size letter followed by the difficulty letter, so MEDIUM on HARD
    /// gives "MH". With includeNumberOfEnemies and 3 enemies, it gives "MH3". An unmatched map size
    /// or difficulty leaves its letter out.
    /// </summary>
    public static string getScoreKey(bool includeNumberOfEnemies = false)
    {
        string result = String.Empty;

        switch(GameValues.Instance.mapSize)
        {
            case GameConstants.MapSize.SMALL:
                result = "S";
                break;
            case GameConstants.MapSize.MEDIUM:
                result = "M";
                break;
            case GameConstants.MapSize.LARGE:
                result = "L";
                break;
        }
        switch (GameValues.Instance.difficulty)
        {
            case GameConstants.DifficultyLevel.EASY:
                result += "E";
                break;
            case GameConstants.DifficultyLevel.NORMAL:
                result += "N";
                break;
            case GameConstants.DifficultyLevel.HARD:
                result += "H";
                break;
        }

        if (includeNumberOfEnemies)
        {
            result += GameValues.Instance.enemies;
        }

        return result;
    }

    /// <summary>
    /// Saves the finished game's round count as the best for the current map size and difficulty.
    /// It does so when no record exists or when the new count is strictly lower; a tie keeps the
    /// old record. previousScore is int.MaxValue when there was no record, and the key ignores the
    /// enemy count. It then sends an analytics event with the outcome and settings.
    /// </summary>
    public static void SaveHighscore(out bool newHighscore, out int previousScore)
    {
        newHighscore = true;
        previousScore = int.MaxValue;

        string key = getScoreKey(false);

        if (PlayerPrefs.HasKey(key))
        {
            previousScore = PlayerPrefs.GetInt(key);
            newHighscore = (GameLogic.Instance.CurrentRound < previousScore);
        }

        if (newHighscore)
        {
            PlayerPrefs.SetInt(key, GameLogic.Instance.CurrentRound);
        }

        // analytics
        string eventName = "game_gameOver_highscore";
        var eventDict = new Dictionary<string, System.Object>();
        eventDict.Add("newHighscore", newHighscore);
        eventDict.Add("current", GameLogic.Instance.CurrentRound);
        // The no-record marker int.MaxValue is reported as "N/A" rather than as a number.
        eventDict.Add("previous", (previousScore != int.MaxValue ? previousScore.ToString() : "N/A"));
        eventDict.Add("level", GameValues.Instance.difficulty);
        eventDict.Add("mapSize", GameValues.Instance.mapSize);
        eventDict.Add("enemies", GameValues.Instance.enemies);
        Analytics.CustomEvent(eventName, eventDict);
    }

    /// <summary>
    /// Returns int.MaxValue when nothing is stored, the same no-record marker SaveHighscore uses.
    /// </summary>
    public static int GetHighscore(string key)
    {
        int highscore = int.MaxValue;
        if (PlayerPrefs.HasKey(key))
        {
            highscore = PlayerPrefs.GetInt(key);
        }
        return highscore;
    }

    public static void Clear()
    {
        foreach (var key in Keys)
        {
            PlayerPrefs.DeleteKey(key);
        }
    }

    /// <summary>
    /// Lists the nine map-size and difficulty letter pairs that getScoreKey produces without an
    /// enemy count.
    /// </summary>
    public static IEnumerable<string> Keys
    {
        get
        {
            yield return "SE";
            yield return "SN";
            yield return "SH";
            yield return "ME";
            yield return "MN";
            yield return "MH";
            yield return "LE";
            yield return "LN";
            yield return "LH";
        }
    }
}
