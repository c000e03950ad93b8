/*
 * Runs two kinds of tutorial messages in one shared bubble. The linear list advances through
 * index: ShowTutorialMessage shows the current entry only on a matching trigger value, and
 * TutorialMessageRead runs its prompt, moves index on and chains follow-up entries. Non-linear
 * chains, chosen by type, show their first unshown message once its trigger value is reached.
 * Reading one tries the next in the same chain before falling back to monster-based messages or
 * closing the bubble. LoadTutorial restores the displayed flags and index, GetTutorialData
 * captures them, and input is disabled while a bubble is visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
    public TutorialTextHandler tutorialTextHandlerPrefab;
    public GameControlsController cameraController;
    public TutorialMessage[] tutorial;
    public TutorialMessageChain[] nonLinearTutorial;
    /// <summary>
    /// The chain whose message was last shown, or None; TutorialMessageRead uses it to choose what
    /// comes next.
    /// </summary>
    NonLinearTutorialType latestNonLinearTutorialType;
    /// <summary>
    /// Created on first use under the canvas. Each method checks it before use, and once
    /// DeleteTutorialBubble destroys it, Unity's null check reports it missing, so the next use
    /// builds a new one.
    /// </summary>
    TutorialTextHandler tutorialBubble;
    /// <summary>
    /// Position in the linear list; it equals tutorial.Length once every entry has been read.
    /// </summary>
    int index;

    /* PUBLIC METHODS */
    public bool LinearTutorialCompleted()
    {
        // The flag is set when a message is shown, not when it is read.
        return tutorial[tutorial.Length - 1].displayed;
    }

    public bool FirstTutorialMessageHasBeenShown()
    {
        return tutorial[0].displayed;
    }

    public bool ShowTutorialMessage(int triggerValue, bool followUp = false)
    {
        // Nothing shows while tutorials are muted, after the last entry, or when the trigger does
        // not match the current entry; later entries wait until index reaches them.
        if (SettingsController.controller.TutorialEnabled() && index < tutorial.Length && tutorial[index].triggerValue == triggerValue)
        {
            /* Check if first time initilize tutorial bubble, for performance */
            InitializeTutorialBubbleIfNotInitialized();

            if (tutorial[index].focusSetup.enabled)
            {
                HandleFocusSetup(tutorial[index].focusSetup);
            }
            else
            {
                /* Show without camera focus */
                CanvasController.controller.AddChild(tutorialBubble.gameObject, true);
            }

            // A follow-up keeps whatever information node state the message before it left.
            if (!followUp)
                CanvasController.controller.ShowInformationNode(false);

            // A positive delay hides the bubble and shows it from a coroutine after that many
            // seconds; displayed is set only when it appears.
            if (tutorial[index].delay > 0.0f)
            {
                StartCoroutine(ShowTutorialBubbleWithDelay(tutorial[index]));
            }
            else
            {
                ShowTutorialBubble(tutorial[index]);
            }
            // True means the message was placed, even if its delay is still pending.
            return true;
        }
        return false;
    }

    public bool ShowNonLinearTutorialMessage(NonLinearTutorialType type, int triggerValue = 0)
    {
        InitializeTutorialBubbleIfNotInitialized();
        if (SettingsController.controller.TutorialEnabled())
        {
            TutorialMessage currentTutorialMessage = null;
            // Only the chain's first unshown message is considered. If its triggerValue is
            // negative or above the given value, nothing shows and later messages are not checked.
            // For example, trigger values {1, 3} with the first already shown and triggerValue 2
            // show nothing.
            for (int i = 0; i < nonLinearTutorial[(int)type].messages.Length; i++)
            {
                TutorialMessage message = nonLinearTutorial[(int)type].messages[i];
                if (!message.displayed)
                {
                    if (message.triggerValue >= 0 && message.triggerValue <= triggerValue)
                    {
                        currentTutorialMessage = nonLinearTutorial[(int)type].messages[i];
                    }
                    break;
                }
            }
            if (currentTutorialMessage != null)
            {
                latestNonLinearTutorialType = type;
                CanvasController.controller.ShowInformationNode(false);
                MenuController.controller.ShowResourceBar(false);
                CanvasController.controller.AddChild(tutorialBubble.gameObject, false);
                ShowTutorialBubble(currentTutorialMessage);
                return true;
            }
            else
            {
                // Records that no non-linear message is now on screen.
                latestNonLinearTutorialType = NonLinearTutorialType.None;
            }
        }
        return false;
    }

    public void TutorialMessageRead()
    {
        InitializeTutorialBubbleIfNotInitialized();
        tutorialBubble.objectMarker.gameObject.SetActive(false);
        // The linear branch runs only when the current linear entry has been shown; every other
        // read is handled as a non-linear one.
        if (index < tutorial.Length && tutorial[index].displayed)
        {
            // The prompt runs when the message is dismissed, not when it appears.
            switch (tutorial[index].prompt)
            {
                case TutorialPrompt.BaseInstantiation:
                    GameController.controller.InstantiateBuildingsAndChangeTime();
                    break;
                case TutorialPrompt.ResourceBarShow:
                    MenuController.controller.ShowResourceBar(true);
                    break;
                case TutorialPrompt.ResourceBarHide:
                    MenuController.controller.ShowResourceBar(false);
                    break;
                default:
                    break;
            }

            index++;
            // A next entry marked followUp is shown at once with its own trigger value, so the
            // trigger check passes; otherwise the bubble closes and input returns.
            if (index < tutorial.Length && tutorial[index].followUp)
            {
                ShowTutorialMessage(tutorial[index].triggerValue, followUp: true);
            }
            else
            {
                HideTutorialBubble();
            }
        }
        else
        {
            // Copied first because ShowNonLinearTutorialMessage overwrites the field.
            NonLinearTutorialType latestTutorialType = latestNonLinearTutorialType;
            if (latestTutorialType == NonLinearTutorialType.EventBased)
            {
                // After an event-based message, monster spawning resumes whatever comes next.
                GameController.controller.ResumeMonsterSpawning();
            }

            // Uses the default trigger value 0, so only a next message whose triggerValue is 0 can
            // follow straight away in the same chain.
            if (!ShowNonLinearTutorialMessage(latestNonLinearTutorialType))
            {
                /* Show Monster based */
                if (latestTutorialType == NonLinearTutorialType.LevelBased && ShowNonLinearTutorialMessage(NonLinearTutorialType.MonsterBased, GameController.controller.GetDayNumber()))
                {
                    /* monster based follow this - no need to do anything */
                }
                else
                {
                    // With nothing left to show, the resource bar is created, building selection
                    // resumes and the bubble closes.
                    GameController.controller.InstantiateResourceBar();
                    MenuController.controller.ResumeBuildingOrBuildspotSelection();
                    HideTutorialBubble();
                }
            }
        }
    }

    public void LoadTutorial(TutorialData data)
    {
        // With null data, index and every flag keep their inspector values.
        if (data != null)
        {
            index = data.index;
            for (int i = 0; i < tutorial.Length; i++)
            {
                // Saved arrays are read at the same positions, so they must be at least as long as
                // the current tutorial arrays.
                tutorial[i].displayed = data.incrementalTutorialStatus[i];
            }
            for (int i = 0; i < nonLinearTutorial.Length; i++)
            {
                for (int j = 0; j < nonLinearTutorial[i].messages.Length; j++)
                {
                    nonLinearTutorial[i].messages[j].displayed = data.nonLinearTutorialStatus[i][j];
                }
            }
        }
    }

    public TutorialData GetTutorialData()
    {
        TutorialData data = new TutorialData(index, tutorial.Length, nonLinearTutorial);

        for (int i = 0; i < tutorial.Length; i++)
        {
            data.incrementalTutorialStatus[i] = tutorial[i].displayed;
        }
        for (int i = 0; i < nonLinearTutorial.Length; i++)
        {
            for (int j = 0; j < nonLinearTutorial[i].messages.Length; j++)
            {
                data.nonLinearTutorialStatus[i][j] = nonLinearTutorial[i].messages[j].displayed;
            }
        }

        return data;
    }

    public void DeleteTutorialBubble()
    {
        if (tutorialBubble != null)
            Destroy(tutorialBubble.gameObject);
    }


    /* *** PRIVATE METHODS *** */
    private void HideTutorialBubble()
    {
        InitializeTutorialBubbleIfNotInitialized();
        tutorialBubble.Show(false);
        // Restores the input that ShowTutorialBubble disabled.
        GameController.controller.EnableInput(true);
        CanvasController.controller.ShowInformationNode(true);
    }

    private void ShowTutorialBubble(TutorialMessage tutorialMessage)
    {
        InitializeTutorialBubbleIfNotInitialized();
        GameController.controller.EnableInput(false);
        tutorialBubble.ShowTutorialMessage(tutorialMessage.message, tutorialMessage.location);
        // Set on showing, so a message counts as displayed even if it is never dismissed.
        tutorialMessage.displayed = true;
    }

    private IEnumerator ShowTutorialBubbleWithDelay(TutorialMessage tutorialMessage)
    {
        InitializeTutorialBubbleIfNotInitialized();
        // The bubble is already placed but stays hidden during the wait.
        tutorialBubble.Show(false);
        yield return new WaitForSeconds(tutorialMessage.delay);
        ShowTutorialBubble(tutorialMessage);
    }

    private void HandleFocusSetup(FocusSetup focusSetup)
    {
        InitializeTutorialBubbleIfNotInitialized();

        // With a focusObject name, the object is looked up by name; if none is found, the bubble
        // is not placed and the camera does not move. Without a name, focusPosition is used as a
        // world position and no marker is shown.
        if (!string.IsNullOrEmpty(focusSetup.focusObject))
        {
            GameObject focusTarget = GameObject.Find(focusSetup.focusObject);
            if (focusTarget != null)
            {
                // The bubble goes to the target plus bubbleOffset, and the camera pans to the
                // target plus focusPosition.
                Vector3 focusObjectWorldPos = focusTarget.transform.position;

                /* Setup object indicator */
                if (focusSetup.showObjectIndicator)
                {
                    tutorialBubble.objectMarker.gameObject.SetActive(true);
                    Vector2 objectCanvasPos = CanvasController.controller.WorldToCanvasPoint(focusObjectWorldPos);
                    // Only the marker's x follows the target's canvas position; its y stays where
                    // it was.
                    tutorialBubble.objectMarker.position = new Vector2(objectCanvasPos.x, 
                        tutorialBubble.objectMarker.position.y);
                }

                /* Display screen */
                CanvasController.controller.AddChildToCanvasWorldCenter(tutorialBubble.gameObject,
                focusObjectWorldPos + focusSetup.bubbleOffset, true);

                /* Focus camera */
                cameraController.PanCameraToPosition(focusObjectWorldPos + focusSetup.focusPosition, false, focusSetup.focusSpeedMultiplier);
            }

        }
        else
        {
            /* Show without the objectMarker */
            CanvasController.controller.AddChild(tutorialBubble.gameObject, true);

            /* Show without specific object focus on screen */
            cameraController.PanCameraToPosition(focusSetup.focusPosition, false, focusSetup.focusSpeedMultiplier);
        }
    }

    private void InitializeTutorialBubbleIfNotInitialized()
    {
        if (tutorialBubble == null)
        {
            // A fresh bubble starts with its marker hidden.
            tutorialBubble = Instantiate(tutorialTextHandlerPrefab, CanvasController.controller.gameObject.transform);
            tutorialBubble.objectMarker.gameObject.SetActive(false);
        }
    }
}


