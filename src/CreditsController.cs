/*
 * At start, writes a credits line that includes the application version into the attached Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsController : MonoBehaviour
{
    void Start()
    {
        GetComponent<Text>().text = "\n <i>Designed and developed by Alex Sample</i>\n[v" + Application.version + ".2018]";
    }
}
