/*
 * Walks a path like Walker but floats altitude above it. previousPosition holds the ground-level
 * point: each walking frame puts the object back there, lets Move advance it along the path,
 * stores the result and then lifts it. This keeps path movement and facing working at ground
 * height.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Flyer : Walker {
    public float altitude;

    private Vector3 previousPosition;

    protected override void Update(){
        if(walking && !GameController.controller.paused){
            transform.position = previousPosition;
            Move();
            previousPosition = transform.position;
            transform.position = new Vector3(transform.position.x, transform.position.y + altitude, transform.position.z);
        }
    }

    public override void Load(Path[] path, float pathDistance, float pathCompletePercentage, int currentPathPoint, Vector3 position, Vector3 rotation){
        base.Load(path, pathDistance, pathCompletePercentage, currentPathPoint, position, rotation);

        previousPosition = transform.position;
        transform.position = new Vector3(transform.position.x, transform.position.y + altitude, transform.position.z);
    }

    public override void SetPath(Path[] path, float pathDistance){
        base.SetPath(path, pathDistance);
        
        // No lift is applied here; altitude is added on the next walking Update.
        previousPosition = transform.position;
    }
}
