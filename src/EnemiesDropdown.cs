/*
 * Refills the enemy-count dropdown whenever the map-size dropdown changes, offers counts that
 * depend on the chosen size, and preselects the second option. NewGameLoader parses the option
 * texts back into the enemy count.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemiesDropdown : MonoBehaviour
{
    Dropdown dropdown;
    public Dropdown MapSizeDropdown;


    void Start()
    {
        // Cached before the listener is added, because addOptions writes to it.
        dropdown = GetComponent<Dropdown>();

        MapSizeDropdown.onValueChanged.AddListener(addOptions);

        // Fills the list once as if map-size index 1 were chosen, so it has options before the
        // user touches the map-size dropdown.
        addOptions(1);
    }

    public void addOptions(int value)
    {
        // The index is cast straight to the enum, so the map-size options must follow the enum's
        // order. An index that matches no case leaves the list empty.
        GameConstants.MapSize mapSize = (GameConstants.MapSize)value;
        dropdown.ClearOptions();

        switch (mapSize)
        {
            case GameConstants.MapSize.SMALL:
                dropdown.options.Add(new Dropdown.OptionData("1"));
                dropdown.options.Add(new Dropdown.OptionData("2"));
                // Index 1 selects the second entry, which is "2" here and "3" for the other two
                // sizes.
                dropdown.value = 1;
                break;
            case GameConstants.MapSize.MEDIUM:
                dropdown.options.Add(new Dropdown.OptionData("2"));
                dropdown.options.Add(new Dropdown.OptionData("3"));
                dropdown.options.Add(new Dropdown.OptionData("4"));
                dropdown.value = 1;
                break;
            case GameConstants.MapSize.LARGE:
                dropdown.options.Add(new Dropdown.OptionData("2"));
                dropdown.options.Add(new Dropdown.OptionData("3"));
                dropdown.options.Add(new Dropdown.OptionData("4"));
                dropdown.value = 1;
                break;
        }

        dropdown.RefreshShownValue();
    }
}
