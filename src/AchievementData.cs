/// <summary>
/// Saved state of one achievement: its number, current value and whether it is completed.
/// </summary>
[System.Serializable]
public class AchievementData
{
    public int number;
    public int value;
    public bool completed;

    public AchievementData(int number, int value, bool completed)
    {
        this.number = number;
        this.value = value;
        this.completed = completed;
    }
}
