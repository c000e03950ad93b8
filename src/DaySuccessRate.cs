/// <summary>
/// Three success-rate slots for one day, each -1 until set. The day counts as completed once any
/// slot is zero or more.
/// </summary>
[System.Serializable]
public class DaySuccessRate
{
    public int[] successRate;

    public DaySuccessRate()
    {
        successRate = new int[3];

        for (int i = 0; i < successRate.Length; i++)
        {
            successRate[i] = -1;
        }
    }

    public bool IsCompletedOnce()
    {
        foreach (int rate in successRate)
        {
            if (rate >= 0)
            {
                return true;
            }
        }

        return false;
    }
}
