/*
 * Extends PaperWithImage with two more images and shows or hides itself through the Animator's
 * "Show" bool. Hide also sets the scale to zero and the additional image's group alpha to zero at
 * once, before the animator transition.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class PaperWithImageAndAnimation : PaperWithImage
{
    public Image additionalImage;
    public CanvasGroup additionalImageCanvasGroup;

    public Image thirdImage;

    private Animator animator;

    #region Unity Functions

    // Awake is called when the script instance is being loaded
    private void Awake()
    {
        // RequireComponent guarantees the Animator exists. Show and Hide depend on this Awake
        // having run.
        animator = GetComponent<Animator>();
    }

    #endregion

    public void Show()
    {
        animator.SetBool("Show", true);
    }

    public void Hide()
    {
        transform.localScale = Vector3.zero;
        additionalImageCanvasGroup.alpha = 0;
        animator.SetBool("Show", false);
    }

    public void SetAdditionalImage(Sprite sprite)
    {
        additionalImage.sprite = sprite;
    }

    public void SetThirdImage(Sprite sprite)
    {
        thirdImage.sprite = sprite;
    }
}
