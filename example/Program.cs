using System;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStub;

/// <summary>
/// The start: builds the start-up scene, runs the frame loop for a few seconds and prints what the
/// screen holds (the stand-in draws nothing).
/// </summary>
public static class Program
{
    public static void Main()
    {
        StartScene.Build();
        Engine.Run(3f);
        Console.Write(Screen());
    }

    /// <summary>
    /// The active panels under the canvas, and the texts and buttons on them.
    /// </summary>
    public static string Screen()
    {
        StringBuilder text = new StringBuilder();
        Print(GameObject.Find("Canvas").transform, 0, text);
        return text.ToString();
    }

    private static void Print(Transform node, int depth, StringBuilder text)
    {
        CanvasGroup group = node.GetComponent<CanvasGroup>();
        if (!node.gameObject.activeInHierarchy || node.name == "hiddenNode" || (group != null && group.alpha == 0f))
        {
            return;
        }
        TMP_Text label = node.GetComponent<TMP_Text>();
        Button button = node.GetComponent<Button>();
        if (depth <= 2 || label != null || button != null)
        {
            text.Append(new string(' ', depth * 2)).Append(node.name);
            if (button != null)
            {
                text.Append(" [button]");
            }
            if (label != null && label.text != "")
            {
                text.Append(": ").Append(label.text);
            }
            text.AppendLine();
        }
        foreach (Transform child in node)
        {
            Print(child, depth + 1, text);
        }
    }
}
