/*
 * Awards the near-miss bonus once per bullet when a layer 8 collider enters this trigger, using
 * the bullet's neared flag.
 */
using UnityEngine;

public class NearWall : MonoBehaviour
{
    private void OnTriggerEnter(Collider collider) {
        if (collider.gameObject.layer == 8) {
            // A layer 8 collider is expected to carry a Bullet component.
            Bullet bullet = collider.GetComponent<Bullet>();
            if (!bullet.neared) {
                GameManager.instance.PlusNearMissScore();
                bullet.neared = true;
            }
        }
    }
}
