/*
 * Makes a cell's visuals match its occupying army. refresh runs at Start and can be called again
 * later. It walks this object and all its children, including inactive ones, and loads the army's
 * flag texture onto objects tagged Flag. It also tints objects tagged Land with a darker army
 * color, and hides them when the cell is unowned.
 */
using UnityEngine;

public class TeamColorManager : MonoBehaviour
{
	void Start()
	{
		refresh();
	}

	public void refresh()
	{
        var cell = GetComponent<Cell>();

		// Passing true includes inactive children, so Land pieces hidden earlier are reached and
		// can be shown again.
		foreach(var tr in gameObject.GetComponentsInChildren<Transform>(true))
		{
			if (tr.tag == "Flag")
			{
				Texture tex = Resources.Load("Flags/" + cell.OccupyingArmy.flagFileName) as Texture;
                tr.GetComponent<Renderer>().material.mainTexture = tex;
			}
			else if (tr.tag == "Land")
			{
                if (cell.OccupyingArmy != Army.NONE)
                {
                    Color color = cell.OccupyingArmy.Color;
                    color = ColorUtils.ChangeColorBrightness(color, -0.2f);
                    // Keeps the material's existing alpha, so only the hue and brightness change.
                    color.a = tr.GetComponent<Renderer>().material.color.a;
                    tr.GetComponent<Renderer>().material.SetColor("_Color", color);

                    tr.gameObject.SetActive(true);
                }
                else
                    tr.gameObject.SetActive(false);
            }
		}
	}
}
