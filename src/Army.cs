/*
 * Defines the fixed set of armies as static instances, each with a name, colour and flag file,
 * plus unit and cell counters and an optional AI. The private constructor means no other instances
 * can be made. Values yields the armies in play for the configured enemy count, and Enemies the
 * same without PLAYER.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Army
{
    public string Name;
    public readonly string flagFileName;
    public readonly Color Color;
    public Cell Castle;

    public int totalUnits;
    public int totalCells;
    public AI AI;

    /// <summary>
    /// Colour channels are divided by 255 to turn byte values into Unity's 0–1 range.
    /// </summary>
    public static readonly Army PLAYER = new Army("A", new Color(21f / 255, 96f / 255, 175f / 255), "flag_01");
    public static readonly Army ENEMY = new Army("B", new Color(204f / 255, 0f / 255, 6f / 255), "flag_02");
    public static readonly Army ENEMY2 = new Army("C", new Color(0f / 255, 219f / 255, 64f / 255), "flag_03");
    public static readonly Army ENEMY3 = new Army("D", Color.yellow, "flag_04");
    public static readonly Army ENEMY4 = new Army("E", new Color(112f / 255, 112f / 255, 112f / 255), "flag_05");
    /// <summary>
    /// NONE is never yielded by Values or Enemies.
    /// </summary>
    public static readonly Army NONE = new Army("NONE", Color.clear, "flag_01");

    private Army(string name, Color color, string flagFileName)
    {
        Name = name;
        Color = color;
        this.flagFileName = flagFileName;
    }

    public bool IsDefeated
    {
        // An army counts as defeated once it holds no cells, whatever totalUnits says.
        get { return totalCells == 0; }
    }

    public static IEnumerable<Army> Values
    {
        get
        {
            yield return Army.PLAYER;
            yield return Army.ENEMY;

            // PLAYER and ENEMY are always in play; enemies above 1, 2 and 3 add ENEMY2, ENEMY3 and
            // ENEMY4 in turn, so enemies = 3 yields four armies.
            if (GameValues.Instance.enemies > 1)
            {
                yield return Army.ENEMY2;
                if (GameValues.Instance.enemies > 2)
                {
                    yield return Army.ENEMY3;
                    if (GameValues.Instance.enemies > 3)
                    {
                        yield return Army.ENEMY4;
                    }
                }
            }
        }
    }

    public static IEnumerable<Army> Enemies
    {
        get
        {
            foreach (var army in Army.Values)
            {
                if (army != Army.PLAYER)
                {
                    yield return army;
                }
            }
        }
    }
}
