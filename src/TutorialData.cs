/*
 * Saved tutorial progress: a current index, one flag per incremental step, and for each non-linear
 * chain a flag array sized to its message count.
 */
using System.Collections.Generic;

[System.Serializable]
public class TutorialData
{
    public int index;
    public bool[] incrementalTutorialStatus;
    public List<bool[]> nonLinearTutorialStatus;

    public TutorialData(int index, int incrementalTutorialCount, TutorialMessageChain[] nonLinearTutorial)
    {
        this.index = index;
        incrementalTutorialStatus = new bool[incrementalTutorialCount];

        nonLinearTutorialStatus = new List<bool[]>();

        for (int i = 0; i < nonLinearTutorial.Length; i++)
        {
            // Every flag starts false.
            nonLinearTutorialStatus.Add(new bool[nonLinearTutorial[i].messages.Length]);
        }
    }
}
