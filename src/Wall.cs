/*
 * Reacts to a trigger hit by object layer: layer 8 reports a player death, and layer 11 hides this
 * wall's grandparent.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 8)
        {
            GameManager.GetInstance().PlayerDead(other.gameObject);
        }
        else if (other.gameObject.layer == 11)
        {
            // Deactivates two levels up, not just this wall.
            transform.parent.parent.gameObject.SetActive(false);
        }
    }
}
