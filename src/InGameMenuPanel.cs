/*
 * An in-game menu panel that wires its save and save-and-quit buttons in Awake and hides itself
 * after the base Start. On Show it reactivates and is centred on a world position through
 * CanvasController.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameMenuPanel : Panel
{
    [Header("Buttons")]
    public Button saveButton;
    public Button saveAndQuitButton;
    public Button soundButton;
    public Image soundButtonImage;

    private void Awake()
    {
        // buttons
        saveButton.onClick.AddListener(SaveButtonClicked);
        saveAndQuitButton.onClick.AddListener(() => { GameController.controller.QuitGame(false); } );
    }

    public override void Start()
    {
        base.Start();

        // Awake and Start only run on an active object, so the panel must start active and hides
        // itself here.
        gameObject.SetActive(false);
    }

	public override void Show(Vector3 worldPosition)
	{
        gameObject.SetActive(true);

        CanvasController.controller.UpdateChildCanvasWorldCenterPosition(
            gameObject,
            worldPosition
        );
	}

    // ---------------
    // Button Actions
    // ---------------

    private void SaveButtonClicked()
    {
        GameController.controller.Save(true);
        MenuController.controller.HidePanels();
    }
}
