/*
 * Moves the thunder shot along fireDirection at 10 units per second, with no stop of its own.
 */
using UnityEngine;

public class Thunder : MonoBehaviour
{
    public Vector3 fireDirection;

    private float speed = 10f;

    void FixedUpdate()
    {
        if (fireDirection != Vector3.zero) {
            transform.Translate(fireDirection * Time.deltaTime * speed);
        }
    }
}
