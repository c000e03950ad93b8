/*
 * Serializable placement of a path piece: two integer codes, plus its position and rotation, each
 * split into three floats.
 */
using UnityEngine;

[System.Serializable]
public class PathLandData
{
    public int mainCode;
    public int subCode;
    public float x;
    public float y;
    public float z;
    public float xRot;
    public float yRot;
    public float zRot;

    public PathLandData(int mainCode, int subCode, Vector3 position, Vector3 rotation)
    {
        this.mainCode = mainCode;
        this.subCode = subCode;
        x = position.x;
        y = position.y;
        z = position.z;
        xRot = rotation.x;
        yRot = rotation.y;
        zRot = rotation.z;
    }
}
