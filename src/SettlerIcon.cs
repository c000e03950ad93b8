/*
 * Marks one settler slot as filled or empty by toggling its filler.
 */
using UnityEngine;

public class SettlerIcon : MonoBehaviour {

    public GameObject filler;

    public void Fill(bool fill)
    {
        filler.SetActive(fill);
    }
}
