/*
 * Turns a UI press into continuous firing: pointer down starts firing on the assigned Player and
 * pointer up stops it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FireButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Player player;

    public void OnPointerDown(PointerEventData data)
    {
        player.StartFire();
    }

    public void OnPointerUp(PointerEventData data)
    {
        player.StopFire();
    }
}
