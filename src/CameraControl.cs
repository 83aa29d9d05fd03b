/*
 * Drifts the object at a constant per-second speed along its own three axes, with each speed set
 * in the Inspector between -10 and 10.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    [Range(-10, 10)]
    public float cameraMoveSpeed_x;
    [Range(-10, 10)]
    public float cameraMoveSpeed_y;
    [Range(-10, 10)]
    public float cameraMoveSpeed_z;

    void Update()
    {
        gameObject.transform.Translate(cameraMoveSpeed_x * Time.deltaTime, cameraMoveSpeed_y * Time.deltaTime, cameraMoveSpeed_z * Time.deltaTime);
    }
}
