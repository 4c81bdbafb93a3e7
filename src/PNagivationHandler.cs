/*
 * Turns a horizontal touch or mouse drag into a phone page swipe. Update records where a press
 * begins and, on release, DetectSwipe compares it with the end point. Swipes and page jumps go
 * through InGameCellphoneSystem.instance, which ignores them while the phone is closed or
 * animating.
 */
using UnityEngine;
using UnityEngine.UI;

public class PNagivationHandler : MonoBehaviour
{
    private Vector2 startTouchPos;
    private Vector2 endTouchPos;
    public PPageManager PhonePageManager;
    [SerializeField]
    private Button MenuButton;
    [SerializeField]
    private Button HomeButton;
    [SerializeField]
    private Button BackButton;

    [SerializeField]
    float swipeThreshold = 50f; // Minimum distance for a swipe to be recognized

    private void Awake()
    {
        // Falls back to a PPageManager on the same GameObject when none was assigned in the
        // inspector.
        if (PhonePageManager is null)
        {
            PhonePageManager = GetComponent<PPageManager>();
        }

        MenuButton.onClick.AddListener(MenuBtnClick);
        HomeButton.onClick.AddListener(HomeBtnClick);
        BackButton.onClick.AddListener(BackBtnClick);
    }

    void MenuBtnClick()
    {

    }
    void HomeBtnClick()
    {

    }
    void BackBtnClick()
    {

    }

    void Update()
    {
        // Check for touch input (for mobile devices)
        if (Input.touchCount > 0)
        {
            // Only the first touch is tracked, and its Began and Ended phases fill the start and
            // end positions.
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                startTouchPos = touch.position;
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                endTouchPos = touch.position;
                DetectSwipe();
            }
        }

        // Alternatively, use the mouse input for testing on a desktop
        else if (Input.GetMouseButtonDown(0))
        {
            // Mouse input is only read when there are no touches, which lets swipes be tested on
            // desktop.
            startTouchPos = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            endTouchPos = Input.mousePosition;
            DetectSwipe();
        }
    }

    void DetectSwipe()
    {
        // Example: a press at (100, 200) released at (30, 220) gives a delta of (-70, 20). The x
        // distance of 70 is above the 50 threshold and larger than 20, so it is a left swipe; a
        // mostly vertical drag does nothing.
        Vector2 swipeDelta = endTouchPos - startTouchPos;

        // Check if the swipe has met the distance threshold
        if (Mathf.Abs(swipeDelta.x) > swipeThreshold && Mathf.Abs(swipeDelta.x) > Mathf.Abs(swipeDelta.y))
        {
            // Horizontal swipe detected
            if (swipeDelta.x > 0)
            {
                // Swipe Right
                OnSwipeRight();
            }
            else
            {
                // Swipe Left
                OnSwipeLeft();
            }
        }
    }

    void OnSwipeLeft()
        => InGameCellphoneSystem.instance.PhoneSwipeLeft();

    void OnSwipeRight()
        => InGameCellphoneSystem.instance.PhoneSwipeRight();

    /// <summary>
    /// Jumps to a page, subject to the same open-and-idle check as swipes.
    /// </summary>
    public void GoToPage(int Page)
        => InGameCellphoneSystem.instance.PhoneGoToPage(Page);
}
