/*
 * Shows an icon and a color for the kind of action at a target, and hides the label when there is
 * none.
 */
using System.Timers;
using UnityEngine;
using UnityEngine.UI;

public class TargetTypeLabel : MonoBehaviour
{
    public Sprite AttackSprite;
    public Sprite OccupySprite;
    public Sprite TransferSprite;
    public Sprite ReinforceSprite;
    public Sprite BuildFortSprite;
    public Image image;

    private TargetType currentTargetType;

    // Use this for initialization
    public void Start()
    {

    }

    public void refresh(TargetType targetType)
    {
        // Repeated calls with the same type do nothing. The field starts at the enum's default
        // value, so a first call passing that value changes nothing either.
        if (currentTargetType == targetType)
        {
            return;
        }
        currentTargetType = targetType;

        bool show = true;
        switch (targetType)
        {
            // NONE only hides the label and keeps the previous sprite and color.
            case TargetType.NONE:
                show = false;
                break;
            case TargetType.ATTACK:
                // Attacks are red; occupy, transfer and reinforce are green; building a fort is
                // yellow.
                image.sprite = AttackSprite;
                image.color = Color.red;
                break;
            case TargetType.OCCUPY:
                image.sprite = OccupySprite;
                image.color = Color.green;
                break;
            case TargetType.TRANSFER:
                image.sprite = TransferSprite;
                image.color = Color.green;
                break;
            case TargetType.REINFORCE:
                image.sprite = ReinforceSprite;
                image.color = Color.green;
                break;
            case TargetType.BUILD_FORT:
                image.sprite = BuildFortSprite;
                image.color = Color.yellow;
                break;
        }

        this.transform.gameObject.SetActive(show);
    }
}
