/*
 * Plays a floating "+n" or "-n" label when a unit count changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewUnitsController : MonoBehaviour
{
    public void UnitsChanged(int units)
    {
        // A change of zero shows nothing.
        if (units != 0)
        {
            // Rebind resets the Animator so the trigger replays even in the middle of an
            // animation.
            GetComponent<Animator>().Rebind();

            // A change of 5 shows a green "+5". A change of -3 supplies its own sign and shows a
            // red "-3".
            GetComponent<Text>().text = (units > 0 ? "+" : string.Empty) + units;
            GetComponent<Text>().color = units > 0 ? Color.green : Color.red;
            GetComponent<Animator>().SetTrigger("NewUnits");
        }
    }

}
