/*
 * Saved spawning state: the attack in progress, elapsed time, a path distance, and each path
 * converted to a PathData record. GetPath rebuilds Path objects from those records.
 */
using UnityEngine;

[System.Serializable]
public class MonsterSpawnData
{
    public AttackSpecification monsterPool;
    public float passedTime;
    public float pathDistance;
    PathData[] pathData;

    public MonsterSpawnData(Path[] path, float pathDistance, AttackSpecification monsterPool, float passedTime)
    {
        pathData = new PathData[path.Length];

        for (int i = 0; i < path.Length; i++)
        {
            pathData[i] = new PathData(path[i].controlPoints, path[i].GetDistance(), path[i].pathStartPercent, path[i].pathEndPercent);
        }

        this.monsterPool = monsterPool;
        this.passedTime = passedTime;
        this.pathDistance = pathDistance;
    }

    public Path[] GetPath()
    {
        // Each call builds new Path objects, so no two callers share one.
        Path[] path = new Path[pathData.Length];

        for (int i = 0; i < pathData.Length; i++)
        {
            path[i] = new Path(pathData[i]);
        }

        return path;
    }
}
