using UnityEngine;

/// <summary>
/// Turns this transform while the mouse or a finger drags: the drag times rotateSpeed, in degrees.
/// ResetCam restores the angles it started with.
/// </summary>
public class TouchRotateTransform : MonoBehaviour
{
    public float rotateSpeed = 0.5f;

    private Vector3 startAngles;
    private Vector3 prevPosition;

    private void Awake()
    {
        startAngles = transform.localEulerAngles;
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            prevPosition = Input.mousePosition;
        }
        else if (Input.GetMouseButton(0))
        {
            Vector3 delta = Input.mousePosition - prevPosition;
            prevPosition = Input.mousePosition;
            Vector3 angles = transform.localEulerAngles;
            angles.x += delta.y * rotateSpeed;
            angles.y -= delta.x * rotateSpeed;
            transform.localEulerAngles = angles;
        }
    }

    public void ResetCam()
    {
        transform.localEulerAngles = startAngles;
    }
}
