/*
 * Places a set of UI images around a circle and turns the ring so a picked image moves to the top.
 * Awake spreads the images evenly over a full circle and measures the ring's width.
 * CalculateOffset switches between a full circle at base radius and a mirrored, shifted half
 * circle at a larger radius, and sets the angle range that Rotate wraps within. SelectImage starts
 * Rotate, which eases the angles in subImageAngles over rotationDuration; the layout methods
 * rewrite that same array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CircularPopulater : MonoBehaviour
{
	public float radius;
	public float offsetAngleDegrees;
	public float rotationDuration;
	public float radiusMultiplier;
	public Image[] subImages;

	private float[] subImageAngles;
	private float width;
	private float subElementWidth;
	private GameObject selectedImage;
	private float currentMaxAngle;
	private float currentMinAngle;
	private float currentOffset;
	private float currentRadius;
	private bool full;
	private CanvasGroup canvasGroup;
	private Coroutine rotateRoutine;

    private void Awake()
    {
		subElementWidth = subImages[0].GetComponent<RectTransform>().rect.width;
		canvasGroup = GetComponent<CanvasGroup>();

		SetSubImagePositions();
	}

    public void SelectImage(Image image)
	{
		// get the parent
		GameObject subImage = image.transform.parent.gameObject;

		if(selectedImage == subImage)
		{
			selectedImage = null;
		}
		else
		{
			selectedImage = subImage;

			// A running rotation is stopped, so the new one turns from where the ring stands.
			if(rotateRoutine != null)
			{
				StopCoroutine(rotateRoutine);
			}
			rotateRoutine = StartCoroutine(Rotate(subImage));
		}
	}

	public float GetWidth()
	{
		return width + subElementWidth;
	}

	public void SetAlpha(float alpha)
	{
		canvasGroup.alpha = alpha;
	}

	public float GetCurrentRadius()
	{
		return currentRadius;
	}

	public void Hide()
	{
		selectedImage = null;

		transform.localPosition = Vector3.zero;
		transform.localScale = new Vector3(1, 1, 1);
	}

	public void CalculateOffset(float offset)
	{
		float offsetAbs = Mathf.Abs(offset);

		if(offsetAbs > 0)
		{
			transform.localScale = new Vector3(Mathf.Sign(offset), 1, 1);
			transform.localPosition = new Vector3(0.1f * -offset, 0, 0);

			// Angles from π to 2π have x = r·sin ≤ 0, so the images fill the local left half from
			// bottom to top; the negative x scale above mirrors them to the right.
			currentMinAngle = Mathf.PI;
			currentMaxAngle = Mathf.PI * 2;
			// Half the gap between neighbours, used by Rotate as its wrap margin: 4 images give a
			// gap of π/3 and a margin of π/6.
			currentOffset = ( currentMaxAngle - currentMinAngle ) / ( 2 * ( subImages.Length - 1 ) );

			currentRadius = radius * radiusMultiplier * subImages.Length;

			full = false;
		}
		else
		{
			transform.localScale = Vector3.one;
			transform.localPosition = Vector3.zero;

			currentMinAngle = Mathf.PI * 2;
			currentMaxAngle = 4 * Mathf.PI;
			currentOffset = 0;	

			full = true;

			currentRadius = radius;
		}

		UpdateSubImagePositions(full);
	}

	private void SetSubImagePositions()
	{
		subImageAngles = new float[subImages.Length];
		
		for(int i = 0; i < subImages.Length; i++)
		{
			float angle = ( (float) i / subImages.Length ) * ( 2 * Mathf.PI );

			subImageAngles[i] = angle;

			// Angle 0 is straight up and angles grow clockwise; 4 images at radius 100 give x = 0,
			// 100, 0, -100 and a width of 200 after doubling.
			float x = radius * Mathf.Sin(angle);

			if(Mathf.Abs(x) > width)
			{
				width = Mathf.Abs(x);
			}

			subImages[i].transform.localPosition = new Vector3(x, radius * Mathf.Cos(angle), 0);
		}

		width *= 2;
	}

	private void UpdateSubImagePositions(bool full)
	{
		// set positions
		int denominator = full ? subImages.Length : subImages.Length - 1;
		float delta = currentMaxAngle - currentMinAngle;

		for(int i = 0; i < subImages.Length; i++)
		{
			// Half mode divides by n - 1 so the end images sit on both ends of the arc; full mode
			// divides by n so the last image does not cover the first.
			float angle = currentMinAngle + ( (float) i / denominator ) * delta;

			subImageAngles[i] = angle;

			subImages[i].transform.localPosition = new Vector3(currentRadius * Mathf.Sin(angle), currentRadius * Mathf.Cos(angle), 0);
		}
	}
	
	private IEnumerator Rotate(GameObject image)
	{
		// figure out rotation
		// get angle
		float rotation = Vector3.Angle(image.transform.localPosition, Vector3.up) * Mathf.Deg2Rad;

		// correct direction onlly if full circle
		if(full)
		{
			// get the direction of the cross product
			float dir = Vector3.Cross(image.transform.localPosition, Vector3.up).z;

			// Cross(pos, up).z equals pos.x, so in full mode an image right of centre turns back
			// by a negative angle; otherwise the angle stays positive, taking an image at 4π/3 up
			// by 2π/3 to 2π.
			if(dir > 0)
			{
				rotation = -rotation;
			}
		}


		// rotate objects for rotationDuration
		float t = 0;

		while(t < 1)
		{
			// amount per frame
			float tDelta = ( Time.deltaTime / rotationDuration );
			t += tDelta;

			// overshoot correction
			if(t > 1)
			{
				// Trims the last step so the steps sum to 1 and the ring turns by exactly
				// rotation.
				tDelta -= ( t - 1 );
			}

			// calculate amount of rotation to apply
			float currentRotation = tDelta * rotation;

			// rotate all the child images

			for(int i = 0; i < subImages.Length; i++)
			{
				// update angle
				subImageAngles[i] += currentRotation;

				// keep object angle within range
				if(subImageAngles[i] > currentMaxAngle + currentOffset)
				{
					// The wrap range is n gaps wide, so a wrapped image keeps its spacing: 4
					// images in half mode span π + 2·π/6 = 4π/3.
					subImageAngles[i] = currentMinAngle - currentOffset + ( subImageAngles[i] - ( currentMaxAngle + currentOffset ) );
				}
				else if(subImageAngles[i] < currentMinAngle - currentOffset)
				{
					subImageAngles[i] = currentMaxAngle + currentOffset - ( ( currentMinAngle - currentOffset ) - subImageAngles[i]);
				}
				
				// perform the rotation
				subImages[i].transform.localPosition = new Vector3(currentRadius * Mathf.Sin(subImageAngles[i]), currentRadius * Mathf.Cos(subImageAngles[i]), 0);
			}

			yield return null;
		}

		yield break;
	}
}
