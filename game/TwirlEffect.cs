using UnityEngine;

/// <summary>
///     Twirl
///     http://www.geeks3d.com/20110405/fbo-3-render-to-texture-glsl-aero-glass-distortion-effect-opengl-glsl-tutorials/4/
/// </summary>
[AddComponentMenu("Image Effects/Twirl")]
[ExecuteInEditMode]
public class TwirlEffect : ImageEffectBase
{
    public Vector2 radius = new Vector2(0.3F, 0.3F);
    public float angle = 50;
    public Vector2 center = new Vector2(0.5F, 0.5F);

    // Called by the camera to apply the image effect
    void OnRenderImage (RenderTexture source, RenderTexture destination) {
        // Twirl and Vortex make the same call; only the material and the default radius differ.
        ImageEffects.RenderDistortion (material, source, destination, angle, center, radius);
    }
}
