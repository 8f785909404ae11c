/*
 * Moves this object along a linear spline tween through PathNodes, launched first StartDelay
 * seconds after Start and then every IterationDelay seconds after each launch.
 */
using UnityEngine;

[AddComponentMenu("TK/Synap Animator")]
public class SynapAnimator : MonoBehaviour
{
	public Vector3[] PathNodes;
	public float Duration;
	public float StartDelay;
	public float IterationDelay;
	AbstractTween _tween;
	float startTime;
	float lastTime;
	
	// Use this for initialization
	void Start ()
	{
		lastTime = 0.0f;
		startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// A lastTime of zero marks that no tween has been launched yet.
		if ((lastTime == 0.0f && Time.time >= startTime + StartDelay) ||
			(lastTime != 0.0f && Time.time >= lastTime + IterationDelay) ) 
		{
			GoSpline pathSpline = new GoSpline(PathNodes);
			_tween = Go.to(transform, Duration, new TweenConfig().positionPath(pathSpline, false).setIterations(1).setEaseType(EaseType.Linear));
			lastTime = Time.time;
		}
	}
}
