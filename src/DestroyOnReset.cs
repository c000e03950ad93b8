/*
 * Destroys its GameObject when GameController fires resetTrigger, and unsubscribes again when the
 * object is destroyed.
 */
using UnityEngine;

public class DestroyOnReset : MonoBehaviour
{
    void Start()
    {
        GameController.controller.resetTrigger += DestroyObject;
    }

    void OnDestroy()
    {
        GameController.controller.resetTrigger -= DestroyObject;
    }

    void DestroyObject()
    {
        Destroy(gameObject);
    }
}
