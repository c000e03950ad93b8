/*
 * Fades a renderer's material alpha in, pulses it between minAlpha and maxAlpha while shown, and
 * fades it out until the object is deactivated. Show(true) starts a fast fade-in that hands over
 * to the pulse once alpha passes maxAlpha. Show(false) clears both flags, which sends Update into
 * the fade-out branch.
 */
using UnityEngine;

public class AlphaOverTime : MonoBehaviour{

	public float minAlpha;
	public float maxAlpha;
	public float alphaChangeSpeed;
	public bool shown;

	private bool appearing;
	private Material material;

	private int alphaChangeDirection;

	void Awake(){
		material = transform.GetComponent<Renderer>().material;
		alphaChangeDirection = 1;
	}

	void Update(){
		if(shown){
			float newAlpha = material.color.a + alphaChangeDirection*alphaChangeSpeed*Time.deltaTime;
			if(newAlpha > maxAlpha){
				newAlpha = maxAlpha;
				alphaChangeDirection = -1;
			}
			else if(newAlpha < minAlpha){
				newAlpha = minAlpha;
				alphaChangeDirection = 1;
			}

			SetAlpha(newAlpha);
		}
		else if(appearing){
			// The fade-in runs four times faster than the pulse, and once it passes maxAlpha the
			// pulse starts heading down.
			float newAlpha = material.color.a + 4f*alphaChangeSpeed*Time.deltaTime;
			SetAlpha(newAlpha);
			if(newAlpha > maxAlpha){
				appearing = false;
				shown = true;
				alphaChangeDirection = -1;
			}
		}
		else{
			float newAlpha = material.color.a - 4f*alphaChangeSpeed*Time.deltaTime;
			SetAlpha(newAlpha);
			if(newAlpha < 0f){
				gameObject.SetActive(false);
			}
		}
	}

	public void Show(bool show){
		if(show){
			appearing = true;
		}
		else{
			appearing = false;
			shown = false;
		}
	}

	void SetAlpha(float alpha){
		Color newMaterialColor = new Color(material.color.r, material.color.g, material.color.b, alpha);
		material.color = newMaterialColor;
	}
}
