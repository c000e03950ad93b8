/*
 * Moves an object along a chain of Path segments using one progress value, pathCompletePercentage,
 * as a fraction of the whole chain's length. Each segment's start and end fractions decide which
 * segment evaluates the position. SetPath places the walker at a starting segment, and
 * StartWalking then begins movement; Load instead restores saved progress and starts walking. Each
 * unpaused frame, Move advances progress by the current speed, steps to the next segment when it
 * passes the end, and triggers game over after the last. Speed changes apply only the largest
 * speed-up and the largest slow-down.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class Walker : MonoBehaviour {
    public static float rotateThreshold = 0.35f;
    public static string walkAnimationMultiplierKey = "WalkAnimationSpeed";

    public float speed;
    public int startPathPoint;

    protected bool walking;
    private int currentPathPoint;
    private float pathCompletePercentage;
    private float pathDistance;
    private Path[] path;

    public float currentSpeed;
    /// <summary>
    /// Both lists are re-sorted ascending on each add, so the last entry is the strongest; Remove
    /// drops one matching value and keeps the order.
    /// </summary>
    List<float> speedUps;
    List<float> slowDowns;

    public float walkAnimationDefaultSpeed;
    public bool walkAnimationWithArmor;
    private bool rotated;
    private Animator animator;

    private void Awake(){
        currentSpeed = speed;

        slowDowns = new List<float>();
        speedUps = new List<float>();

        animator = GetComponent<Animator>();
    }

    private void Start(){
        if(animator != null){
            if(walkAnimationWithArmor){
                animator.SetBool("Armor", true);
            }
            // Example: speed 3 with a default of 2 plays the walk at 1.5 times; this uses base
            // speed, not currentSpeed.
            animator.SetFloat(walkAnimationMultiplierKey, speed/walkAnimationDefaultSpeed);
        }
    }

    protected virtual void Update(){
        if(walking && !GameController.controller.paused){
            Move();
        }
    }

    public virtual void Load(Path[] path, float pathDistance, float pathCompletePercentage, int currentPathPoint, Vector3 position, Vector3 rotation){
        SetVariables(path, pathDistance, pathCompletePercentage, currentPathPoint);
        transform.position = position;
        transform.eulerAngles = rotation;
        
        walking = true;
    }

    public virtual void SetPath(Path[] path, float pathDistance){
        this.path = path;
        this.pathDistance = pathDistance;
        
        currentPathPoint = startPathPoint;
        // Starts at the chosen segment's start fraction, so a startPathPoint above 0 skips the
        // earlier segments.
        pathCompletePercentage = path[currentPathPoint].pathStartPercent;

        transform.position = path[currentPathPoint].Evaluate(pathCompletePercentage);

        // A point just ahead, flattened to the walker's height, sets the facing, so the walker
        // turns around the vertical axis only.
        Vector3 pointInPath = path[currentPathPoint].Evaluate(pathCompletePercentage + 0.01f);

        transform.LookAt(new Vector3(pointInPath.x, transform.position.y, pointInPath.z));
    }

    public void SetVariables(Path[] path, float pathDistance, float pathCompletePercentage, int currentPathPoint){
        this.path = path;
        this.pathDistance = pathDistance;
        this.currentPathPoint = currentPathPoint;
        this.pathCompletePercentage = pathCompletePercentage;
    }

    public void StartWalking(){
        walking = true;
    }

    /*
        Getters and Setters
    */

    public Path[] GetPath(){
        return this.path;
    }

    public Vector3 GetCurrentPathPosition(){
        // Advances progress by one frame at base speed, as a side effect, before evaluating the
        // position.
        pathCompletePercentage += speed * Time.deltaTime/pathDistance;
        return path[currentPathPoint].Evaluate(pathCompletePercentage);
    }

    public int GetCurrentPathPoint(){
        return this.currentPathPoint;
    }

    public float GetPathDistance(){
        return this.pathDistance;
    }

    public float GetCurrentPathCovered(){
        return pathCompletePercentage * pathDistance;
    }

    public float GetPathPercentageCompleted(){
        return this.pathCompletePercentage;
    }

    public void AlterSpeed(bool speedUp, bool add, float speedImpact){
        List<float> speedList = speedUp ? speedUps : slowDowns;
        if(add){
            speedList.Add(speedImpact);
            speedList.Sort();  
        }else{
            speedList.Remove(speedImpact);
        }
        RecalculateSpeed();
    }

    /*
        Class Functions
    */
    protected virtual void Move(){
        // Example: currentSpeed 2, deltaTime 0.02 and a path 40 long add 0.001.
        pathCompletePercentage += currentSpeed * Time.deltaTime/pathDistance;

        // At most one segment change happens per frame.
        if(pathCompletePercentage > path[currentPathPoint].pathEndPercent){
            currentPathPoint++;
            CheckIfEndDestination();
        }

        // After the last segment, CheckIfEndDestination stops walking and resets the index, so the
        // position update is skipped.
        if(walking){
            Vector3 newPosition = path[currentPathPoint].Evaluate(pathCompletePercentage);
            transform.LookAt(new Vector3(newPosition.x, transform.position.y, newPosition.z));
            transform.position = newPosition;
        }
    }

    private void CheckIfEndDestination(){
        if(currentPathPoint >= path.Length){
            GameController.controller.TriggerGameOver();

            walking = false;
            currentPathPoint = 0;
        }
    }

    /*
        Monster Speeding Functions
    */
    private float CalculateSpeedImpactAsSpeed(float impact){
        return speed * impact;
    }

    private void RecalculateSpeed(){
        float currentSpeedDownImpactPercent = 0;
        float currentSpeedUpImpactPercent = 0;

        if(slowDowns.Count > 0){
            currentSpeedDownImpactPercent = slowDowns[slowDowns.Count-1];
        }
        if(speedUps.Count > 0){
            currentSpeedUpImpactPercent = speedUps[speedUps.Count-1];
        }

        // Example: speed 4, strongest speed-up 0.3 and strongest slow-down 0.5 give 4 + 1.2 - 2 =
        // 3.2.
        currentSpeed = speed + CalculateSpeedImpactAsSpeed(currentSpeedUpImpactPercent) - CalculateSpeedImpactAsSpeed(currentSpeedDownImpactPercent);
    }
}
