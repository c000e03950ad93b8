/// <summary>
/// Level and xp counters; a new one starts at level 1 with 0 xp.
/// </summary>
[System.Serializable]
public class LevelData
{
    public int level;
    public int xp;
    public int xpPool;

    public LevelData()
    {
        level = 1;
        xp = 0;
    }
}
