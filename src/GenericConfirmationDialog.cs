using System;
using UnityEngine;
using UnityEngine.UI;

public class GenericConfirmationDialog : MonoBehaviour
{
    public Button YesButton;
    public Button NoButton;
    public Text MessageText;

    /// <summary>
    /// Write-only property. Each assignment adds a handler that runs once and then clears every
    /// listener on both buttons, so either answer ends the question.
    /// </summary>
    public Action OnYes
    {
        set
        {
            YesButton.onClick.AddListener(delegate
            {
                value();
                YesButton.onClick.RemoveAllListeners();
                NoButton.onClick.RemoveAllListeners();
            });
        }
    }

    /// <summary>
    /// Same one-shot rule for No.
    /// </summary>
    public Action OnNo
    {
        set
        {
            NoButton.onClick.AddListener(delegate
            {
                value();
                YesButton.onClick.RemoveAllListeners();
                NoButton.onClick.RemoveAllListeners();
            });
        }
    }

    public string Message
    {
        set
        {
            MessageText.text = value;
        }
    }
}
