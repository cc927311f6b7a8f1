// Test helpers: start the host's scenes and play them as a player would, through typed commands.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>
    /// A fresh main menu: preferences cleared, time running.
    /// </summary>
    public static void MainMenu(bool editor = false)
    {
        PlayerPrefs.DeleteAll();
        Application.quitRequested = false;
        Time.timeScale = 1f;
        Host.Start(editor);
    }

    /// <summary>
    /// Picks level, map size and enemy options in the main menu and starts the game; a seed gives
    /// the same map each time.
    /// </summary>
    public static void Battle(int level, int mapSize, int enemies, int seed = 1, bool editor = false)
    {
        MainMenu(editor);
        Run("pick LevelDropdown " + level, "pick MapSizeDropdown " + mapSize, "pick EnemiesDropdown " + enemies);
        UnityEngine.Random.InitState(seed);
        Run("click NewGameButton", "wait 2");
    }

    public static string Run(params string[] lines)
    {
        return string.Concat(lines.Select(Host.Run));
    }

    public static Cell Cell(int x, int z)
    {
        return BattleField.Instance.cellsArray[x + z * BattleField.Instance.mapSize];
    }

    public static string Tap(Cell cell)
    {
        int index = Array.IndexOf(BattleField.Instance.cellsArray, cell);
        return Host.Run("tap " + index % BattleField.Instance.mapSize + " " + index / BattleField.Instance.mapSize);
    }
}
