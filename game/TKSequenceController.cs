using UnityEngine;

public class TKSequenceController : MonoBehaviour
{
	public bool StartAutomatically = true;
	public float CinematicTime = 40;
	public USSequencer Sequence;
	public AudioSource _audio;
	
	private TKMessageBox _msgBox;
	private bool _isShowing = false;
	private float _startTime = 0.0f;
	
	
	private void Start ()
	{
		_isShowing = false;
		
	}
	
	/// <summary>
	/// Runs before Start, so low-detail objects are hidden and the sequence starts before the first
	/// frame.
	/// </summary>
	private void Awake()
	{
		if(GlobalGameState.Instance.IsLowLevelOfDetail)
		{
			Debug.Log("Setting Low Level of Detail");
			GameObject[] gos = GameObject.FindGameObjectsWithTag("DisableLowLOD");
			foreach(GameObject go in gos)
			{
				go.SetActive(false);
			}
		}
		
		// Records this scene as the current level so a saved game resumes here.
		if(GlobalGameState.Instance.Settings != null)
			GlobalGameState.Instance.Settings["Game"].Obj["CurrentLevel"].Str = Application.loadedLevelName;
		
		GameObject bridgeLight = GameObject.Find("Bridge Light");
		if(bridgeLight != null)
		{
			TKUtil.Log("Setting Bridge Light Intensity");
			bridgeLight.GetComponent<Light>().intensity = 0.32f;
		}
		
		_startTime = Time.time;
		if(StartAutomatically && Sequence != null)
		{
			Sequence.Play();	
			if(_audio != null)
				_audio.Play();
		}
		
		_msgBox = GameObject.FindObjectOfType(typeof(TKMessageBox)) as TKMessageBox;
	}
	
	private void Update ()
	{
		// Auto-ends once CinematicTime seconds have passed since Awake; resetting the start
		// time stops EndSequence firing every frame.
		if(Time.time > CinematicTime + _startTime)
		{
			EndSequence();
			_startTime = Time.time;
		}
		
		if(((Input.touchCount > 0) && (Input.GetTouch(0).phase == TouchPhase.Ended)) || (Input.GetMouseButtonUp(0))) 
		{ 
			if(_msgBox != null && !_isShowing)
			{
				TKUtil.Log("showing messagebox");
				_msgBox.ShowConfirm("We know you will enjoy this\ncutscene.\nAre you sure you want to skip?", "No Thanks", "Yes!", SkipScene);	
			}
			
			// Each click or touch flips the flag, so alternate taps show the confirm box and the
			// taps between do not.
			_isShowing = !_isShowing;
		}
	}
	
	
	/// <summary>
	/// Callback for the confirm box; only an accept skips the scene.
	/// </summary>
	private void SkipScene(bool accept, string text)
	{
		if(accept)
		{
			EndSequence();	
		}
	}
	
	public void EndSequence() 
	{
		int levelIndex;
		
		// These two cinematics map to fixed level slots 1 and 7; other scenes use their level
		// index.
		if(GlobalGameState.Instance.CurrentScene == "Cinematic 1 low")
			levelIndex = 1;
		else if(GlobalGameState.Instance.CurrentScene == "Cinematic 2")
			levelIndex = 7;
		else
			levelIndex = GlobalGameState.Instance.GetLevelIndex(GlobalGameState.Instance.CurrentScene);
		
		// Marks the level done before loading, so the next scene sees it completed.
		GlobalGameState.Instance.Settings["Game"].Obj.GetArray("Levels")[levelIndex].Obj["Completed"].Boolean = true;
		if(levelIndex == 1)
		{
			GlobalGameState.Instance.Settings["Game"].Obj["CurrentLevel"].Str = "Atrium";
			StartCoroutine(GlobalGameState.Instance.SaveSettings());
			TKLevel.LoadLevel(TKLevel.Level.Atrium);
		}
		else if(levelIndex == 7 && Application.loadedLevelName == "Cinematic 2")
		{
			// Goes through the loading scene with Comic 1 set as the target.
			StartCoroutine(GlobalGameState.Instance.SaveSettings());
			GlobalGameState.Instance.CurrentScene = "Comic 1";
			Application.LoadLevel("TKLoading");
		}
		else
		{
			StartCoroutine(GlobalGameState.Instance.SaveSettings());
			TKLevel.LoadNextLevel();
		}
	}
}
