/*
 * Flies straight at the spot a building occupied when SetTarget was called, then removes itself. A
 * destruction projectile also destroys the building, if it still exists on arrival.
 */
using UnityEngine;

public class MonsterProjectile : MonoBehaviour {
    public float speed;

    private Building target;
    private Vector3 targetPosition;
    bool isDestructionProjectile;
    
    private void Update(){
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.deltaTime);
        if(transform.position == targetPosition){
            if(target != null && isDestructionProjectile){
                target.DestroyBuilding(false, false);
            }
            Destroy(gameObject);
        }
    }

    public void SetTarget(Building building, bool isDestructionProjectile){
        target = building;
        // Captured once, so the flight ignores any later building movement.
        targetPosition = building.transform.position;
        this.isDestructionProjectile = isDestructionProjectile;
    }
}
