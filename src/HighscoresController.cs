/*
 * Shows each stored highscore in a child text named after its score key, and offers a clear
 * action.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighscoresController : MonoBehaviour
{
    void Start()
    {
        refresh();
    }

    void refresh()
    {
        foreach (string key in Score.Keys)
        {
            int highscore = Score.GetHighscore(key);
            // Each key needs a matching object under ContentPanel. int.MaxValue means no score and
            // prints "-".
            transform.Find("ContentPanel/" + key).GetComponent<Text>().text = highscore != int.MaxValue ? highscore + string.Empty : "-";
        }
    }

    // Clear all highscores
    public void Clear()
    {
        Score.Clear();
        refresh();
    }
}
