/*
 * Rebuilds an army's status tile every frame: the army name, then "X" if it is defeated or "units
 * - cells" if not, plus the score for the player's army. The tile is tinted with the army's color.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerTile : MonoBehaviour
{
    public Army army;
    public Text label;

    public void Update()
    {
        label.text = "[" + army.Name + "]" + "\n";
        label.text += army.IsDefeated ? "X" : army.totalUnits + " - " + army.totalCells;
        if (army == Army.PLAYER)
        {
            label.text += "\n" + Score.Instance.TotalScore;
        }
        this.GetComponent<Image>().color = army.Color;
    }
}