/// <summary>
/// One non-linear chain; its index in nonLinearTutorial is the int value of its
/// NonLinearTutorialType.
/// </summary>
[Serializable]
public class TutorialMessageChain
{
    public string title;
    public TutorialMessage[] messages;
}

[Serializable]
public class TutorialMessage
{
    public string title;
    public string message;
    public TutorialLocation location;
    public TutorialPrompt prompt;
    public FocusSetup focusSetup;
    public bool followUp;
    /// <summary>
    /// Serves as saved progress; LoadTutorial and GetTutorialData copy it.
    /// </summary>
    public bool displayed;
    /// <summary>
    /// Linear entries show only on an exact match, while non-linear ones show once the given value
    /// reaches this one; a negative value keeps a non-linear message from showing.
    /// </summary>
    public int triggerValue;
    public float delay;
}

[Serializable]
public class FocusSetup
{
    /// <summary>
    /// When false, ShowTutorialMessage places the bubble without moving the camera.
    /// </summary>
    public bool enabled;
    public bool showObjectIndicator;
    public float focusSpeedMultiplier;
    public string focusObject;
    /// <summary>
    /// An offset from the focus object when focusObject is set; otherwise a world position for the
    /// camera.
    /// </summary>
    public Vector3 focusPosition;
    public Vector3 bubbleOffset;
}
