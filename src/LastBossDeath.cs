/*
 * Outside quitting or resetting, destroying this object detaches the visual model, runs its
 * Scale(false), removes it after five total scale times and zooms the camera.
 */
using UnityEngine;

public class LastBossDeath : MonoBehaviour {
    public Scaler visualModel;
    
    private void OnDestroy(){
        if(!GameController.controller.IsQuittingOrResetting()){
            visualModel.transform.parent = transform.parent;
            visualModel.Scale(false);
            Destroy(visualModel.gameObject, 5 * visualModel.GetTotalScaleTime());

            CameraShaker.controller.InstantiateZoom();
        }
    }
}
