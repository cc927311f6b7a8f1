/*
 * Swaps the attached Image between two sprites to mirror a boolean, which is either set explicitly
 * or flipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonToggle : MonoBehaviour
{
    public Sprite DisabledSprite;
    public Sprite EnabledSprite;

    public bool active = true;

    /// <summary>
    /// The sprite is chosen from newState, so active and the image match after the call.
    /// </summary>
    public void Toggle(bool newState)
    {
        active = newState;
        GetComponent<Image>().sprite = newState ? EnabledSprite : DisabledSprite;
    }

    public void Toggle()
    {
        active = !active;
        GetComponent<Image>().sprite = active ? EnabledSprite : DisabledSprite;
    }
}
