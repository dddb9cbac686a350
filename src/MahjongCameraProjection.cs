/*
 * Builds the game camera's projection from user input. Each frame, while the main toolbar's
 * closing stack is empty, it checks for a double tap that resets the view. It also updates a
 * clamped zoom offset from the scroll wheel or a pinch, and clamped pan offsets from a one-finger
 * or mouse drag. LateUpdate then folds these offsets, plus a short zoom animation started by a
 * shuffle message, into a hand-built orthographic matrix with shear.
 */
using System;
using UnityEngine;

public class MahjongCameraProjection : MonoBehaviour, IMessageObserver
{
    public Camera gameCamera;
    public float top = 340.0f * 2f;
    public float near = 1.0f;
    public float far = 10000.0f;
    public float shearingX = -0.00025f;
    public float shearingY = 0.00025f;
    public float translationX = -0.7f;
    public float translationY = 0.05f + 0.31f + 0.35f;
    public GameObject mainToolBar;
    public float topOffsetMax = 2000f;
    public float timeForShuffle = 0.5f;
    Vector2 _translationStarter = Vector2.zero;
    public int speed = 4;

    private MainToolbarController _mainToolBar;
    private float zoomOffset = 0;
    private float xOffset = 0;
    private float yOffset = 0;
    private float _timeForFirstTap = 0;
    private Vector2 _tapPosition;
    private bool _isAllowTranslation = false;

    public float shuffleTime = 0.5f;

    /// <summary>
    /// A shuffle message sets shuffleTime below timeForShuffle, which makes LateUpdate play the
    /// animation from its start. A new game from the current layout puts zoom and pan back to their
    /// defaults.
    /// </summary>
    void IMessageObserver.OnMessage(IMessage p_msg)
    {
        Type type = p_msg.GetType();
        if (type == typeof(MessageMahjongGameIsBeingShuffled))
        {
            shuffleTime = 0;
        }
        else if (type == typeof(MessageCreateNewGameFromCurrentLayout))
        {
            zoomOffset = 0;
            xOffset = 0;
            yOffset = 0;
        }
    }

