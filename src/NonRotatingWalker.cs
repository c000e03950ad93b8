/*
 * Follows the path like Walker but clears local rotation after every move.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NonRotatingWalker : Walker {
    protected override void Move(){
        base.Move();

        transform.localEulerAngles = Vector3.zero;
    }
}
