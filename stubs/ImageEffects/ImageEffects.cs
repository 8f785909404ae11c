// Stand-in for the standard-assets image effects (ImageEffectBase, ImageEffects): the effect's
// material, and RenderDistortion setting angle, center and radius on it before the blit. Nothing is
// drawn (Graphics.Blit only records).
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
	public Shader shader;
	Material _material;
	protected Material material
	{
		get
		{
			if (_material == null) _material = new Material(shader) { name = GetType().Name };
			return _material;
		}
	}
	/// <summary>Host side: the material the effect draws with.</summary>
	public Material EffectMaterial { get { return material; } }
}

public static class ImageEffects
{
	public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius)
	{
		material.SetFloat("_Angle", angle * Mathf.Deg2Rad);
		material.SetVector("_CenterRadius", new Vector4(center.x, center.y, radius.x, radius.y));
		Graphics.Blit(source, destination, material);
	}
}
