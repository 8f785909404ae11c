// Stand-in for the uSequencer cutscene player: it plays nothing, but Play starts its running time.
using UnityEngine;

public class USSequencer : MonoBehaviour
{
	public float Duration = 10f;
	float _startedAt = -1f;
	public bool IsPlaying { get { return _startedAt >= 0f && RunningTime < Duration; } }
	public float RunningTime { get { return _startedAt < 0f ? 0f : Time.time - _startedAt; } }
	public void Play() { _startedAt = Time.time; }
}
