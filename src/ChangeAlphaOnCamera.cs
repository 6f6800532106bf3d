/*
 * Camera image effect. OnRenderImage draws the rendered frame through a material built from
 * curShader, setting _AlphaAmount to alphaAmount times fixedFactor. FadeOut and FadeIn tween
 * alphaAmount to 0 or 1 over d seconds with an eased curve.
 */
using UnityEngine;

public class ChangeAlphaOnCamera : MonoBehaviour
{
    public Shader curShader;

    public float fixedFactor;

    private Material curMaterial;

    public float alphaAmount
    {
        get;
        set;
    }

    /// <summary>
    /// Created once on first use; HideAndDontSave keeps it out of the hierarchy and out of saved
    /// scenes.
    /// </summary>
    private Material material
    {
        get
        {
            if (curMaterial == null)
            {
                curMaterial = new Material(curShader);
                curMaterial.hideFlags = HideFlags.HideAndDontSave;
            }
            return curMaterial;
        }
    }

    /// <summary>
    /// The tweens find the property by its name, so renaming alphaAmount breaks both fades.
    /// </summary>
    private GoTweenConfig fadeOut = new GoTweenConfig().floatProp("alphaAmount", 0f).setEaseType(GoEaseType.QuadInOut);
    private GoTweenConfig fadeIn = new GoTweenConfig().floatProp("alphaAmount", 1f).setEaseType(GoEaseType.QuadInOut);

    private void Start()
    {
        alphaAmount = 1f;
    }

    private void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
    {
        material.SetFloat("_AlphaAmount", alphaAmount * fixedFactor);
        Graphics.Blit(sourceTexture, destTexture, material);
    }

    public void FadeOut(float d)
    {
        Go.to(this, d, fadeOut);
    }

    public void FadeIn(float d)
    {
        Go.to(this, d, fadeIn);
    }
}
