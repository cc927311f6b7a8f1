/*
 * A button that flips the shared InputControls follow-action flag, keeps its sprite in step with
 * that flag, and reports each change to Unity Analytics.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class FollowActionController : MonoBehaviour
{
    public Sprite DisabledSprite;
    public Sprite EnabledSprite;

    void Start()
    {
        refresh();
        // The button appears only when fog of war is off. The sprite is set first in either case.
        this.gameObject.SetActive(!GameValues.Instance.IsFogOfWarEnabled);
    }

    public void Toggle()
    {
        // The flag lives on the InputControls singleton, so refresh reads it back instead of
        // keeping local state.
        InputControls.Instance.FOLLOW_ACTION = !InputControls.Instance.FOLLOW_ACTION;
        refresh();

        string evt = "btn_followAction";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("enabled", InputControls.Instance.FOLLOW_ACTION);
        Analytics.CustomEvent(evt, parameters);
    }


    void refresh()
    {
        GetComponent<Image>().sprite = InputControls.Instance.FOLLOW_ACTION ? EnabledSprite : DisabledSprite;
    }
}
