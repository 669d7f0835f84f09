/*
 * Turns touch input into an orbit-and-zoom camera around a fixed focus point. Start records the
 * starting distance and pitch. Update then orbits on a one-finger drag that began on empty space
 * and changes the distance on a two-finger pinch, keeping both the accumulated pitch and the
 * distance within their limits.
 */
using UnityEngine;

/// <summary>
/// 相机视角控制
/// </summary>
public class CameraController : MonoBehaviour {
    public Vector3 focus; // 视角焦点
    bool isRotate; // 是否转动相机
    public float rotateSpeedHor; // 水平转动视角，横向拖动速度
    public float rotateSpeedVer; // 垂直转动视角，纵向拖动速度
    /// <summary>
    /// Starts from the camera's local x angle in Start and afterwards changes only by the clamped
    /// amounts applied in Update.
    /// </summary>
    float rotateAngleVer; // 垂直转动视角累计值，用于限制视角角度
    public float minRotateAngleVer; // 垂直转动视角限制
    public float maxRotateAngleVer; // 垂直转动视角限制
    public float scaleSpeed; // 缩放速度
    [HideInInspector]
    public float scaleDistance; // 缩放距离
    public float minCameraDistance; // 相机最近距离
    public float maxCameraDistance; // 相机最远距离

    void Start() {
        scaleDistance = (transform.position - focus).magnitude;
        rotateAngleVer = transform.localEulerAngles.x;
    }

    void Update() {
        if (Input.touchCount == 1) {
            Touch touch = Input.GetTouch(0);
            Ray ray = Camera.main.ScreenPointToRay(touch.position);
            // 按下时没有点中物体才转动视角
            if (TouchPhase.Began == touch.phase)
                isRotate = !Physics.Raycast(ray);
            // isRotate is set only at Began and kept for the later frames of the same touch, so a
            // drag that starts on an object never orbits even after it leaves the object.
            if (isRotate) {
                float dx = touch.deltaPosition.x;
                float dy = touch.deltaPosition.y;
                float angleHor = dx * rotateSpeedHor;
                // The clamped target minus the current sum gives the step actually allowed. For
                // example, with a sum of 80, a max of 85 and dy*speed of -10, the target of 90 is
                // clamped to 85, so the camera pitches only 5 degrees.
                float angleVer = Mathf.Clamp(rotateAngleVer - dy * rotateSpeedVer, minRotateAngleVer, maxRotateAngleVer) - rotateAngleVer;
                transform.RotateAround(focus, Vector3.up, angleHor);
                // Uses transform.right after the yaw, so the pitch turns about the camera's
                // current horizontal axis.
                transform.RotateAround(focus, transform.right, angleVer);
                rotateAngleVer += angleVer;
            }
        }

        if (Input.touchCount == 2) {
            Touch touch0 = Input.GetTouch(0);
            Touch touch1 = Input.GetTouch(1);
            float twoTouchDis = Vector2.Distance(touch0.position, touch1.position);
            // The previous-frame distance is rebuilt by subtracting each finger's delta. Spreading
            // the fingers makes differ positive, which shrinks scaleDistance and moves the camera
            // closer.
            float lastTwoTouchDis = Vector2.Distance(touch0.position - touch0.deltaPosition, touch1.position - touch1.deltaPosition);
            float differ = twoTouchDis - lastTwoTouchDis;
            // 双指缩放
            if (differ != 0) {
                scaleDistance -= differ * scaleSpeed;
                scaleDistance = Mathf.Clamp(scaleDistance, minCameraDistance, maxCameraDistance);
                // Places the camera scaleDistance units back along its own view direction from
                // focus, keeping its rotation.
                transform.position = focus + (-transform.forward).normalized * scaleDistance;
            }
        }
    }
}
