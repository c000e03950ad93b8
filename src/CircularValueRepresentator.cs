/*
 * Shows an integer against a maximum as text plus an Image fill amount, with colours read from
 * PrefabController.controller and an icon that pulses to mark changes. There are two modes. The
 * plain mode shows the value, coloured positive when full and negative when zero. The inverted
 * mode shows what is left to the maximum, with those colours swapped. UpdateAnimated and
 * UpdateMaxAnimated first stop any running animation, then start a coroutine if the object is
 * active in the hierarchy, or set the final state at once if it is not. The coroutines share
 * updateRoutine and scaleRoutine, which StopCurrentUpdateAnimation uses to cancel them.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CircularValueRepresentator : MonoBehaviour
{
    [Header("Text and Value Bar")]
    public TextMeshProUGUI valueText;
    public Image valueBar;
    public Image icon;

    [Header("Animation Variables")]
    public float animationDuration;
    public float secondAnimationDuration;
    /// <summary>
    /// Scale the icon reaches at the peak of each pulse before it returns to (1,1,1).
    /// </summary>
    public Vector3 maxScale;
    /// <summary>
    /// Length of a whole pulse; growing and shrinking each take half of it.
    /// </summary>
    public float resizeDuration;

    #region Private Variables

    private Coroutine updateRoutine;
    private Coroutine scaleRoutine;
    #endregion

    #region Unity Functions

    // Awake is called when the script instance is being loaded
    void Awake()
    {
        // Falls back to an Image on the same object when no bar is assigned.
        if (valueBar == null)
        {
            valueBar = GetComponent<Image>();
        }
    }
    #endregion

    #region Public Functions

    public void Represent(int value, int max)
    {
        valueText.text = value.ToString();
        UpdateValueBar(value, max);
    }

    public void RepresentInversed(int value, int max)
    {
        // Shows the remainder. A value of 3 with max 10 gives the text "7" and a fill of 0.7.
        int newValue = max - value;
        valueText.text = newValue.ToString();
        // A full value means nothing remains, shown as negative. A value of zero means everything
        // remains, shown as positive. With max 0 and value 0, the first test wins.
        if(value == max)
        {
            valueText.color = PrefabController.controller.negativeValueColor;
        }
        else if (value == 0)
        {
            valueText.color = PrefabController.controller.positiveValueColor;
        }
        else
        {
            valueText.color = PrefabController.controller.neutralValueColor;
        }
        UpdateValueBar(newValue, max);
    }

    public void RepresentWithColor(int value, int max)
    {
        Represent(value, max);
        // Colours are the reverse of RepresentInversed: full is positive and empty is negative.
        if(value == max)
        {
            valueText.color = PrefabController.controller.positiveValueColor;
        }
        else if (value == 0)
        {
            valueText.color = PrefabController.controller.negativeValueColor;
        }
        else
        {
            valueText.color = PrefabController.controller.neutralValueColor;
        }
    }

    public void UpdateValueBar(int value, int max)
    {
        // The cast happens before the division, so 3 of 10 gives 0.3 rather than integer 0.
        valueBar.fillAmount = (float)value/max;
    }

    public void UpdateValueBar(float value, float max)
    {
        valueBar.fillAmount = value / max;
    }

    public void UpdateText(string text)
    {
        valueText.text = text;
    }

    public void UpdateText(int text)
    {
        valueText.text = text.ToString();
    }

    public void UpdateText(float text)
    {
        // "F0" rounds to a whole number, so an animated value such as 7.6 shows as "8".
        valueText.text = text.ToString("F0");
    }

    public void UpdateValueBar(float progress)
    {
        valueBar.fillAmount = progress;
    }

    /// <summary>
    /// Only the coroutines are stopped. The icon keeps whatever scale it had mid-pulse, which is
    /// why UpdateMaxAnimated resets it afterwards.
    /// </summary>
    public void StopCurrentUpdateAnimation()
    {
        if (updateRoutine != null)
        {
            StopCoroutine(updateRoutine);
            updateRoutine = null;
        }

        if (scaleRoutine != null)
        {
            StopCoroutine(scaleRoutine);
            scaleRoutine = null;
        }
    }

    public void UpdateMaxAnimated(bool representMaxAsText, int currentValue, int currentMax, int oldMax)
    {
        StopCurrentUpdateAnimation();
        icon.transform.localScale = Vector3.one;

        // Coroutines cannot start on an object that is inactive in the hierarchy, so in that case
        // the final state is set directly.
        if (gameObject.activeInHierarchy)
        {
            updateRoutine = StartCoroutine(UpdateMaxCoroutine(representMaxAsText, currentValue, currentMax, oldMax));
        }
        else
        {
            if (representMaxAsText)
            {
                RepresentInversed(currentValue, currentMax);
            }
            else
            {
                RepresentWithColor(currentValue, currentMax);
            }
        }
    }

    public void UpdateAnimated(bool representMaxAsText, int currentValue, int newValue, int maxValue)
    {
        StopCurrentUpdateAnimation();

        if (gameObject.activeInHierarchy)
        {
            updateRoutine = StartCoroutine(UpdateCoroutine(representMaxAsText, currentValue, newValue, maxValue));
        }
        else
        {
            if (representMaxAsText)
            {
                RepresentInversed(newValue, maxValue);
            }
            else
            {
                RepresentWithColor(newValue, maxValue);
            }
        }
    }

    public IEnumerator UpdateCoroutine(bool representMaxAsText, int currentValue, int newValue, int maxValue)
    {
        if (representMaxAsText)
        {
            // In inverted mode the bar animates the remainder. For example, with max 10 and the
            // value going from 3 to 5, the fill goes from 0.7 down to 0.5 while the text still
            // shows 7.
            float currentValueFloat = maxValue - currentValue;
            float newValueFloat = maxValue - newValue;

            

            for (float t=0; t<1; t += Time.deltaTime / animationDuration )
            {
                var progressValue = Mathf.Lerp(currentValueFloat, newValueFloat, t);
                UpdateValueBar(progressValue, maxValue);
                yield return null;
            }

            var currentScale = icon.transform.localScale;
            var defaultScale = Vector3.one;

            for (float t = 0; t < 1; t += Time.deltaTime / (resizeDuration*0.5f))
            {
                icon.transform.localScale = Vector3.Lerp(currentScale, maxScale, t);
                yield return null;
            }
            icon.transform.localScale = maxScale;

            // The text, colour and exact fill are updated at the peak of the pulse, once the icon
            // has reached maxScale.
            RepresentInversed(newValue, maxValue);
            for (float t = 0; t < 1; t += Time.deltaTime / (resizeDuration * 0.5f))
            {
                icon.transform.localScale = Vector3.Lerp(maxScale, defaultScale, t);
                yield return null;
            }
            icon.transform.localScale = defaultScale;
        }
        else
        {
            // The text turns neutral during the count only if the value actually changes.
            ResetColored(currentValue, newValue);
            var maxValueFloat = (float)maxValue;
            var currentValueFloat = (float)currentValue;
            var newValueFloat = (float)newValue;

            // Starts the pulse so that it is centered in the fill animation, as a fraction of it
            // to compare with t, which runs 0 to 1.
            var scaleRoutineStart = (secondAnimationDuration - resizeDuration) * 0.5f / secondAnimationDuration;
            // Example for scaleRoutineStart: secondAnimationDuration 2 and resizeDuration 0.5 give
            // (1.5 × 0.5) / 2 = 0.375, so the pulse runs from 0.75 s to 1.25 s around the 1 s
            // midpoint. If resizeDuration is longer than the fill, the start is negative and the
            // pulse begins on the first frame.
            for (float t = 0; t < 1; t += Time.deltaTime / secondAnimationDuration)
            {
                var progressValue = Mathf.Lerp(currentValueFloat, newValueFloat, t);
                UpdateText(progressValue);
                UpdateValueBar(progressValue, maxValueFloat);
                // The null check starts the pulse once per run, on the first frame past the start
                // fraction.
                if(t> scaleRoutineStart && scaleRoutine == null)
                {
                    scaleRoutine = StartCoroutine(ScaleRoutine());
                }
                yield return null;
            }
            UpdateText(newValue);
            RepresentWithColor(newValue, maxValue);
            // Clears the pulse handle so that the next run's null check can start a new pulse.
            scaleRoutine = null;
        }
    }

    public IEnumerator UpdateMaxCoroutine (bool representMaxAsText, int currentValue, int currentMax, int oldMax)
    {
        // In plain mode the text and colour are final from the start, and the pulse plays while
        // the bar moves.
        if (!representMaxAsText)
        {
            RepresentWithColor(currentValue, currentMax);
            scaleRoutine = StartCoroutine(ScaleRoutine());
        }

        var currentMaxFloat = (float)currentMax;
        var oldMaxFloat = (float)oldMax;
        var currentValueFloat = (float)currentValue;

        // Animates the maximum from oldMax to currentMax over twice animationDuration. Inverted
        // mode keeps the used amount fixed: a value of 4 with max going from 10 to 20 fills 6/10,
        // then 16/20. Plain mode keeps the value fixed: 4/10, then 4/20.
        for (float t = 0; t < 1; t += Time.deltaTime / (2*animationDuration))
        {
            var progressValue = Mathf.Lerp(oldMaxFloat, currentMaxFloat, t);
            var current = representMaxAsText ? progressValue - currentValueFloat : currentValueFloat;
            UpdateValueBar(current, progressValue);
            yield return null;
        }


       
        if (representMaxAsText)
        {
            // Sets the exact final fill, because the loop ends before t reaches 1.
            UpdateValueBar(currentMax - currentValue, currentMax);
            var currentScale = icon.transform.localScale;
            var defaultScale = Vector3.one;



            for (float t = 0; t < 1; t += Time.deltaTime / (resizeDuration * 0.5f))
            {
                icon.transform.localScale = Vector3.Lerp(currentScale, maxScale, t);
                yield return null;
            }
            icon.transform.localScale = maxScale;

            // As in UpdateCoroutine, the text and colour change at the peak of the pulse.
            RepresentInversed(currentValue, currentMax);
            for (float t = 0; t < 1; t += Time.deltaTime / (resizeDuration * 0.5f))
            {
                icon.transform.localScale = Vector3.Lerp(maxScale, defaultScale, t);
                yield return null;
            }
            icon.transform.localScale = defaultScale;
        }

        else
        {
            UpdateValueBar(currentValue, currentMax);
        }

        
    }

    public IEnumerator ScaleRoutine()
    {
        // Grows from the current scale, so a pulse started partway through another one carries on
        // from there instead of jumping.
        var currentScale = icon.transform.localScale;
        var defaultScale = Vector3.one;

        for (float t = 0; t < 1; t += Time.deltaTime / (resizeDuration * 0.5f))
        {
            icon.transform.localScale = Vector3.Lerp(currentScale, maxScale, t);
            yield return null;
        }
        for (float t = 0; t < 1; t += Time.deltaTime / (resizeDuration * 0.5f))
        {
            icon.transform.localScale = Vector3.Lerp(maxScale, defaultScale, t);
            yield return null;
        }
        icon.transform.localScale = defaultScale;
    }

    #endregion
    #region Private Functions

    private void ResetColored(int oldValue, int newValue)
    {
        if(oldValue != newValue)
        {
            valueText.color = PrefabController.controller.neutralValueColor;
        }
    }
    #endregion
}
