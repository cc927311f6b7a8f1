/*
 * Battle HUD. It builds one player tile per army from a template, shows the round and the turn
 * phase, drives the next-turn button and manages the tutorial labels. GameLogic's new-turn and
 * reinforcement events trigger Refresh, and Update keeps the button's enabled state in step with
 * pausing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI : MonoBehaviour
{
    public Button nextTurnButton;
    private Text currentTurnLabel;

    public UIPlayerTile playerTile;

    private List<UIPlayerTile> tiles = new List<UIPlayerTile>();

    private GameLogic gameLogic;

    private void Start()
    {
        gameLogic = GameLogic.Instance;

        nextTurnButton.onClick.AddListener(NextTurn);

        // Found by path, so the label must exist at this path under this object.
        currentTurnLabel = transform.Find("OSD/InfoBanner/CurrentTurnLabel").GetComponent<Text>();

        foreach (Army a in Army.Values)
        {
            // The template stays in place. Each clone joins the template's parent with
            // worldPositionStays false, so it takes the layout's local values.
            UIPlayerTile tile = Instantiate(playerTile);
            tile.army = a;
            tile.transform.SetParent(playerTile.transform.parent, false);
            tile.gameObject.SetActive(true);
            tiles.Add(tile);
        }

        gameLogic.OnNewTurn += new System.EventHandler(Refresh);
        gameLogic.OnReinforcementPlaced += new System.EventHandler(Refresh);

        // if the player doesn't want to see the tutorial
        if (PlayerPrefs.HasKey("HelpShown"))
        {
            // With a null toggle, the labels are removed without saving anything or sending
            // analytics.
            DestroyHelp(null);
        }
    }

    public void Refresh(object sender, System.EventArgs e)
    {
        if (gameLogic.GameEnded)
        {
            currentTurnLabel.text = "game ended";
            nextTurnButton.gameObject.SetActive(false);
        }
        else
        {
            currentTurnLabel.text = "round #" + gameLogic.CurrentRound.ToString() + "\n";
            switch (gameLogic.CurrentTurn)
            {
                case GameLogic.Turn.REINFORCEMENTS:
                    // A count of 1 shows "1 reinforcement", and a count of 3 shows "3
                    // reinforcements".
                    currentTurnLabel.text += gameLogic.Reinforcements + " reinforcement" + (gameLogic.Reinforcements != 1 ? "s" : string.Empty);
                    nextTurnButton.interactable = true;
                    break;
                case GameLogic.Turn.PLAYER_MOVE:
                    currentTurnLabel.text += "player move";
                    nextTurnButton.interactable = true;
                    break;
                case GameLogic.Turn.ENEMY_MOVE:
                    currentTurnLabel.text += "waiting for opponents...";
                    nextTurnButton.interactable = false;
                    break;
            }
        }
    }

    /// <summary>
    /// Runs every frame, so it overrides the interactable values that Refresh sets. Time.timeScale
    /// is 0 while a TimeStopper is enabled.
    /// </summary>
    private void Update()
    {
        // We don't want to skip turns while the game is paused, nor during the enemies' turn
        nextTurnButton.interactable = Time.timeScale == 1f && gameLogic.CurrentTurn != GameLogic.Turn.ENEMY_MOVE;
    }

    private void NextTurn()
    {
        gameLogic.startTurn();
    }

    public void ShowHelp()
    {
        // FindGameObjectsWithTag returns only active objects.
        foreach (GameObject label in GameObject.FindGameObjectsWithTag("UILabel"))
        {
            label.GetComponent<Text>().enabled = true;
        }
    }

    public void DestroyHelp(Toggle doNotShowAgain)
    {
        foreach (GameObject label in GameObject.FindGameObjectsWithTag("UILabel"))
        {
            Destroy(label);
        }

        if (doNotShowAgain != null)
        {
            if (doNotShowAgain.isOn)
            {
                // Stored only when the box is ticked. The dismissal is reported in either case.
                PlayerPrefs.SetInt("HelpShown", 1);
            }
            string evt = "game_tutorial_dismissed";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("DoNotShowAgain", doNotShowAgain.isOn);
            UnityEngine.Analytics.Analytics.CustomEvent(evt, parameters);
        }

    }
}
