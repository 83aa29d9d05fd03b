/*
 * Turns the sun object around its x and y axes at a per-second rate.
 */
using UnityEngine;

public class SunControl : MonoBehaviour
{
    [Range(-10, 10)]
    public float sunRotationSpeed_x;
    [Range(-10, 10)]
    public float sunRotationSpeed_y;

    void Update()
    {
        gameObject.transform.Rotate(sunRotationSpeed_x * Time.deltaTime, sunRotationSpeed_y * Time.deltaTime, 0);
    }
}
