/*
 * Fills the end-of-game screen from GameLogic: the outcome, the rounds played, a new-high-score
 * marker and the earlier best score for this map.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverMenuController : MonoBehaviour
{
    public Text TextTitle;
    public Text TextTurns;
    public Text TextHighScore;
    public Text TextPreviousScore;

    void Start()
    {
        int currentRound = GameLogic.Instance.CurrentRound;
        int previousHighscore = -1;
        bool isHighScore = true;

        TextTitle.text = GameLogic.Instance.GameWon ? "victory!" : "defeat!";
        TextTurns.text = currentRound + string.Empty;

        if (GameLogic.Instance.GameWon)
        {
            // A win saves the score and reports whether it beat the previous best, and what that
            // best was.
            Score.SaveHighscore(out isHighScore, out previousHighscore);
            TextHighScore.gameObject.SetActive(isHighScore);
        }
        else
        {
            previousHighscore = Score.GetHighscore(Score.getScoreKey(false));
            TextHighScore.gameObject.SetActive(false);
        }


        // int.MaxValue means no score is stored, and the highscore screen shows "-" for the same
        // value.
        if (previousHighscore != int.MaxValue)
        {
            // Appends, so the label text set in the scene stays in front of the number.
            TextPreviousScore.text += string.Empty + previousHighscore;
        }
        else
        {
            TextPreviousScore.text = GameLogic.Instance.GameWon ? "first game won on this map!" : "no games won on this map yet";
        }
    }
}
