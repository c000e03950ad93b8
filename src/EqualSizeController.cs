/*
 * Once, at the end of the first frame, copies the reference object's width and height onto this
 * RectTransform and then removes this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EqualSizeController : MonoBehaviour
{   
    public RectTransform referenceObject;

    private void Start()
    {
        StartCoroutine(SetSize());
    }

    public IEnumerator SetSize()
    {
        yield return new WaitForEndOfFrame();

		GetComponent<RectTransform>().sizeDelta = new Vector2(referenceObject.rect.width, referenceObject.rect.height);
		
        Destroy(this);
    }
}
