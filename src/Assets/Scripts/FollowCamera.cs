/*
 * Positions and zooms an orthographic main camera for a vertically moving player. Awake derives a
 * maximum orthographic size from the screen aspect, measured against a 480x320 reference at size
 * 8.25. FixedUpdate grows the camera toward that size and applies any shake started by
 * PerformShake. Once OnPlayerReady has run, LateUpdate pins the camera at x 0 and z -5, at the
 * player's height plus offset.y, and adds random jitter while a shake is active.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour {

    public float velocityFactor = 5;

    public float lerpFraction = 10;

    public GameObject target;

    public Vector3 offset;

    public LockByAxis lockByAxis;

    [HideInInspector]
    public float worldScreenHeight;
    [HideInInspector]
    public float worldScreenWidth;

    private const float TARGET_WIDTH = 480;
    private const float TARGET_HEIGHT = 320;
    private const float TARGET_ORTHO_SIZE = 8.25f;
    private const float TARGET_RATIO = TARGET_WIDTH / TARGET_HEIGHT;

    [HideInInspector]
    public float targetScaleX;
    [HideInInspector]
    public float targetScaleY;

    private float velocity;

    private Vector3 targetPosition;

    private Vector3 defaultTargetPos;
    private bool resetFlag;

    private float targetOrthoSize;

    //Shake
    private bool isShake;
    private float shake;

    public float shakeForce = 0.15f;
    public float shakeSpeed = 1f;

    //ZoomBySpeed
    private float lastSpeed;
    private bool isNegative;
    private float zoomSpeed = 0.5f;
    private float defaultCamSize;

    //Zoom in start
    private float maxCamSize;
    private float zoomFactor;
    private bool isPlayerReady;

    private Vector3 offsetN;

    void Awake()
    {
        worldScreenHeight = Camera.main.orthographicSize * 2f;
        worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
        float aspectValue = ((float)Screen.height) / ((float)Screen.width);
        // A portrait 1080x1920 screen gives 1.778 * 8.25 / 1.5 ≈ 9.78, and the 480x320 reference
        // gives about 3.67.
        maxCamSize = aspectValue * TARGET_ORTHO_SIZE / TARGET_RATIO;
        defaultCamSize = Camera.main.orthographicSize;
        targetOrthoSize = Camera.main.orthographicSize;
        targetPosition = transform.position;
        // This per-second rate makes the zoom-out from the starting size to maxCamSize take about
        // six seconds.
        zoomFactor = (maxCamSize - defaultCamSize) / 6f;

        offsetN = new Vector3(offset.x, offset.y*2, offset.z);
    }

    void FixedUpdate()
    {
        if (Camera.main.orthographicSize < maxCamSize)
        {
            Camera.main.orthographicSize = Mathf.MoveTowards(Camera.main.orthographicSize, maxCamSize, Time.deltaTime * zoomFactor);
        }

        Shake();
    }

    void LateUpdate()
    {
        if (isPlayerReady)
        {
            // Once the player is ready, this overwrites the position every frame, including the
            // offsets that Shake wrote in FixedUpdate.
            transform.position = new Vector3(0, Player.Contollers.character.transform.position.y + offset.y, -5) + (isShake ? Random.insideUnitSphere * shakeForce : Vector3.zero);
        }
    }

    /// <summary>
    /// shake starts at 1 and drops by deltaTime * shakeSpeed each FixedUpdate, so at the default
    /// speed of 1 it lasts about one second.
    /// </summary>
    public void PerformShake(float force = 0.15f)
    {
        shakeForce = force;
        shake = 1f;
        isShake = true;
    }

    private void Shake()
    {
        if(isShake)
        {
            if (shake > 0)
            {
                transform.localPosition = transform.localPosition + Random.insideUnitSphere * shakeForce;
                shake -= Time.deltaTime * shakeSpeed;
            }
            else
            {
                shake = 0f;
                // Ending a shake snaps local x to 0 and z to -10, keeping the height.
                transform.localPosition = new Vector3(0, transform.localPosition.y, -10);
                isShake = false;
            }
        }
    }

    /// <summary>
    /// The last change in vertical speed picks the formula. When speed falls, the size shrinks by
    /// speed * zoomSpeed / 1000, so a speed of 10 gives 0.005. When speed rises, it grows by speed
    /// / 250 * zoomSpeed, so 10 gives 0.02. An unchanged speed keeps the previous direction. The
    /// target is clamped between the starting size and maxCamSize and approached at 2 units per
    /// second.
    /// </summary>
    private void ZoomBySpeed()
    {
        float speed = Player.Contollers.character.verticalSpeed;

        if (speed > lastSpeed)
        {
            isNegative = false;
        }
        else if (speed < lastSpeed)
        {
            isNegative = true;
        }

        lastSpeed = speed;

        if (isNegative)
        {
            targetOrthoSize -= Player.Contollers.character.verticalSpeed * zoomSpeed/1000;
        }
        else
        {
            targetOrthoSize += (Player.Contollers.character.verticalSpeed / 250) * zoomSpeed;
        }

        targetOrthoSize = Mathf.Clamp(targetOrthoSize, defaultCamSize, maxCamSize);
        Camera.main.orthographicSize = Mathf.MoveTowards(Camera.main.orthographicSize, targetOrthoSize, Time.deltaTime * 2);
    }

    /// <summary>
    /// Locked axes copy the target's coordinate, which removes that axis from the distance. With a
    /// distance of 2, velocityFactor 5 and a fixed step of 0.02, the step is 0.2 plus offset. The
    /// result goes only into targetPosition.
    /// </summary>
    private void Follow()
    {
        if (target != null)
        {
            Vector3 currentPos = transform.position;

            CheckLockAxis(ref currentPos);

            Vector3 distance = target.transform.position - currentPos;
            velocity = distance.magnitude * velocityFactor;

            targetPosition = transform.position + distance.normalized * velocity * Time.fixedDeltaTime + offset;
        }
    }

    /// <summary>
    /// target must already be set here: its position becomes the x that a reset returns to.
    /// </summary>
    public void OnPlayerReady()
    {
        defaultTargetPos = target.transform.position;
        isPlayerReady = true;
    }

    public void ResetTarget()
    {
        resetFlag = true;
    }

    private void CheckResetFlag()
    {
        if(resetFlag)
        {
            // Each call eases 10% of the gap toward the stored x, and the flag clears once |x| is
            // within 0.1 above it.
            if(Mathf.Abs(transform.position.x) > defaultTargetPos.x + 0.1f)
            {
                Vector3 position = new Vector3(defaultTargetPos.x, transform.position.y, transform.position.z);
                transform.position = Vector3.Lerp(transform.position, position, 0.1f);
            }
            else
            {
                resetFlag = false;
            }
        }
    }

    private void CheckLockAxis(ref Vector3 position)
    {
        if (lockByAxis.X)
        {
            position.x = target.transform.position.x;
            CheckResetFlag();
        }
        if (lockByAxis.Y)
        {
            position.y = target.transform.position.y;
        }
        if (lockByAxis.Z)
        {
            position.z = target.transform.position.z;
        }
    }
}