    private void Awake()
    {
        if (mainToolBar != null)
        {
            _mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
        }
        // Subscribes for exactly the two types OnMessage handles; OnDestroy detaches so the
        // dispatcher keeps no reference to a destroyed component.
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsBeingShuffled));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageCreateNewGameFromCurrentLayout));
    }

    private void OnDestroy()
    {
        MessageDispatcher.Instance.detachObserver(this);
    }

    void Update()
    {
        if (_mainToolBar.GetClosingStackSize() == 0)
        { // block any zoom update if mosaique is displayed
            UpdateReset();
            UpdateZoom();
            UpdateDisplacement();
        }
    }

    /// <summary>
    /// The first began touch stores Time.fixedTime and its position. The next began touch resets
    /// pan and zoom only if it comes under 0.6 s later and within 3% of the screen width (about 32
    /// px on a 1080-wide screen). Either way the stored tap is cleared, so a late second tap
    /// doesn't count as a new first tap; the tap after it does.
    /// </summary>
    private void UpdateReset()
    {
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                if (_timeForFirstTap == 0)
                {
                    _timeForFirstTap = Time.fixedTime;
                    _tapPosition = Input.GetTouch(0).position;
                }
                else
                {
                    // The first tap occured less than 0.6s before. We are looking for the second one if this was the initial position
                    if (Time.fixedTime - _timeForFirstTap < 0.6f)
                    {
                        Vector2 secondTap = Input.GetTouch(0).position;
                        if ((secondTap - _tapPosition).magnitude < 0.03f * Screen.width)
                        {
                            xOffset = yOffset = zoomOffset = 0;
                        }
                    }
                    _timeForFirstTap = 0;
                }
            }
        }
    }

    public float minPinchSpeed = 5.0f;
    public float varianceInDistances = 5.0f;
    private float touchDelta = 0.0f;
    private Vector2 prevDist = new Vector2(0, 0);
    private Vector2 curDist = new Vector2(0, 0);
    private float speedTouch0 = 0.0f;
    private float speedTouch1 = 0.0f;

    private void UpdateDisplacement()
    {
        bool moveStarted = false;
        float moveX = 0;
        float moveY = 0;
        if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
        {
            moveStarted = true;
            Vector2 translation = Input.GetTouch(0).deltaPosition;
            // moveX works out to 5 * dx / 1920 whatever the width, so a 192 px swipe gives 0.5.
            // moveY keeps a width/height ratio: 5 * width * dy / (1920 * height).
            float coef = 5.0f * Screen.width / 1920.0f;
            moveX = coef * translation.x / Screen.width;
            moveY = coef * translation.y / Screen.height;
            // Until the drag totals more than 0.1, movements only accumulate here and are not
            // applied, not even later.
            if (_isAllowTranslation == false)
            {
                _translationStarter.x += moveX;
                _translationStarter.y += moveY;
            }
        }
        else if (Input.GetMouseButton(1) || Input.GetMouseButton(0) && Input.GetKey(KeyCode.LeftControl))
        {
            _isAllowTranslation = true;
            moveStarted = true;
            moveX = Input.GetAxis("Mouse X");
            moveY = Input.GetAxis("Mouse Y");
        }
        else
        {
            _isAllowTranslation = false;
            _translationStarter = Vector2.zero;
        }

        if (moveStarted)
        {
            if (_isAllowTranslation)
            {
                // LateUpdate adds these straight into the clip-space translation, so the clamp
                // limits panning to one unit (half the viewport) each way.
                xOffset = Mathf.Clamp((xOffset + moveX), -1, 1);
                yOffset = Mathf.Clamp((yOffset + moveY), -1, 1);
            }
            else if (_translationStarter.magnitude > .1f)
            {
                _isAllowTranslation = true;
            }
        }
    }

    private void UpdateZoom()
    {
        float scrollValue = 0;

        scrollValue = Input.GetAxis("Mouse ScrollWheel");
        if (Input.touchCount == 2)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (Input.GetTouch(1).phase == TouchPhase.Moved)
                {
                    /* We ensure the touch move in opposite directions, we prevent swinging. */
                    Vector2 dir0 = Input.GetTouch(0).deltaPosition;
                    Vector2 dir1 = Input.GetTouch(1).deltaPosition;
                    if (dir0.x * dir1.x <= 0f && dir0.y * dir1.y <= 0f)
                    {
                        // touchDelta is the current finger separation minus the previous one,
                        // positive when spreading. It is subtracted, so spreading lowers
                        // zoomOffset and shrinks the view size; a positive scroll value enlarges
                        // it.
                        curDist = Input.GetTouch(0).position - Input.GetTouch(1).position;
                        prevDist = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);
                        touchDelta = curDist.magnitude - prevDist.magnitude;
                        // Speeds are in pixels per second; both fingers must exceed minPinchSpeed
                        // or the pinch is ignored this frame.
                        speedTouch0 = Input.GetTouch(0).deltaPosition.magnitude / Input.GetTouch(0).deltaTime;
                        speedTouch1 = Input.GetTouch(1).deltaPosition.magnitude / Input.GetTouch(1).deltaTime;
                        if (speedTouch0 > minPinchSpeed && speedTouch1 > minPinchSpeed)
                        {
                            scrollValue = scrollValue - touchDelta;
                        }
                    }
                }
            }
        }
        // Clamped to ±500, so with the default top of 680 the half-height in LateUpdate stays
        // between 180 and 1180.
        zoomOffset = Mathf.Max(-500, Mathf.Min(500, zoomOffset + scrollValue));
    }

    private void LateUpdate()
    {
        float top = this.top + zoomOffset;
        if (this.shuffleTime < this.timeForShuffle)
        {
            shuffleTime += Time.deltaTime;
            // The clamp ends the animation after this frame, because the branch needs shuffleTime
            // < timeForShuffle. shuffleTime starts equal to timeForShuffle, so nothing animates
            // before a shuffle message.
            if (shuffleTime >= timeForShuffle)
            {
                shuffleTime = timeForShuffle;
            }
            // The ping-pong input rises from 0 to 1 at mid-animation and falls back to 0: with
            // timeForShuffle 0.5, shuffleTime 0.125 gives 0.5, 0.25 gives 1 and 0.5 gives 0.
            top = EasingCurves.easeInOutSine(Mathf.PingPong(shuffleTime / timeForShuffle * 2, 1), top, topOffsetMax, timeForShuffle);
        }
        gameCamera.transparencySortMode = TransparencySortMode.Orthographic;
        float screenWIDTH = Screen.width;
        float screenHEIGHT = Screen.height;
        if (screenHEIGHT > 0)
        {
            float bottom = -top;
            // Half-width follows the aspect ratio: top 680 on a 1920 × 1080 screen gives right ≈
            // 1208.9, so [0,0] = 1 / 1208.9 and [1,1] = 1 / 680.
            float right = top * screenWIDTH / screenHEIGHT;
            float left = -right;
            Matrix4x4 projectionMatrix = new Matrix4x4();
            projectionMatrix[0, 0] = 2.0f / (right - left);
            projectionMatrix[1, 1] = 2.0f / (top - bottom);
            projectionMatrix[2, 2] = -2.0f / (far - near);
            projectionMatrix[3, 3] = 1.0f;
            // The shear entries add shearingX·z and shearingY·z to clip x and y, so points at
            // different z shift diagonally on screen. [2,2] scales z with no offset term.
            projectionMatrix[0, 2] = shearingX;
            projectionMatrix[1, 2] = shearingY;
            projectionMatrix[0, 3] = (translationX + xOffset);
            projectionMatrix[1, 3] = (translationY + yOffset);
            gameCamera.projectionMatrix = projectionMatrix;
        }
    }
}
