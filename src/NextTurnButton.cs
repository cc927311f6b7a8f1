/*
 * Animates the next-turn button when the battlefield reports that the player has no moves left,
 * until StopAnimation clears the flag.
 */
using System;
using UnityEngine;

public class NextTurnButton : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // The handler is subscribed in Start, so the BattleField instance must exist by then.
        BattleField.Instance.OnNoMorePlayerMoves += new EventHandler(OnNoMorePlayerMoves);
    }

    public void OnNoMorePlayerMoves(object sender, EventArgs e)
    {
        this.GetComponent<Animator>().SetBool("NoMoreMoves", true);
    }

    public void StopAnimation()
    {
        this.GetComponent<Animator>().SetBool("NoMoreMoves", false);
    }
}
