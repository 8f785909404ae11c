// Replacement for the NGUI widgets the game uses (UIWidget, UILabel, UISprite, UISlider,
// UICheckbox, UIButton, UIInput, UICamera, SpringPosition, TweenAlpha), written for this project
// from its callers. Widgets hold their values; nothing is drawn.
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public float alpha { get { return color.a; } set { color.a = value; } }
	public Transform cachedTransform { get { return transform; } }
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
}

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);
	public OnValueChange onValueChange;
	float _value = 1f;
	/// <summary>0..1; a change calls onValueChange.</summary>
	public float sliderValue
	{
		get { return _value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == _value) return;
			_value = v;
			if (onValueChange != null) onValueChange(v);
		}
	}
}

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);
	public OnStateChange onStateChange;
	bool _checked = true;
	/// <summary>A change calls onStateChange.</summary>
	public bool isChecked
	{
		get { return _checked; }
		set
		{
			if (value == _checked) return;
			_checked = value;
			if (onStateChange != null) onStateChange(value);
		}
	}
	void OnClick() { isChecked = !isChecked; }
}

public class UIButton : MonoBehaviour
{
}

public class UIInput : MonoBehaviour
{
	public string text = "";
}

public class UICamera : MonoBehaviour
{
	/// <summary>
	/// Host side: a finger or mouse press on a widget's object. It reaches the object (OnPress, and
	/// OnClick on release) only while some UICamera is enabled; returns whether it did.
	/// </summary>
	public static bool Press(GameObject target, bool pressed)
	{
		if (!FindObjectsOfType<UICamera>().Any(c => c.enabled)) return false;
		target.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
		if (!pressed) target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// <summary>Host side: press and release.</summary>
	public static bool Click(GameObject target) { return Press(target, true) && Press(target, false); }
}

/// <summary>Eases localPosition to target while enabled, then disables itself and calls onFinished.</summary>
public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished(SpringPosition spring);
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace;
	public OnFinished onFinished;

	void Update()
	{
		Vector3 now = worldSpace ? transform.position : transform.localPosition;
		Vector3 next = Vector3.Lerp(now, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
		bool done = (next - target).magnitude < 0.01f;
		if (done) next = target;
		if (worldSpace) transform.position = next; else transform.localPosition = next;
		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished(this);
		}
	}
}

/// <summary>Fades the alpha of the widgets (or the renderer's material) on its object over duration.</summary>
public class TweenAlpha : MonoBehaviour
{
	public float from = 1f;
	public float to = 1f;
	public float duration = 1f;
	float _start;

	public float alpha
	{
		get
		{
			var w = GetComponent<UIWidget>();
			if (w != null) return w.alpha;
			return renderer != null ? renderer.material.color.a : 1f;
		}
		set
		{
			foreach (var w in GetComponentsInChildren<UIWidget>()) w.alpha = value;
			if (renderer != null) { Color c = renderer.material.color; c.a = value; renderer.material.color = c; }
		}
	}

	void Update()
	{
		float t = duration > 0f ? Mathf.Clamp01((Time.time - _start) / duration) : 1f;
		alpha = Mathf.Lerp(from, to, t);
		if (t >= 1f) enabled = false;
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tw = go.GetComponent<TweenAlpha>() ?? go.AddComponent<TweenAlpha>();
		tw.from = tw.alpha;
		tw.to = alpha;
		tw.duration = duration;
		tw._start = Time.time;
		tw.enabled = true;
		if (duration <= 0f) { tw.alpha = alpha; tw.enabled = false; }
		return tw;
	}
}
