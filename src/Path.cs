/*
 * A path segment evaluated from a global 0 to 1 progress value. Two control points give a straight
 * line and three give a quadratic Bezier curve, mapped onto the slice from pathStartPercent to
 * pathEndPercent. Segments are built from points, from saved PathData, or from serialized control
 * points via Instantiate, and each caches its length.
 */
using System;
using UnityEngine;

[Serializable]
public class Path
{
    public float pathStartPercent;
    public float pathEndPercent;
    public Vector3[] controlPoints = null;
    int controlPointCount;
    float distance;

    public Path(Vector3 cp1, Vector3 cp2)
    {
        controlPointCount = 2;

        controlPoints = new Vector3[] { cp1, cp2 };

        CalculateDistance();
    }

    public Path(Vector3 cp1, Vector3 cp2, Vector3 cp3)
    {
        controlPointCount = 3;
        controlPoints = new Vector3[] { cp1, cp2, cp3 };

        CalculateDistance();
    }

    public Path (PathData pathData)
    {
        controlPointCount = pathData.cpCount;
        distance = pathData.distance;
        pathStartPercent = pathData.pathStartPercent;
        pathEndPercent = pathData.pathEndPercent;

        controlPoints = new Vector3[controlPointCount];
        for (int i = 0; i < controlPointCount; i++)
        {
            controlPoints[i] = new Vector3(pathData.controlPointX[i], pathData.controlPointY[i], pathData.controlPointZ[i]);
        }
    }

    public void Instantiate()
    {
        // Needed for paths filled through serialization, where no constructor ran and the count
        // and distance are unset.
        controlPointCount = controlPoints.Length;
        CalculateDistance();
    }

    public Vector3 Evaluate(float tTotal)
    {
        // InverseLerp clamps, so progress outside the slice pins to an end point. With a slice of
        // 0.2 to 0.6, a tTotal of 0.4 gives a t of 0.5.
        float t = Mathf.InverseLerp(pathStartPercent, pathEndPercent, tTotal);
        return EvaluateDelta(t);
    }

    public Vector3 GetPathPoint(int index)
    {
        return controlPoints[index];
    }

    public float GetDistance()
    {
        return distance;
    }

    private Vector3 EvaluateDelta(float t)
    {
        // Any count other than 2 is evaluated as a three-point curve.
        if (controlPointCount == 2)
        {
            return Vector3.Lerp(controlPoints[0], controlPoints[1], t);
        }
        else
        {
            return Mathf.Pow(1 - t, 2) * controlPoints[0] +
                    2 * (1 - t) * t * controlPoints[1] +
                    Mathf.Pow(t, 2) * controlPoints[2];
        }
    }

    private void CalculateDistance()
    {
        if (controlPointCount == 2)
        {
            distance = Vector3.Distance(controlPoints[0], controlPoints[1]);
        }
        else
        {
            distance = 0;
            // The curve length is approximated by summing straight chords between samples taken
            // every 0.2 of t.
            int iterationsPerCurvature = 5;
            float deltaStep = 1.0f / iterationsPerCurvature;
            Vector3 previousPoint = EvaluateDelta(0);

            for (float i = deltaStep; i <= 1; i += deltaStep)
            {
                Vector3 currentPoint = EvaluateDelta(i);
                distance += Vector3.Distance(previousPoint, currentPoint);
                previousPoint = currentPoint;
            }
        }
    }
}
