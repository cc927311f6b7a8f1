/*
 * Shows an attack's success chance as a percentage, colored from red to green.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuccessScoreController : MonoBehaviour
{
    public Text text;

    public void SetAttackScore(float value)
    {
        // A value of 0.75 gives "75%" and a color three quarters of the way to green.
        text.text = (value * 100f).ToString("N0") + "%";
        text.color = Color.Lerp(Color.red, Color.green, value);
        // A value of -1 hides the score. Otherwise it shows only in the editor or on EASY.
        this.gameObject.SetActive(value != -1f && (Application.isEditor || GameValues.Instance.difficulty == GameConstants.DifficultyLevel.EASY));
    }
}
