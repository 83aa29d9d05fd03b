using UnityEngine;

/// <summary>
/// Holds position lists; it has no behaviour of its own.
/// </summary>
public class GameScene : MonoBehaviour
{
    public GameObject[] playerPositions;
    public GameObject[] targetPositions;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
