/*
 * Drives a two-door loading overlay that slides shut while loading and slides open when hidden.
 * Start derives the open positions from each door's height. Update rescales the doors' parent to
 * the screen shape and eases both doors toward their target each frame. Once open, it deactivates
 * its own GameObject, so Update stops until ShowLoadingScreen activates it again.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake becomes the singleton; later ones are left alone.
    /// </summary>
    private static LoadingScreen _instance = null;

    public static LoadingScreen Instance
    {
        get { return _instance; }
    }

    public GameObject topDoor;

    public GameObject bottomDoor;

    public float doorSpeed;

    //door upper left corner position
    private Vector2 topCloseVector;

    //door upper left corner position
    private Vector2 topOpenVector;

    //door upper left corner position
    private Vector2 bottomCloseVector;

    //door upper left corner position
    private Vector2 bottomOpenVector;

    private float widthRatio;
    private float heightRatio;

    private bool showLoading = true;

    void Awake()
    {
        //Check if the singleinstance is empty
        if (_instance == null)
        {
            _instance = this;
        }
    }

    void Start()
    {
        topCloseVector = new Vector2(0, 0);
        // Open means moved off screen by the door's own height: the top door up, the bottom door
        // down.
        topOpenVector = new Vector2(0, topDoor.GetComponent<RectTransform>().rect.height);

        bottomCloseVector = new Vector2(0, 0);
        bottomOpenVector = new Vector2(0, -1 * bottomDoor.GetComponent<RectTransform>().rect.height);
    }

    void Update()
    {
        //adjust the UI panel to fit the 16:9 screen if not exceed it
        if (widthRatio != (float)Screen.width / (float)(Screen.width + Screen.height) ||
                  heightRatio != (float)Screen.height / (float)(Screen.width + Screen.height))
        {
            // Ratios are recomputed only when the screen size changes; 1920x1080 gives 0.64 and
            // 0.36, scale 1 x 1, while 1024x768 gives about 0.571 and 0.429, scale about 0.89 x
            // 1.19.
            widthRatio = (float)Screen.width / (float)(Screen.width + Screen.height);
            heightRatio = (float)Screen.height / (float)(Screen.width + Screen.height);

            float targetWidth = 0.64f;
            float targetHeight = 0.36f;

            topDoor.transform.parent.localScale =
            bottomDoor.transform.parent.localScale = new Vector3(widthRatio / targetWidth, heightRatio / targetHeight, 1.0f);
        }

        //close the door
        if (showLoading)
        {
            var topDoorPos = topDoor.GetComponent<RectTransform>().anchoredPosition;
            var bottomDoorPos = bottomDoor.GetComponent<RectTransform>().anchoredPosition;

            if (Vector2.Distance(topDoorPos, topCloseVector) > 1 ||
                Vector2.Distance(bottomDoorPos, bottomCloseVector) > 1)
            {
                // Lerp moves a fixed fraction (doorSpeed times Utils.TimeScale) of the remaining
                // distance each frame, so the doors slow as they near the target and this branch
                // runs until both are within 1 unit.
                topDoor.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(topDoorPos, topCloseVector, this.doorSpeed * Utils.TimeScale);
                bottomDoor.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(bottomDoorPos, bottomCloseVector, this.doorSpeed * Utils.TimeScale);

            }
            else
            {
                // Snapping removes the leftover sub-unit gap that the easing alone would never
                // close.
                topDoor.GetComponent<RectTransform>().anchoredPosition = topCloseVector;
                bottomDoor.GetComponent<RectTransform>().anchoredPosition = bottomCloseVector;
            }
        }
            //open the door
        else
        {
            var topDoorPos = topDoor.GetComponent<RectTransform>().anchoredPosition;
            var bottomDoorPos = bottomDoor.GetComponent<RectTransform>().anchoredPosition;

            if (Vector2.Distance(topDoorPos, topOpenVector) > 1 ||
                Vector2.Distance(bottomDoorPos, bottomOpenVector) > 1)
            {
                topDoor.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(topDoorPos, topOpenVector, this.doorSpeed * Utils.TimeScale);
                bottomDoor.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(bottomDoorPos, bottomOpenVector, this.doorSpeed * Utils.TimeScale);
            }
            else
            {
                // Opening does not snap; the whole overlay is simply turned off once both doors
                // are within 1 unit.
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// For private list to close door immediately for reload match after quit connection
    /// </summary>
    public void ImmediatelyCloseDoors()
    {
        // Skips the closing animation by writing the closed positions directly.
        this.showLoading = true;
        topDoor.GetComponent<RectTransform>().anchoredPosition = topCloseVector;
        bottomDoor.GetComponent<RectTransform>().anchoredPosition = bottomCloseVector;
    }

    //Acitivate the loading screen
    public void ShowLoadingScreen()
    {
        this.showLoading = true;
        // Reactivation is needed because the object turns itself off after opening.
        this.gameObject.SetActive(true);
    }

    //Remove the loading screen
    public void HideLoadingScreen()
    {
        showLoading = false;
    }
}
