using UnityEngine;

/// <summary>
///     Vortex
///     http://en.wikipedia.org/wiki/Vortex
/// </summary>
[AddComponentMenu("Image Effects/Vortex")]
[ExecuteInEditMode]
public class VortexEffect : ImageEffectBase
{
    /// <summary>
    /// The default radius is 0.4, wider than the Twirl default of 0.3.
    /// </summary>
    public Vector2 radius = new Vector2(0.4F, 0.4F);
    public float angle = 50;
    public Vector2 center = new Vector2(0.5F, 0.5F);

    // Called by the camera to apply the image effect
    void OnRenderImage (RenderTexture source, RenderTexture destination) {
        ImageEffects.RenderDistortion(material, source, destination, angle, center, radius);
    }
}
