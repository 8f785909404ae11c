// Stand-in for the Echo FX shader-effect library (EchoGameObject, EchoFXEvent): the effect calls
// set the echo values on the object's material; nothing is drawn.
using UnityEngine;

public class EchoGameObject : MonoBehaviour
{
	public Transform cachedTransform { get { return transform; } }
	public virtual void Start() { }
	public virtual void ShieldHit(int ishieldhitid, Vector3 ishootdir, float iduration) { }
	public virtual void OnCollisionEnter(Collision col) { }
}

public static class EchoFXEvent
{
	public static void ShieldHit_echoShader(EchoGameObject ego, int hitId, Vector3 direction, float size, float strength, float duration)
	{
		Material m = ego.renderer != null ? ego.renderer.material : null;
		if (m == null) return;
		m.SetFloat("_echoHitId", hitId);
		m.SetVector("_echoHitDir" + hitId, new Vector4(direction.x, direction.y, direction.z, 0f));
		m.SetFloat("_echoHitSize", size);
		m.SetFloat("_echoHitStrength", strength);
		m.SetFloat("_echoDuration", duration);
	}

	public static void Random_echoUV(EchoGameObject ego, float duration)
	{
		Material m = ego.renderer != null ? ego.renderer.material : null;
		if (m != null) m.SetTextureOffset("_MainTex", new Vector2(Random.value, Random.value));
	}

	public static void ShieldDown_echoShader(EchoGameObject ego, float delay, float duration)
	{
		Material m = ego.renderer != null ? ego.renderer.material : null;
		if (m == null) return;
		m.SetFloat("_echoShieldDown", m.GetFloat("_echoShieldDown") + 1f);
		m.SetFloat("_echoDuration", duration);
	}
}
