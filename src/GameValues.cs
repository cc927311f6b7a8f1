/*
 * Holds the match settings for a game (difficulty, enemy count, map size, AI speed) in one object
 * that survives scene loads, and turns the difficulty into tuning values. Awake keeps the first
 * instance as the static Instance, destroys later copies, and loads built-in three-entry tables
 * for AI dumbness, attack bonus and defense bonus. When remote settings arrive, HandleRemoteUpdate
 * swaps in any table that parses to exactly three floats. The difficulty-based properties index
 * these tables with the difficulty's integer value, so each table needs one entry per level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Globalization;

public class GameValues : MonoBehaviour
{
    public GameConstants.DifficultyLevel difficulty;
    public int enemies;
    public GameConstants.MapSize mapSize;
    public GameConstants.AISpeed AISpeed;
    /// <summary>
    /// Entries are ordered by difficulty index; for example, index 1 gives dumbness 0.05, attack
    /// bonus 0 and defense bonus 0.
    /// </summary>
    private readonly float[] defaultDumbnessValues = new float[] { 0.1f, 0.05f, 0 };
    private readonly float[] defaultAttackBonus = new float[] { 1, 0, -1 };
    private readonly float[] defaultDefenseBonus = new float[] { 1, 0, 0 };

    private float[] dumbnessValues;
    private float[] attackBonus;
    private float[] defenseBonus;

    public float AIAnimationDelay
    {
        get
        {
            switch (AISpeed)
            {
                case GameConstants.AISpeed.SLOW:
                    return 0.5f;
                case GameConstants.AISpeed.NORMAL:
                // NORMAL shares the default branch, so any AISpeed value without its own case gets
                // a 0.3 second delay.
                default:
                    return 0.3f;
                case GameConstants.AISpeed.FAST:
                    return 0.2f;
            }
        }
    }

    public bool IsFogOfWarEnabled
    {
        get
        {
            return difficulty == GameConstants.DifficultyLevel.HARD;
        }
    }

    public float AIDumbness
    {
        get
        {
            // The enum's integer value is used directly as the index, so a value of 3 or more
            // throws IndexOutOfRangeException.
            return dumbnessValues[(int)difficulty];
        }
    }

    public int AttackBonus
    {
        get
        {
            // The float entry is truncated toward zero, so a remote value of 1.7 gives an attack
            // bonus of 1 and -0.5 gives 0.
            return (int)attackBonus[(int)difficulty];
        }
    }

    public int DefenseBonus
    {
        get
        {
            return (int)defenseBonus[(int)difficulty];
        }
    }

    public static GameValues Instance;

    private void Awake()
    {
        // Destroy takes effect later in the frame, so the rest of Awake still runs on a discarded
        // copy; that only touches the copy's own fields, while Instance keeps pointing at the
        // survivor.
        if (FindObjectsOfType(GetType()).Length > 1)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);

            // Only the surviving instance subscribes, so the remote handler runs once per update
            // rather than once per copy.
            RemoteSettings.Updated += HandleRemoteUpdate;
        }

        // Arrays are reference types, so these fields share the default arrays; the remote handler
        // replaces whole arrays rather than editing entries, which leaves the defaults unchanged.
        dumbnessValues = defaultDumbnessValues;
        attackBonus = defaultAttackBonus;
        defenseBonus = defaultDefenseBonus;

        // AISpeed is reset to NORMAL on every Awake, overriding any value set in the Inspector.
        AISpeed = GameConstants.AISpeed.NORMAL;
    }

    /// <summary>
    /// Applies the dumbness, attack and defense tables; a string that does not parse is logged and
    /// the current table kept.
    /// </summary>
    private void HandleRemoteUpdate()
    {
        // dumbness values
        var dumbnessString = RemoteSettings.GetString("AI_Dumbness", "[default]");
        // If a key is missing, the fallback "[default]" cannot be parsed as a float. That null
        // result leaves the current table in place. Each of the three settings is handled on its
        // own, so one bad string does not stop the others.
        var dv = parseRemoteArray(dumbnessString);
        if (dv == null)
        {
            Debug.LogError("REMOTE CONFIG: error parsing dumbness values, received string is " + dumbnessString);
        } else
        {
            dumbnessValues = dv;
            // The log formats floats with the current culture, while parsing uses the invariant
            // culture.
            Debug.Log("REMOTE CONFIG: received dumbness values " + string.Join(", ", new List<float>(dumbnessValues).ConvertAll(i => i.ToString()).ToArray()));
        }

        // attack bonus
        var attackBonusString = RemoteSettings.GetString("Attack_bonus", "[default]");
        var ab = parseRemoteArray(attackBonusString);
        if (ab == null)
        {
            Debug.LogError("REMOTE CONFIG: error parsing attack bonus values, received string is " + attackBonusString);
        }
        else
        {
            attackBonus = ab;
            Debug.Log("REMOTE CONFIG: received attack bonus values " + string.Join(", ", new List<float>(attackBonus).ConvertAll(i => i.ToString()).ToArray()));
        }

        // defense bonus
        var defenseBonusString = RemoteSettings.GetString("Defense_bonus", "[default]");
        var db = parseRemoteArray(defenseBonusString);
        if (db == null)
        {
            Debug.LogError("REMOTE CONFIG: error parsing defense bonus values, received string is " + defenseBonusString);
        }
        else
        {
            defenseBonus = db;
            Debug.Log("REMOTE CONFIG: received defense bonus values " + string.Join(", ", new List<float>(defenseBonus).ConvertAll(i => i.ToString()).ToArray()));
        }
    }

    /// <summary>
    /// Parses a semicolon-separated string such as "0.1;0.05;0" into a float array, reading a dot
    /// as the decimal point whatever the device culture. A piece that is not a number, or a count
    /// other than three, yields null; for example "1;0" splits into two values and is rejected.
    /// </summary>
    private float[] parseRemoteArray(string array)
    {
        float[] value;
        try
        {
            value = array.Split(';').ToList().ConvertAll(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }
        catch (FormatException)
        {
            return null;
        }
        // Only a three-entry result is accepted, one value per difficulty level read by the
        // properties above.
        if (value == null || value.Length != 3)
        {
            return null;
        }
        return value;
    }
}
