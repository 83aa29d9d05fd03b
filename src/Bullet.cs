/*
 * Moves a fired projectile straight along fireDirection and, on a death hit, flies it back to the
 * player in an arc.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public Vector3 fireDirection;
    public bool isShooting;
    public Player player;
    public bool neared;

    private float speed = 10f;

    void FixedUpdate()
    {
        if (fireDirection != Vector3.zero && isShooting) {
            // Translate works in the bullet's local axes; Player spawns bullets with identity
            // rotation, so this is world space, at 10 units per second.
            transform.Translate(fireDirection * Time.deltaTime * speed);
        }
    }

    public IEnumerator JumpbackTo(Vector3 position) {
        // Clearing the flag stops FixedUpdate from fighting the scripted arc.
        isShooting = false;

        int allFrame = 50;
        float deltaH = Vector3.Distance(position, transform.position) / 2;
        Vector3 v = position - transform.position;
        Vector3 startV = transform.position;

        for (int i = 0; i <= allFrame; i++) {
            float k = i * 1f / allFrame;
            // The lift term is zero at both ends and peaks at k = 0.5, so a bullet 4 units away
            // rises 2 above the straight line at mid-flight, over 51 frames.
            transform.position = startV + v * k - Vector3.up * (deltaH * (4 * (k - 0.5f) * (k - 0.5f) - 1));
            yield return null;
        }
    }
}
