/*
 * Paints a four-corner gradient on the attached Image with a per-component material made on first
 * use. The corner colours are pushed on Awake and on every Update, in edit mode too, so inspector
 * edits show at once.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Image))]
public class GradientShaderController : MonoBehaviour
{
	private Material matRef;

	
	public Color colorTopLeft;

	public Color colorTopRight;

	public Color colorBottomLeft;

	public Color colorBottomRight;
	
	private void Awake()
	{
		SetMaterialProperties();
	}

	private void Update()
	{
		SetMaterialProperties();
	}

	private void OnDestroy()
	{
		// DestroyImmediate is used because this also runs in edit mode, where Destroy is not
		// allowed.
		if (matRef != null) DestroyImmediate(matRef);
	}

	void SetMaterialProperties() {

		if (matRef == null)
		{
			// Each component owns its own material, so Images do not share corner colours.
			matRef = new Material(Shader.Find("Custom/UI/ColorGradient/Gradient_3Color"));

			GetComponent<Image>().material = matRef;
		}

		matRef.SetColor("_ColorTopLeft", colorTopLeft);
		matRef.SetColor("_ColorTopRight", colorTopRight);
		matRef.SetColor("_ColorBottomLeft", colorBottomLeft);
		matRef.SetColor("_ColorBottomRight", colorBottomRight);
	}
}
