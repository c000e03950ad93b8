/*
 * Displays a tutorial message box whose text animates in letter by letter, each letter fading in
 * while it hops up and settles, and then fades in a click indicator. A press and release on the
 * box while it is clickable does one of two things. During the animation it shows the whole text
 * at once; after the animation it hides the indicator, stops taking clicks and reports the message
 * as read. showTextRoutine being null or not is what separates the two cases.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using TMPro;

[RequireComponent(typeof(RectTransform))]
public class TutorialTextHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {


    [Header("Components")]
    public TextMeshProUGUI text;
    public CanvasGroup clickIndicator;
    public RectTransform objectMarker;

    [Header("Text Animation Variables")]
    public float jumpDuration;
    /// <summary>
    /// Starting point on each letter's jump curve; for example, 0.5 starts the letter at the top of
    /// its hop.
    /// </summary>
    public float jumpStartOffset;
    public float fadeDuration;
    /// <summary>
    /// The peak height of a letter's hop, reached where sin(tJump·π) equals 1.
    /// </summary>
    public float characterJumpMultiplier;

    [Header("Click Indicator Animation Variables")]
    public float imageFadeSpeed;


    public float fadeSpeed = 1;
    public float jumpSpeed = 1;



    private Coroutine showTextRoutine;

    private RectTransform rectTransform;

    /// <summary>
    /// clickable accepts input only while a message is up, and selected makes a release count only
    /// after a press on this object.
    /// </summary>
    private bool clickable;
    private bool selected;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();     
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (clickable)
        {
            selected = true;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (clickable && selected)
        {
            selected = false;
            if (showTextRoutine != null)
            {
                // Stopping the loop midway can leave a letter raised; InstantlyShowText rebuilds
                // the mesh and sets the colour opaque, which restores every letter.
                StopCoroutine(showTextRoutine);
                showTextRoutine = null;
                InstantlyShowText();
            }
            else
            {
                clickable = false;
                SetIndicatorAlpha(0);

                // The text is already fully shown, so this click finishes the message.
                StatisticsController.controller.tutorial.TutorialMessageRead();
            }
        }

    }

	public void ShowTutorialMessage(string message, TutorialLocation location)
    {
        // Show stops any previous animation before the new message starts.
        Show(true);
        Align(location);

        text.text = message;
        showTextRoutine = StartCoroutine(ShowText());

        clickable = true;
    }


	public void Show(bool show)
    {
        if (showTextRoutine != null)
            StopCoroutine(showTextRoutine);
        gameObject.SetActive(show);
    }

    void Align(TutorialLocation location)
    {
        // The defaults for any other location are vertically centred with no offset.
        float yAnchor = 0.5f;
        float yOffset = 0;

        switch(location)
        {
            case (TutorialLocation.Bottom):
                // Bottom pins the box's bottom edge to the parent's bottom, raised 25 units; Top
                // mirrors this at the top, 25 units down.
                yAnchor = 0;
                yOffset = 25;
                break;
            // Below and Above only set the anchor and pivot, keeping the current vertical
            // position.
            case (TutorialLocation.Below):
                yAnchor = 1;
                break;
            case (TutorialLocation.Top):
                yAnchor = 1;
                yOffset = -25;
                break;
            case (TutorialLocation.Above):
                yAnchor = 0;
                break;
            default:
                break;
        }

        rectTransform.anchorMin = new Vector2(rectTransform.anchorMin.x, yAnchor);
        rectTransform.anchorMax = new Vector2(rectTransform.anchorMax.x, yAnchor);
        // The anchors and pivot move together, so the box's edge lines up with the chosen parent
        // edge.
        rectTransform.pivot = new Vector2(rectTransform.pivot.x, yAnchor);

        if (location != TutorialLocation.Above && location != TutorialLocation.Below)
        {
            rectTransform.anchoredPosition = new Vector3(rectTransform.anchoredPosition.x, yOffset);
        }
    }

    IEnumerator ShowText()
    {
        

        // The whole text starts transparent; the letters gain alpha one at a time through their
        // vertex colours.
        text.color = new Color(1, 1, 1, 0);

        //Force mesh update must be invoke befor update because jump affects the mesh
        text.ForceMeshUpdate();

        TMP_TextInfo textInfo = text.textInfo;

        yield return new WaitForEndOfFrame();

        AudioHandler.handler.PlayTutorialTextSound(true);

        for (int i = 0; i < textInfo.characterCount; i++)
        {
            if(textInfo.characterInfo[i].isVisible)
            {
                int materialIndex = textInfo.characterInfo[i].materialReferenceIndex;

                Color32[] newVertexColors = textInfo.meshInfo[materialIndex].colors32;

                Vector3[] vertices = textInfo.meshInfo[materialIndex].vertices;

                // The four corner positions of the letter's quad are saved so it can be put back
                // after its hop.
                Vector3[] originalVerticesPositions = new Vector3[4];

                int vertexIndex = textInfo.characterInfo[i].vertexIndex;

                System.Array.Copy(vertices, vertexIndex, originalVerticesPositions, 0, 4);

                float tJump = jumpStartOffset;
                float tFade = 0;

                while (tJump < 1)
                {
                    // Each step is capped at 1, so one long frame advances the jump by no more
                    // than a full hop.
                    tJump += (Time.deltaTime / jumpDuration) < 1 ? (Time.deltaTime / jumpDuration) : 1;
                    // tFade is clamped to 1, so with a fadeDuration shorter than the jump the
                    // letter is opaque before it lands.
                    tFade = (tFade + (Time.deltaTime / fadeDuration)) < 1 ? (tFade + (Time.deltaTime / fadeDuration)) : 1;

                    byte alpha = (byte)Mathf.Clamp((int)(tFade * 255), 0, 255);
                    // The height follows half a sine wave, 0 at tJump 0, peaking at 0.5 and
                    // falling toward 0 at 1; for example, multiplier 10 at tJump 0.25 gives about
                    // 7.07.
                    float offset = characterJumpMultiplier * Mathf.Sin(tJump * Mathf.PI);

                    Vector3 verticesOffset = new Vector2(0, offset);

                    newVertexColors[vertexIndex + 0].a = alpha;
                    newVertexColors[vertexIndex + 1].a = alpha;
                    newVertexColors[vertexIndex + 2].a = alpha;
                    newVertexColors[vertexIndex + 3].a = alpha;

                    vertices[vertexIndex + 0] = originalVerticesPositions[0] + verticesOffset;
                    vertices[vertexIndex + 1] = originalVerticesPositions[1] + verticesOffset;
                    vertices[vertexIndex + 2] = originalVerticesPositions[2] + verticesOffset;
                    vertices[vertexIndex + 3] = originalVerticesPositions[3] + verticesOffset;

                    

                    // Pushes the edited colours and positions to the mesh each frame.
                    text.UpdateVertexData();

                    yield return null;
                }               

                // The letter is restored to its exact original place, since the loop ends with
                // tJump past 1 rather than at it.
                vertices[vertexIndex + 0] = originalVerticesPositions[0];
                vertices[vertexIndex + 1] = originalVerticesPositions[1];
                vertices[vertexIndex + 2] = originalVerticesPositions[2];
                vertices[vertexIndex + 3] = originalVerticesPositions[3];

                text.UpdateVertexData();
            }
        }

        AudioHandler.handler.PlayTutorialTextSound(false);

        float t = 0;

        while(t < 1)
        {
            SetIndicatorAlpha(t);
            yield return null;
            t += Time.deltaTime / imageFadeSpeed;
        }

        SetIndicatorAlpha(1);

        // Clearing the handle marks the animation finished, so the next click reports the message
        // as read.
        showTextRoutine = null;
    }

    void InstantlyShowText()
    {
        AudioHandler.handler.PlayTutorialTextSound(false);



        text.ForceMeshUpdate();
        // Opaque white reveals every letter, including those not yet animated.
        text.color = Color.white;


        //Show the click indicator

        SetIndicatorAlpha(1);
    }



    void SetIndicatorAlpha(float alpha)
    {
        clickIndicator.alpha = alpha;
    }
}
