/*
 * Copies a text asset into the attached Text every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpContentLoader : MonoBehaviour
{
    public TextAsset source;

    void Update()
    {
        GetComponent<Text>().text = source.text;
    }
}
