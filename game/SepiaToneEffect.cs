using UnityEngine;

/// <summary>
///     Sepia Tone
///     http://en.wikipedia.org/wiki/Sepia_%28color%29
/// </summary>
[AddComponentMenu("Image Effects/Sepia Tone")]
[ExecuteInEditMode]
public class SepiaToneEffect : ImageEffectBase
{
    // Called by the camera to apply the image effect
    void OnRenderImage (RenderTexture source, RenderTexture destination) {
        // Copies source into destination through the effect material in one full-screen pass.
        Graphics.Blit( source, destination, material);
    }
}
