/*
 * Selects a chosen UI object on the first vertical input, which gives keyboard or gamepad
 * navigation a starting point.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectOnInput : MonoBehaviour
{

    public EventSystem eventSystem;
    public GameObject selectedObject;

    private bool buttonSelected;


    void Start()
    {

    }

    void Update()
    {
        // buttonSelected limits this to once per enable. OnDisable clears it, so reopening the
        // menu selects the object again.
        if (Input.GetAxisRaw("Vertical") != 0f && !buttonSelected)
        {
#pragma warning disable 0618
            eventSystem.SetSelectedGameObject(selectedObject);
#pragma warning restore 0618
            buttonSelected = true;
        }
    }

    private void OnDisable()
    {
        buttonSelected = false;
    }
}
