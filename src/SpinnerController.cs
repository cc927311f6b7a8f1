/*
 * On every new turn, hides the spinner's children during the player's turn. On other turns it
 * shows them and tints the child named Content with the current army's color.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SpinnerController : MonoBehaviour
{

    public void Start()
    {
        // This only subscribes. Nothing is shown or hidden until the first OnNewTurn.
        GameLogic.Instance.OnNewTurn += new EventHandler(Refresh);
    }

    public void Refresh(object sender, EventArgs e)
    {
        for (int i = 0; i < this.transform.childCount; i++)
        {
            Transform child = this.transform.GetChild(i);
            if (GameLogic.Instance.CurrentPlayingArmy == Army.PLAYER)
            {
                child.gameObject.SetActive(false);
            }
            else
            {
                child.gameObject.SetActive(true);
                if (child.name == "Content")
                {
                    child.GetComponent<Image>().color = GameLogic.Instance.CurrentPlayingArmy.Color;
                }
            }

        }
    }
}
