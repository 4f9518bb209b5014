/*
 * Tilts the object toward the device's accelerometer reading each frame. The x reading and the
 * inverted y reading form an offset capped at length 0.3, which is set 15 units ahead, and the
 * rotation eases toward it at a rate of 5 per second.
 */
using UnityEngine;

public class CL_CameraGyroControl : MonoBehaviour {
    Vector3 buffer;

    void Start()
    {
        buffer = transform.localEulerAngles;
    }

    protected void Update()
    {
        buffer.x = Input.acceleration.x;
        buffer.y = -Input.acceleration.y;
        buffer.z = 0;

        if(buffer.magnitude > 0.3f)
        {
            buffer = buffer / buffer.magnitude * 0.3f;
        }

        buffer.z = 15.0f;

        var q = Quaternion.LookRotation(buffer, Vector3.up);

        transform.localRotation = Quaternion.Lerp(transform.localRotation, q, 5.0f * Time.deltaTime);
    }
}
