/*
 * Shows a smoothed frame rate as text. Update keeps a moving average of unscaled frame time, and
 * each OnGUI call stores its inverse in a ring buffer and draws the buffer's mean as a whole
 * number.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    public Color textColor;
    public TextAnchor position;
    public int fpsHistoryLength;

    float deltaTime;
    float[] fpsHistory;
    int fpsHistoryIndex;

    private void Awake()
    {
        fpsHistory = new float[fpsHistoryLength];
    }

    void Update()
    {
        // Moves 10% of the way toward each new frame time, so a jump from 0.02 s to 0.03 s shifts
        // the average by 0.001 s.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);

        style.alignment = position;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = textColor;

        float fps = 1.0f / deltaTime;
        fpsHistory[fpsHistoryIndex] = fps;
        fpsHistoryIndex = (fpsHistoryIndex + 1) % fpsHistoryLength;

        float avg = 0.0f;
        foreach(float fpsRecord in fpsHistory)
        {
            avg += fpsRecord;
        }
        avg /= fpsHistoryLength;

        string text = avg.ToString("F0");
        GUI.Label(rect, text, style);
    }
}
