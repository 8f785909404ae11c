/*
 * Base for game events that complete or fail and notify subscribers through OnComplete or OnFail.
 * Subclasses call InitGameEvent to copy Dependencies into a working list, then poll
 * DependenciesMet, which prunes resolved entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class TKGameEvent : MonoBehaviour {
	
	public delegate void EventDelegate(TKGameEvent ge);
    public event EventDelegate OnComplete;
    public event EventDelegate OnFail;
	
	public bool CompleteOnlyOnce=true;
	public bool FailOnlyOnce=true;
	public bool ContinueEvenIfDepenencyFailed=true;
	
	public TKGameEvent[] Dependencies;
	
	protected bool _isCompleted;
	protected bool _isFailed;
	
	protected List<TKGameEvent> _incompleteDependencies;
	
	// Use this for initialization
	void Start () {
	}
	
	protected void InitGameEvent(){
		_isCompleted=false;
		_isFailed=false;
		// Must run before DependenciesMet, which reads this list.
		_incompleteDependencies = new List<TKGameEvent>(Dependencies.Length);
		for (int i=0;i<Dependencies.Length;i++){
			_incompleteDependencies.Add(Dependencies[i]);
		}
	}
	
	
	// Update is called once per frame
	void Update () {
	}
	
	public virtual bool IsCompleted(){
		return _isCompleted;
	}
	
	public virtual bool IsFailed(){
		return _isFailed;
	}
	
	public virtual bool DependenciesMet(){
		if (_incompleteDependencies.Count > 0){
			for (int i=0;i<_incompleteDependencies.Count;i++){
				// A failed dependency counts as resolved only when ContinueEvenIfDepenencyFailed
				// is set.
				if (_incompleteDependencies[i].IsCompleted() || (_incompleteDependencies[i].IsFailed() && ContinueEvenIfDepenencyFailed)){
					_incompleteDependencies.RemoveAt(i);
					// Stepping back after RemoveAt keeps the entry that slid into slot i from
					// being skipped.
					i--;
				}
			}
		}
		
		if (_incompleteDependencies.Count == 0){
			return true;	
		}else{
			return false;	
		}
	}
	
	public virtual void OnCompleted(TKGameEvent ge){
		// With CompleteOnlyOnce cleared, every call raises OnComplete again, passing the given
		// event through.
		if (_isCompleted && CompleteOnlyOnce){
			return;	
		}
		_isCompleted = true;
		if (OnComplete != null){
			OnComplete(ge);
		}
	}
	
	public virtual void OnFailed(TKGameEvent ge){
		if (_isFailed && FailOnlyOnce){
			return;	
		}
		
		_isFailed = true;
		if (OnFail != null){
			OnFail(ge);
		}		
	}
	
}
