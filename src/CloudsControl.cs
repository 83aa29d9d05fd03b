/*
 * Slides the clouds object along its local x and z at a per-second speed and leaves its height
 * unchanged.
 */
using UnityEngine;

public class CloudsControl : MonoBehaviour
{
    [Range(-10, 10)]
    public float cloudsMoveSpeed_x;
    [Range(-10, 10)]
    public float cloudsMoveSpeed_z;

    void Update()
    {
        gameObject.transform.Translate(cloudsMoveSpeed_x * Time.deltaTime, 0f, cloudsMoveSpeed_z * Time.deltaTime);
    }
}
