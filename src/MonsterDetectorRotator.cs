/*
 * Turns a tower's aiming parts toward the monster picked by the base detector and reports ready
 * only once it is aimed. GetPrioritizedMonster starts a timed Rotate coroutine whenever the pick
 * differs from currentMonster. When that turn ends with lockOntoMonster set, Rotate records the
 * monster and starts ContinuousRotation, which tracks it each frame until MonsterInRangeChange
 * clears it as it leaves range. rotationTime is shared state: GetPrioritizedMonster sets it,
 * Rotate paces each frame by it, and GetTimeUntilReady reports it.
 */
using UnityEngine;

public class MonsterDetectorRotator : MonsterDetector
{
    public GameObject rotatingTowerPart;
    public GameObject verticalRotatingTowerPart;
    /// <summary>
    /// Seconds for a full 360-degree turn; every turn time scales linearly from it.
    /// </summary>
    public float fullRotationTime;
    public float maxVerticalAngle;
    public float minVerticalAngle;
    public bool lockOntoMonster;
    public float offset;

    /// <summary>
    /// The locked target; a base pick equal to it means no new turn is needed.
    /// </summary>
    private Monster currentMonster;
    private float rotationTime;
    private bool ready;
    /// <summary>
    /// Kept so that a new target can stop the tracking of the old one.
    /// </summary>
    private Coroutine continuousRotationRoutine;

    private void Start()
    {
        // Lets the lock drop as soon as the tracked monster leaves range.
        monsterDetected += MonsterInRangeChange;
    }

    public override bool IsReady()
    {
        return ready;
    }

    public override float GetTimeUntilReady()
    {
        return IsReady() ? 0f : rotationTime;
    }

    public override Monster GetPrioritizedMonster()
    {
        Monster monster = base.GetPrioritizedMonster();

        // Null equals null here too, so a tower with no target and no lock counts as ready and
        // returns null.
        if (monster == currentMonster)
        {
            ready = true;
            return currentMonster;
        }

        ready = false;

        // Tracking of the old target stops before the new turn begins, so two routines never drive
        // the same part.
        if (continuousRotationRoutine != null)
        {
            StopCoroutine(continuousRotationRoutine);
            continuousRotationRoutine = null;
        }

        if (monster != null)
        {
            float horizontalAngle = CalculateHorizontalAngle(monster);
            // Turn time is proportional to the angle: 90 degrees with fullRotationTime 2 gives 0.5
            // seconds.
            rotationTime = Mathf.Abs(horizontalAngle) / 360f * fullRotationTime;

            if (verticalRotatingTowerPart != null)
            {
                float verticalAngle = CalculateVerticalAngle(monster);
                // The larger of the two axis times is used, and both axes lerp over it, so they
                // finish together.
                rotationTime = Mathf.Max(rotationTime, Mathf.Abs(verticalAngle) / 360f * fullRotationTime);

                StartCoroutine(Rotate(horizontalAngle, monster, verticalAngle));
            }
            else
            {
                StartCoroutine(Rotate(horizontalAngle, monster));
            }
        }

        // The new pick is returned at once, while ready stays false until a later call finds it
        // locked.
        return monster;
    }

    private float CalculateHorizontalAngle(Monster monster)
    {
        // Flattened to the part's height so that only the horizontal bearing counts.
        Vector3 monsterPosition = new Vector3(monster.transform.position.x, rotatingTowerPart.transform.position.y, monster.transform.position.z);
        return Vector3.SignedAngle(rotatingTowerPart.transform.up, monsterPosition - rotatingTowerPart.transform.position, rotatingTowerPart.transform.position + rotatingTowerPart.transform.forward);
    }

    private float CalculateVerticalAngle(Monster monster)
    {
        Vector3 monsterPosition = monster.GetHitPoint();
        Vector3 translatedMonsterPosition = monsterPosition - verticalRotatingTowerPart.transform.position;

        // The angle between the flattened offset and the full offset is the size of the elevation:
        // 1 up and 1 across gives 45 degrees.
        Vector3 monsterHorizontalPosition = new Vector3(translatedMonsterPosition.x, 0, translatedMonsterPosition.z);
        float angle = Vector3.Angle(monsterHorizontalPosition, translatedMonsterPosition);

        // Vector3.Angle is unsigned, so the sign comes from whether the hit point is above the
        // pivot.
        float reconstructedAngle = (monsterPosition.y > verticalRotatingTowerPart.transform.position.y) ? angle : -angle;
        // With maxVerticalAngle 30, that 45 becomes 30.
        return Mathf.Clamp(reconstructedAngle, minVerticalAngle, maxVerticalAngle);
    }

    private void MonsterInRangeChange(Monster monster, bool entered)
    {
        // Only the locked monster's exit matters; setting it to null ends ContinuousRotation's
        // loop.
        if (!entered && currentMonster == monster)
        {
            currentMonster = null;
        }
    }

    private System.Collections.IEnumerator Rotate(float horizontalEndAngle, Monster monster, float verticalEndAngle = 0)
    {
        // The horizontal turn is relative, an offset lerped from 0 and added to this start angle,
        // while the vertical turn lerps between absolute angles.
        var horizontalStartAngle = rotatingTowerPart.transform.localEulerAngles.z;
        var verticalStartAngle = 0f;

        if (verticalRotatingTowerPart != null)
        {
            verticalStartAngle = verticalRotatingTowerPart.transform.localEulerAngles.x;
        }

        // t grows by each frame's share of rotationTime, so the loop runs for about that many
        // seconds.
        for (var t = 0f; t < 1; t += Time.deltaTime / rotationTime)
        {
            var horizontalAngle = Mathf.Lerp(0, horizontalEndAngle, t);
            rotatingTowerPart.transform.localEulerAngles = new Vector3(0, 0, horizontalStartAngle + horizontalAngle);

            if (verticalRotatingTowerPart != null)
            {
                var verticalAngle = Mathf.LerpAngle(verticalStartAngle, verticalEndAngle, t);
                verticalRotatingTowerPart.transform.localEulerAngles = new Vector3(verticalAngle, 0, 0);
            }

            yield return null;
        }

        if (lockOntoMonster)
        {
            currentMonster = monster;
            continuousRotationRoutine = StartCoroutine(ContinuousRotation());
        }
    }

    private System.Collections.IEnumerator ContinuousRotation()
    {
        while (currentMonster != null)
        {
            // Each frame applies the freshly measured signed angle as a relative step, so the part
            // keeps closing on a moving monster.
            rotatingTowerPart.transform.Rotate(0, 0, CalculateHorizontalAngle(currentMonster));
            if (verticalRotatingTowerPart != null)
            {
                verticalRotatingTowerPart.transform.localEulerAngles = new Vector3(CalculateVerticalAngle(currentMonster), 0, 0);
            }

            yield return null;
        }

        // Clearing the handle means GetPrioritizedMonster won't try to stop a finished routine.
        continuousRotationRoutine = null;
    }
}
