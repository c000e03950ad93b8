/*
 * Keeps one persistent instance that owns the sound and tutorial mute settings. LoadData reads
 * them from SaveDataHandler, wires the four menu buttons and applies both settings silently. After
 * that, each toggle flips a flag and reapplies it. Applying a setting updates both menus' button
 * icons; for sound it also sets the main volume, and muting the tutorial removes the current
 * bubble. GetSaveData returns the same settings object for saving.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour
{
    public static SettingsController controller;

    /* Buttons */
    public Button soundMuteButtonMainMenu;
    public Button soundMuteButtonInGameMenu;
    public Button tutorialMuteButtonMainMenu;
    public Button tutorialMuteButtonInGameMenu;

    /* Save data */
    SettingsData settings;

    /// <summary>
    /// The first instance survives scene loads and becomes the shared controller; any later copy
    /// destroys itself.
    /// </summary>
    private void Awake()
    {
        if (controller == null)
        {
            DontDestroyOnLoad(gameObject);
            controller = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Must run before the toggles or TutorialEnabled, since settings stays null until then; each
    /// call adds the button listeners again.
    /// </summary>
    public void LoadData()
    {
        settings = SaveDataHandler.handler.GetSettingsData();

        soundMuteButtonMainMenu.onClick.AddListener(ToggleSound);
        soundMuteButtonInGameMenu.onClick.AddListener(ToggleSound);
        tutorialMuteButtonMainMenu.onClick.AddListener(ToggleTutorial);
        tutorialMuteButtonInGameMenu.onClick.AddListener(ToggleTutorial);

        // Passing false applies the loaded state without playing the toggle sound.
        SetSound(false);
        SetTutorial(false);
    }

    public SettingsData GetSaveData()
    {
        return settings;
    }
    
    public void ToggleSound()
    {
        settings.soundMuted = !settings.soundMuted;
        SetSound();
    }

    public void ToggleTutorial()
    {
        settings.tutorialMuted = !settings.tutorialMuted;
        SetTutorial();
    }

    public bool TutorialEnabled()
    {
        return !settings.tutorialMuted;
    }

    /* PRIVATE METHODS */
    private void SetSound(bool playSound=true)
    {
        // The sound call receives true when the setting is now on, and runs before the icons and
        // volume change.
        if(playSound)
            AudioHandler.handler.PlayAddSettlerSound(!settings.soundMuted); // Play sound
        Sprite soundIcon = settings.soundMuted ? PrefabController.controller.iconSoundMute : PrefabController.controller.iconSound;
        soundMuteButtonMainMenu.image.sprite = soundIcon;
        soundMuteButtonInGameMenu.image.sprite = soundIcon;
        AudioHandler.handler.SetMainVolume(settings.soundMuted ? 0f : 1f);
    }

    private void SetTutorial(bool playSound = true)
    {
        if (playSound)
            AudioHandler.handler.PlayAddSettlerSound(!settings.tutorialMuted); // Play sound
        Sprite tutorialIcon = null;
        if (settings.tutorialMuted)
        {
            StatisticsController.controller.tutorial.DeleteTutorialBubble();
            tutorialIcon = PrefabController.controller.iconTutorialMute;
        }
        else
        {
            tutorialIcon = PrefabController.controller.iconTutorial;
        }
        tutorialMuteButtonMainMenu.image.sprite = tutorialIcon;
        tutorialMuteButtonInGameMenu.image.sprite = tutorialIcon;
    }
}
