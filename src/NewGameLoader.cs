/*
 * Copies the new-game dropdown choices into GameValues, logs them, reports them to Unity
 * Analytics, and then fades to the battle scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NewGameLoader : MonoBehaviour
{
    public Dropdown LevelDropdown;
    public Dropdown EnemiesDropdown;
    public Dropdown MapSizeDropdown;

    public void NewGame()
    {
        // Difficulty and map size are cast from dropdown indices, so each dropdown's option order
        // must match its enum.
        GameValues.Instance.difficulty = (GameConstants.DifficultyLevel)LevelDropdown.value;
        // The enemy count comes from the selected option's text, not its index: index 1 showing
        // "3" sets 3 enemies.
        GameValues.Instance.enemies = int.Parse(EnemiesDropdown.options[EnemiesDropdown.value].text);
        GameValues.Instance.mapSize = (GameConstants.MapSize)MapSizeDropdown.value;
        Debug.Log("Starting new game with " + GameValues.Instance.enemies + " enemies on map size " + GameValues.Instance.mapSize + " and difficulty level " + GameValues.Instance.difficulty);

        string evt = "game_newGame";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("level", GameValues.Instance.difficulty);
        parameters.Add("mapSize", GameValues.Instance.mapSize);
        parameters.Add("enemies", GameValues.Instance.enemies);
        Analytics.CustomEvent(evt, parameters);

        // The values are stored before the fade so the battle scene can read them from GameValues.
        Initiate.Fade("BattleScene", Color.black, 1f);
    }
}
