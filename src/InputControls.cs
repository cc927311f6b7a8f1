/*
 * Drives the camera and menus from keyboard, mouse and touch input. Awake publishes the static
 * Instance and applies the starting zoom, and Start reads fog of war from GameValues to decide
 * whether the camera follows AI actions. Each frame, Update centers on the player castle the first
 * time, toggles menus on Escape and offers editor-only test keys. While no menu is open, it also
 * handles wheel and pinch zoom, drag panning, short taps that select a cell, and axis-key
 * movement. Menu visibility is read from the assigned menu objects.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class InputControls : MonoBehaviour {

	/// <summary>
	/// Time of the last press, used to tell a tap from a drag.
	/// </summary>
	private float downTimeStamp;

	/// <summary>
	/// These capture the press point and the camera position when a drag begins; each drag frame
	/// offsets from them rather than adding up movement.
	/// </summary>
	private Vector3 hit_position = Vector3.zero;
	private Vector3 current_position = Vector3.zero;
	private Vector3 camera_position = Vector3.zero;

	public float maxZoomIn = 20;
	public float maxZoomOut = 40;
	public float zoom;
	public Camera Camera;

	private int rotationSpeed = 10;
    private bool centerCameraOnStart = true;

    // on/off flag for moving camera, when agent's acting
    [HideInInspector]
	public bool FOLLOW_ACTION = true;
    /// <summary>
    /// The change in pinch distance in pixels is divided by this, so spreading the fingers 400
    /// pixels further apart raises zoom by 1, the whole range.
    /// </summary>
    private int twoFingerZoomSensitivity = 400;
    private Quaternion targetRotation;
    private Vector3 targetPosition;
    public Camera UICamera;
    public bool isMenuShowing()
	{
        // Tutorial counts as showing whenever the reference is set, whatever its active state.
        return MainMenu.activeSelf || GameOverMenu.activeSelf ||  FeedbackMenu.activeSelf || Tutorial != null || GenericMenu.activeSelf;
	}

    public GameObject MainMenu;
    public GameObject GameOverMenu;
    public GameObject FeedbackMenu;
    public GameObject HelpMenu;
    public GameObject Tutorial;
    public GameObject GenericMenu;

    public static InputControls Instance = null;

    void Awake()
    {
        Instance = this;
        // Time.timeScale is global and persists across scenes, so this restores normal speed when
        // the scene loads.
        Time.timeScale = 1;

        this.targetRotation = transform.rotation;
        this.targetPosition = transform.position;

        // A delta of 0 applies the current zoom to both cameras' orthographic size without
        // changing the zoom itself.
        AdjustZoom(0);
    }

    void Start()
    {
        // Reading this in Start rather than Awake relies on GameValues having already published
        // Instance; on HARD, the camera does not follow AI actions.
        FOLLOW_ACTION = !GameValues.Instance.IsFogOfWarEnabled;
    }

	// Update is called once per frame
	void Update()
	{
	    if (centerCameraOnStart)
	    {
		    // Runs only on the first frame; the flag is cleared right after.
		    CenterCameraOnPlayerCastle();
            centerCameraOnStart = false;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ToggleMenu();
        }

        if (Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                // Editor-only test keys: Space loads scene 1, x destroys every enemy army and z
                // the player army, each followed by an end-game check, and c destroys one enemy
                // army without a check.
                SceneManager.LoadScene(1);
            }

            if (Input.GetKeyDown("x"))
            {
                foreach (var e in Army.Enemies)
                    GameLogic.destroyArmy(e, Army.PLAYER);
                GameLogic.Instance.checkEndGame();
            }

            if (Input.GetKeyDown("z"))
            {
                GameLogic.destroyArmy(Army.PLAYER, Army.ENEMY);
                GameLogic.Instance.checkEndGame();
            }
            if (Input.GetKeyDown("c"))
            {
                GameLogic.destroyArmy(Army.ENEMY, Army.PLAYER);
            }
        }


        // allow user to randomly move when agent is acting
        if (!isMenuShowing())
		{
			// zoom in & out
			float zoomDelta = Input.GetAxis("Mouse ScrollWheel");

			if (zoomDelta != 0f)
			{
				AdjustZoom(zoomDelta);
			}

			// 2 fingers
			if (Input.touchCount == 2)
			{
                // Store both touches.
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                // Find the position in the previous frame of each touch.
                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                // Find the magnitude of the vector (the distance) between the touches in each frame.
                float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                // Find the difference in the distances between each frame.
                float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

                AdjustZoom(deltaMagnitudeDiff / -twoFingerZoomSensitivity);

                // Returning skips the drag, tap and key handling for this frame, so a pinch does
                // not also pan the camera or select a cell.
                return;
            }

            // 1 finger
            /* if the mouse is down */
			if (Input.GetMouseButtonDown(0))
			{
				downTimeStamp = Time.time;
				hit_position = Input.mousePosition;
				camera_position = transform.position;
			}

			if (Input.GetMouseButton(0))
			{
				current_position = Input.mousePosition;
				// Both screen points get the camera's height as their depth, so ScreenToWorldPoint
				// projects them at the same distance and their difference is the drag distance in
				// the world.
				current_position.z = hit_position.z = camera_position.y;

				Vector3 direction = Camera.main.ScreenToWorldPoint(current_position) - Camera.main.ScreenToWorldPoint(hit_position);
				// Negated so the map follows the finger: dragging right moves the camera left.
				direction *= -1;

				Vector3 position = camera_position + direction;

				transform.position = position;
			}

            // A release within 0.15 seconds of the press counts as a tap; longer presses only
            // drag.
            if (Input.GetMouseButtonUp(0) && Time.time - downTimeStamp < 0.15f)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                // A tap over a UI element is ignored even when the ray hits the field behind it.
                if (Physics.Raycast(ray, out hit) && !EventSystem.current.IsPointerOverGameObject())
                {
                    BattleField.Instance.TouchCell(hit.point);
                }
            }

            // WASD movement
            var x = Input.GetAxis("Horizontal");
            // Vertical input is weighted 1.5 and mixed into both axes, so forward alone gives a
            // delta of (-1.5, 1.5), moving diagonally toward -x and +z.
            var z = Input.GetAxis("Vertical") * 1.5f;
            if (x != 0f || z != 0f)
            {
                AdjustPosition(x - z, x + z);
            }
        }
    }

    // move the camera, so that the player castle is visible
    public void CenterCameraOnPlayerCastle()
    {
        CenterCameraOn(Army.PLAYER.Castle);
    }

    public void CenterCameraOn(Cell cell, bool smartMove = false)
    {
        // The destination is the cell position plus one unit along the camera's forward direction.
        var destination = cell.transform.position + Camera.transform.forward;

        if (smartMove)
        {
            float d = Vector3.Distance(destination, Camera.transform.position);
            // With smartMove, a destination within 50 units of the camera leaves it in place.
            if (d < 50)     // if we are already quite close, do nothing
                return;
        }

        Camera.transform.position = destination;
    }

    private void AdjustPosition(float xDelta, float zDelta)
    {
        // The speed per second falls as zoom rises: 40 units at zoom 0 and 20 at zoom 1 with the
        // default limits, scaled by frame time.
        float distance = Mathf.Lerp(maxZoomOut, maxZoomIn, zoom) * Time.deltaTime;

        Vector3 position = transform.localPosition;
        position += new Vector3(xDelta, 0f, zDelta) * distance;
        transform.localPosition = ClampPosition(position);
    }

    private void AdjustZoom(float delta)
    {
        // zoom stays within 0..1, where 0 gives size maxZoomOut (fully out) and 1 gives maxZoomIn
        // (fully in).
        zoom = Mathf.Clamp01(zoom + delta);

        float distance = Mathf.Lerp(maxZoomOut, maxZoomIn, zoom);
        // set the size, also for the game menu camera
        Camera.orthographicSize = UICamera.orthographicSize = distance;
    }

    private Vector3 ClampPosition(Vector3 position)
    {
        // Limits x to mapSize hex widths and z to mapSize rows of 1.5 outer radii; with mapSize
        // 10, x stays in 0..173.2 and z in 0..150.
        var width = BattleField.Instance.mapSize * HexMetrics.innerRadius * 2;       
        position.x = Mathf.Clamp(position.x, 0f, width);

        var height = BattleField.Instance.mapSize * HexMetrics.outerRadius * 1.5f;
        position.z = Mathf.Clamp(position.z, 0f, height);

        return position;
    }

	public void ToggleMenu()
	{
        // Escape closes the innermost open dialog first, in this order: feedback, then the
        // confirmation dialog through its No button, then help. Only then does it toggle the main
        // menu, and nothing changes while the game-over menu shows.
        if (FeedbackMenu.activeSelf)
        {
            FeedbackMenu.SetActive(false);
        }
        else if (GenericMenu.activeSelf)
        {
            // Invoking the No button's onClick runs whatever listeners the dialog has for
            // declining.
            GenericMenu.GetComponent<GenericConfirmationDialog>().NoButton.onClick.Invoke();
        }
        else if (!GameOverMenu.activeSelf)
        {
            if (HelpMenu.activeSelf)
            {
                HelpMenu.SetActive(false);
            }
            else
            {
                MainMenu.SetActive(!MainMenu.activeSelf);
            }
        }
    }

    public void ShowEndGameMenu()
    {
        GameOverMenu.SetActive(true);
    }
}
