/*
 * Button handler that cycles the AI speed setting, shows a matching icon and reports the change to
 * analytics.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class AISpeedController : MonoBehaviour {
	public Sprite Speed1;
	public Sprite Speed2;
	public Sprite Speed3;

    public void Toggle() {
		// FAST wraps back to SLOW; any other value steps to the next enum value.
		if (GameValues.Instance.AISpeed == GameConstants.AISpeed.FAST) {
			GameValues.Instance.AISpeed = GameConstants.AISpeed.SLOW;
		} else {
			GameValues.Instance.AISpeed++;
		}

		// Any speed other than SLOW or NORMAL shows Speed3.
		GetComponent<Image>().sprite = (GameValues.Instance.AISpeed == GameConstants.AISpeed.SLOW) ? Speed1 :
			(GameValues.Instance.AISpeed == GameConstants.AISpeed.NORMAL) ? Speed2 : Speed3;

		Analytics.CustomEvent("btn_aiSpeed", new Dictionary<string, object>
		{
          { "speed", GameValues.Instance.AISpeed }
        });
    }
}
