// Replacement for the GoKit tween library (Go, TweenConfig, GoSpline, AbstractTween, EaseType,
// LookAtType, TweenState), written for this project from its callers. Tweens over position,
// rotation and a spline path run each frame from a hidden runner object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum EaseType { Linear, QuadIn, QuadOut, QuadInOut, CircIn, CircOut, CircInOut }
public enum LookAtType { None, NextPathNode, TargetTransform }
public enum TweenState { Running, Paused, Complete, Destroyed }

public class GoSpline
{
	readonly Vector3[] _nodes;
	readonly bool _straight;
	public GoSpline(Vector3[] nodes) : this(nodes, false) { }
	public GoSpline(Vector3[] nodes, bool useStraightLines) { _nodes = nodes.ToArray(); _straight = useStraightLines; }

	/// <summary>Point at t in 0..1 along the path: straight segments or a Catmull-Rom curve through the nodes.</summary>
	public Vector3 getPointOnPath(float t)
	{
		if (_nodes.Length == 1) return _nodes[0];
		int segments = _nodes.Length - 1;
		float f = Mathf.Clamp01(t) * segments;
		int i = Mathf.Min((int)f, segments - 1);
		float u = f - i;
		Vector3 p1 = _nodes[i], p2 = _nodes[i + 1];
		if (_straight) return Vector3.Lerp(p1, p2, u);
		Vector3 p0 = i > 0 ? _nodes[i - 1] : p1, p3 = i + 2 < _nodes.Length ? _nodes[i + 2] : p2;
		return 0.5f * (2f * p1 + (-p0 + p2) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u * u + (-p0 + 3f * p1 - 3f * p2 + p3) * u * u * u);
	}
}

public class TweenConfig
{
	internal Vector3? endPosition, endRotation;
	internal bool positionRelative, rotationRelative, pathRelative;
	internal GoSpline path;
	internal LookAtType lookAtType;
	internal Transform lookTarget;
	internal int iterations = 1;
	internal EaseType ease = EaseType.Linear;
	internal Action<AbstractTween> onCompleteHandler;

	public TweenConfig position(Vector3 end, bool isRelative) { endPosition = end; positionRelative = isRelative; return this; }
	public TweenConfig rotation(Vector3 endEulers, bool isRelative) { endRotation = endEulers; rotationRelative = isRelative; return this; }
	public TweenConfig positionPath(GoSpline spline, bool isRelative) { return positionPath(spline, isRelative, LookAtType.None, null); }
	public TweenConfig positionPath(GoSpline spline, bool isRelative, LookAtType lookAt, Transform target)
	{
		path = spline; pathRelative = isRelative; lookAtType = lookAt; lookTarget = target;
		return this;
	}
	public TweenConfig setIterations(int count) { iterations = count; return this; }
	public TweenConfig setEaseType(EaseType easeType) { ease = easeType; return this; }
	public TweenConfig onComplete(Action<AbstractTween> handler) { onCompleteHandler = handler; return this; }
}

public abstract class AbstractTween
{
	public TweenState state { get; protected set; }
	public float duration { get; protected set; }
	public abstract void complete();
	internal abstract void Tick(float dt);
}

public class GoTween : AbstractTween
{
	readonly Transform _target;
	readonly TweenConfig _config;
	readonly Vector3 _startPos, _startEulers;
	readonly Vector3 _endPos, _endEulers;
	float _elapsed;
	int _iteration;

	internal GoTween(Transform target, float duration, TweenConfig config)
	{
		_target = target;
		_config = config;
		this.duration = duration;
		_startPos = target.position;
		_startEulers = target.eulerAngles;
		if (config.endPosition.HasValue) _endPos = config.positionRelative ? _startPos + config.endPosition.Value : config.endPosition.Value;
		if (config.endRotation.HasValue) _endEulers = config.rotationRelative ? _startEulers + config.endRotation.Value : config.endRotation.Value;
		state = TweenState.Running;
	}

	static float Ease(EaseType e, float t)
	{
		switch (e)
		{
			case EaseType.QuadIn: return t * t;
			case EaseType.QuadOut: return -t * (t - 2f);
			case EaseType.QuadInOut: return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
			case EaseType.CircIn: return 1f - Mathf.Sqrt(1f - t * t);
			case EaseType.CircOut: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
			case EaseType.CircInOut:
				return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) * 0.5f : (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f) * 0.5f;
			default: return t;
		}
	}

	static Vector3 Lerp3(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

	void Apply(float t)
	{
		if (_target == null) return;
		float e = Ease(_config.ease, t);
		if (_config.endPosition.HasValue) _target.position = Lerp3(_startPos, _endPos, e);
		if (_config.endRotation.HasValue) _target.eulerAngles = Lerp3(_startEulers, _endEulers, e);
		if (_config.path != null)
		{
			Vector3 p = _config.path.getPointOnPath(e);
			if (_config.pathRelative) p += _startPos;
			_target.position = p;
			if (_config.lookAtType == LookAtType.TargetTransform && _config.lookTarget != null) _target.LookAt(_config.lookTarget);
			else if (_config.lookAtType == LookAtType.NextPathNode)
			{
				Vector3 ahead = _config.path.getPointOnPath(Mathf.Min(1f, e + 0.01f)) + (_config.pathRelative ? _startPos : Vector3.zero);
				_target.LookAt(ahead);
			}
		}
	}

	internal override void Tick(float dt)
	{
		if (state != TweenState.Running) return;
		if (_target == null) { state = TweenState.Destroyed; return; }
		_elapsed += dt;
		if (duration > 0f && _elapsed < duration) { Apply(_elapsed / duration); return; }
		Apply(1f);
		_iteration++;
		if (_config.iterations < 0 || _iteration < _config.iterations) { _elapsed = 0f; return; }
		Finish();
	}

	void Finish()
	{
		state = TweenState.Complete;
		if (_config.onCompleteHandler != null) _config.onCompleteHandler(this);
	}

	public override void complete()
	{
		if (state == TweenState.Complete || state == TweenState.Destroyed) return;
		Apply(1f);
		Finish();
	}
}

public static class Go
{
	class Runner : MonoBehaviour
	{
		internal readonly List<AbstractTween> tweens = new List<AbstractTween>();
		void Update()
		{
			foreach (var t in tweens.ToList()) t.Tick(Time.deltaTime);
			tweens.RemoveAll(t => t.state == TweenState.Complete || t.state == TweenState.Destroyed);
		}
	}

	static Runner _runner;

	static Runner Instance
	{
		get
		{
			if (_runner == null)
			{
				var go = new GameObject("GoKit");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_runner = go.AddComponent<Runner>();
			}
			return _runner;
		}
	}

	public static GoTween to(Transform target, float duration, TweenConfig config)
	{
		var tween = new GoTween(target, duration, config);
		Instance.tweens.Add(tween);
		return tween;
	}
}
