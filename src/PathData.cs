/*
 * Flattens a path's control points into three parallel float arrays for x, y and z, and keeps its
 * distance and its start and end percents.
 */
using UnityEngine;

[System.Serializable]
public class PathData
{
    public int cpCount;
    public float pathStartPercent;
    public float pathEndPercent;
    public float[] controlPointX;
    public float[] controlPointY;
    public float[] controlPointZ;
    public float distance;

    public PathData(Vector3[] controlPoints, float distance, float pathStartPercent, float pathEndPercent)
    {
        // cpCount sizes all three arrays, so index i across them gives control point i.
        cpCount = controlPoints.Length;
        this.pathStartPercent = pathStartPercent;
        this.pathEndPercent = pathEndPercent;
        this.distance = distance;
        controlPointX = new float[cpCount];
        controlPointY = new float[cpCount];
        controlPointZ = new float[cpCount];

        for (int i = 0; i < cpCount; i++)
        {
            controlPointX[i] = controlPoints[i].x;
            controlPointY[i] = controlPoints[i].y;
            controlPointZ[i] = controlPoints[i].z;
        }
    }
}
