/*
 * Adds itself to the controller's saved path data whenever the save trigger fires. It subscribes
 * in Awake and unsubscribes on destroy.
 */
using UnityEngine;

public class PathLand : MonoBehaviour
{
    public int mainCode, subCode;

    private void Awake()
    {
        GameController.controller.saveTrigger += Save;
    }

    private void OnDestroy()
    {
        GameController.controller.saveTrigger -= Save;
    }

    public void Save()
    {
        GameController.controller.AddPathData(this);
    }
}
