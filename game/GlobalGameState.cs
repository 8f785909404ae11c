/*
 * Keeps the game's one persistent settings document as JSON and keeps it in step with purchases,
 * storage and score reporting. The Instance getter creates the object on first use and keeps it
 * across scene loads. loadSettings reads the settings file over several frames and hands the text
 * to loadJSONSettings, which may swap in the streaming-asset defaults, adds missing keys and
 * starts SaveSettings when anything changed. The store callbacks that InitializeStore attaches set
 * the full-version flag in both the field and the "act2" key, save, and raise OnItemPurchase or
 * OnItemRestore. RecaculateTotals sums per-level values and reports them as achievement progress
 * and a leaderboard score.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using Boomlagoon.JSON;

public class GlobalGameState : MonoBehaviour {

	/// <summary>
	/// Listeners get true on a completed purchase or restore, and false on failure or cancellation.
	/// </summary>
	public delegate void StoreEventDelegate(bool success);
	public event StoreEventDelegate OnItemPurchase;
	public event StoreEventDelegate OnItemRestore;
	
	private JSONObject _settings;
	private bool _isFullVersion;
	private bool _settingsLoaded;
	
	private static GlobalGameState instance;
	
	/// <summary>
	/// Created lazily on first read; DontDestroyOnLoad keeps it alive across scene changes, so
	/// later reads return the same object.
	/// </summary>
	public static GlobalGameState Instance{
		get{
			if(instance == null){
				instance = new GameObject("GlobalGameState").AddComponent<GlobalGameState>();	
				DontDestroyOnLoad(instance);
			}
			return instance;	
		}
	}
	
	private string FLURRY_API = "YOUR_FLURRY_API_KEY";
	
	private string _currentScene = "TK_MainMenu";

	public string CurrentScene{
		get{
			return _currentScene;
		}
		set{
			_currentScene = value;
		}
	}
	
	public JSONObject Settings{
		get{
			return _settings;	
		}
	}
	
	private string _settingsFile = "defaults.json";

	public string SettingsFile{
		get{
			return _settingsFile;	
		}
		set{
			_settingsFile = value;	
		}
	}
	
	public bool IsFullVersion{
		get{
			return _isFullVersion;	
		}
		// Writes through to the "act2" key so the flag is kept by the next SaveSettings; _settings
		// is indexed directly, so settings must be loaded first.
		set{
			_isFullVersion = value;
			
			_settings["act2"].Boolean = _isFullVersion;
		}
	}
	
	private bool _lowLOD;
	/// <summary>
	/// The first read calls CalculateLOD, which sets _lowLOD to true, so every later read returns
	/// true without recalculating.
	/// </summary>
	public bool IsLowLevelOfDetail{
		get{
			if(!_lowLOD) CalculateLOD();
			return _lowLOD;
		}
	}
	
	public bool SettingsLoaded{
		get{
			return _settingsLoaded;	
		}	
	}

	void start () {
		
		_settingsLoaded = false;
		
	}
	
	/// <summary>
	/// Handlers are attached before Initialise runs, so callbacks raised during initialisation
	/// reach them; each call adds another set of subscriptions.
	/// </summary>
	public void InitializeStore(){
		
		Unibiller.onBillerReady += onBillerReady;
		Unibiller.onTransactionsRestored += onTransactionsRestored;
		Unibiller.onPurchaseCancelled += onCancelled;
		Unibiller.onPurchaseComplete += onPurchased;
		Unibiller.onPurchaseFailed += onFailed;
		
		Unibiller.Initialise();
	}
	
	void onBillerReady(UnibillState state)
	{
	    TKUtil.Log("onBillerReady:" + state);
	}

	/// <summary>
	/// On success the full version is unlocked, saved and reported only when the episode item's
	/// purchase count is above zero; if it is zero no event is raised.
	/// </summary>
	void onTransactionsRestored (bool success) {
		if(success){
			
			TKUtil.Log("Transactions restored.");
			if(Unibiller.GetPurchaseCount("com.belvilor.tk.episode2") > 0){
				TKUtil.Log ("Transactions restored " + (Unibiller.GetPurchaseCount("com.belvilor.tk.episode2")) + " item!");
				_isFullVersion = true;
				
				_settings["act2"].Boolean = true;
				StartCoroutine(SaveSettings());
				
				if(OnItemRestore != null){
					OnItemRestore(true);	
				}
			}
		}
		else{
			TKUtil.Log ("Restore Failed!");
			if(OnItemRestore != null){
				OnItemRestore(false);	
			}
		}
    }
    
    /// <summary>
    /// Unlocks the full version, starts a save, logs two analytics events, then tells purchase
    /// listeners.
    /// </summary>
    void onPurchased(PurchasableItem item)
	{
		TKUtil.Log ("Purchase OK: " + item.Id);
		TKUtil.Log(item.name + " has now been purchased " + Unibiller.GetPurchaseCount(item) + " times!");
		
		_isFullVersion = true;
		
		_settings["act2"].Boolean = true;
		StartCoroutine(SaveSettings());
		
		UniAppsFlyer.Instance.LogEvent("In-App-Purchase", "USD1.99");
		FlurryAgent.Instance.logEvent("Purchased Episode 2");
					
		if(OnItemPurchase != null){
			OnItemPurchase(true);	
		}
	}
    
    /// <summary>
    /// Failure and cancellation both report false to purchase listeners and leave saved state
    /// unchanged.
    /// </summary>
    void onFailed(PurchasableItem item)
	{
		TKUtil.Log ("Purchase Failed, Please try again later.");
		if(OnItemPurchase != null){
			OnItemPurchase(false);	
		}
	}
    
    void onCancelled(PurchasableItem item)
	{
		TKUtil.Log ("Purchase cancelled: " + item.Id);
		if(OnItemPurchase != null){
			OnItemPurchase(false);	
		}
	}
	
	public void PurchaseItem(PurchasableItem item){
		Unibiller.initiatePurchase(item);
	}
	
	public void RestorePurchases(){
		Unibiller.restoreTransactions();
	}
	
	void OnDestroy(){
		
		TKUtil.Log ("TRACEIN-> GlobalGameState.OnDestroy()");
		
	}
	
	public void StartFlurrySession(){
				
		FlurryAgent.Instance.onStartSession(FLURRY_API);
		TKUtil.Log ("TRACEIN-> GlobalGameState.Instance");
		FlurryLogEvent("Session Started");
		
	}
	
	public void FlurryLogEvent(string description){
		FlurryAgent.Instance.logEvent(description);
	}

	/// <summary>
	/// Linear search of Game.Levels by Name: with levels [A, B, C], asking for "C" returns 2;
	/// returns -1 when settings are not loaded or nothing matches.
	/// </summary>
	public int GetLevelIndex(string levelName){
		if(_settings == null){
			return -1;	
		}
		
		int i = 0;
		JSONArray levelList = _settings["Game"].Obj.GetArray("Levels");
			
		for(i=0; i < levelList.Length; i++){
			if(levelList[i].Obj["Name"].Str.Equals(levelName)){
				return i;	
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// dirty records whether anything was replaced or added, so a save starts only when the stored
	/// copy differs from memory.
	/// </summary>
	public void loadJSONSettings(string jsonString){
		bool dirty = false;
		_settings = JSONObject.Parse(jsonString);
		
		if(_settings != null){
			TKUtil.Log ( "JSON: " + _settings.ToString());
		}
		else{
			TKUtil.Log ("Settings File Is Null");
		}
		
		// A failed parse, or a Levels list of 30 entries or fewer, is replaced by the defaults
		// file, which is then marked dirty so it is written back.
		if(_settings == null || _settings["Game"].Obj.GetArray("Levels").Length <= 30){
			string results = string.Empty;
			TKUtil.Log ("loadJSONSettings()-> Loading Default Textfile");
			results = TKUtil.LoadStreamingAsset(_settingsFile);
			if(results == "error"){
				TKUtil.LogError("Couldn't Load Defaults");
			}
			else{
				_settings = JSONObject.Parse(results);
				dirty = true;
			}
		}
		
		// Each level named "Comic 3" gets Type "Cine"; a match sets dirty even if the value was
		// already "Cine", so each such load saves again.
		JSONArray levelList = _settings["Game"].Obj.GetArray("Levels");
		for(int i=0; i < levelList.Length; i++){
			if(levelList[i].Obj["Name"].Str.Equals("Comic 3")){
				levelList[i].Obj["Type"].Str = "Cine";
				dirty = true;
			}
		}
		
		// A missing act2 key means no unlock is stored, so it is added as false.
		if(_settings["act2"] == null){
			TKUtil.Log ("act2 is null, setting object");
			_isFullVersion = false;
			_settings.Add("act2", new JSONValue(false));
			dirty = true;
		}
		else{
			_isFullVersion = _settings["act2"].Boolean;
		}
		
		// Vibration defaults to on when the key is absent.
		if(_settings["Options"].Obj["Vibration"] == null){
			_settings["Options"].Obj.Add("Vibration", new JSONValue(true));
			
			dirty = true;
		}
		
		// A true isDefaults flag is set to false and saved, so a loaded defaults file does not
		// stay flagged once written back.
		if(_settings["isDefaults"].Boolean){
			_settings["isDefaults"] = new JSONValue(false);
			
			dirty = true;
		}
		
		if(dirty){		
			StartCoroutine(SaveSettings());
		}
		
		// Reached only after every patch step has indexed _settings, so SettingsLoaded being true
		// means Settings holds parsed data.
		_settingsLoaded = true;
	}
	
	/// <summary>
	/// Reloads the defaults from streaming assets and runs them through the same patching in
	/// loadJSONSettings.
	/// </summary>
	void ResetSettings(){
		string results = string.Empty;
		TKUtil.Log ("ResetSettings()-> Loading Default Textfile");
		results = TKUtil.LoadStreamingAsset(_settingsFile);
		if(results == "error"){
			results = "Text file does not exist.";
			TKUtil.LogError("Couldn't Load Defaults");
		}
		
		loadJSONSettings(results);
	}
	
	/// <summary>
	/// Coroutine that yields once per frame until the file read finishes, then passes whatever text
	/// it has to loadJSONSettings.
	/// </summary>
	public System.Collections.IEnumerator loadSettings() {
		
		string results = string.Empty;
		
		JCloudDocumentOperation operation = JCloudDocument.FileReadAllBytes(_settingsFile);
		while (!operation.finished) {
			yield return null;
		}
		
		if (operation.error != null) {
			switch (operation.error.Value) {
			case JCloudDocumentError.PluginError:
			case JCloudDocumentError.InvalidArguments:
			case JCloudDocumentError.NativeError:
				results = "An error ocurred while loading text file. please retry.";
				break;

			case JCloudDocumentError.DocumentNotFound:
				results = "There is no text file present on this device. Create a new text file.";
				break;

			case JCloudDocumentError.DownloadTimeout:
				results = "Could not download text file. Please retry.";
				break;
			}
		}
		
		// Only this branch keeps file text; every other path sets results to an empty string, so
		// the messages chosen in the switch never reach loadJSONSettings.
		if (operation.success) {
			var textBytes = operation.result as byte[];
			if (textBytes != null) {
				// Bytes are decoded as UTF-8, the same encoding SaveSettings writes.
				var encoder = new UTF8Encoding();
				results = encoder.GetString(textBytes);
				TKUtil.LogError("Settings file loaded.");
			} else {
				results = string.Empty;
				TKUtil.LogError("Settings file is empty.");
			}
		} else {
			results = string.Empty;
			TKUtil.LogError("Failed to read Settings File.");
		}
		
		loadJSONSettings(results);
		
	}
	
	/// <summary>
	/// Serializes the whole settings object to UTF-8, writes it in one call and polls each frame
	/// until done; a failed write is only logged and the in-memory settings are kept.
	/// </summary>
	public System.Collections.IEnumerator SaveSettings() {
		TKUtil.Log("Entered Save Settings");
		
		var encoder = new UTF8Encoding();
		var textBytes = encoder.GetBytes(_settings.ToString());
		JCloudDocumentOperation operation = JCloudDocument.FileWriteAllBytes(_settingsFile, textBytes);
		while (!operation.finished) {
			yield return null;
		}
		
		if (!operation.success) {
			TKUtil.LogError("Error Saving to iCloud");
		} else {
			TKUtil.Log("iCloud saved: " + operation.result);
			
		}
		
	}
	
	/// <summary>
	/// Sums Score, Stars and KU over every level into the Game totals, then reports progress as a
	/// percentage capped at 100: 30 stars gives 300, clamped to 100, for the 10-star goal and 75
	/// for the 40-star goal. The leaderboard score is cast to long, dropping any fraction.
	/// </summary>
	public void RecaculateTotals(){
		
		double totalScore = 0;
		double totalStars = 0;
		double totalKU = 0;
		
		JSONArray levelList = _settings["Game"].Obj.GetArray("Levels");
		for(var i = 0; i < levelList.Length; i++){
			totalScore += levelList[i].Obj["Score"].Number;
			totalStars += levelList[i].Obj["Stars"].Number;
			totalKU += levelList[i].Obj["KU"].Number;
		}
		
		_settings["Game"].Obj["TotalScore"].Number = totalScore;
		_settings["Game"].Obj["TotalStars"].Number = totalStars;
		_settings["Game"].Obj["TotalKU"].Number = totalKU;
		
		// Trophy Report
		GameCenterSingleton.Instance.ReportAchievementProgress("com.belvilor.tk.10stars", Mathf.Min((float) (totalStars/10.0f) * 100.0f, 100.0f));
		GameCenterSingleton.Instance.ReportAchievementProgress("com.belvilor.tk.20stars", Mathf.Min((float) (totalStars/20.0f) * 100.0f, 100.0f));
		GameCenterSingleton.Instance.ReportAchievementProgress("com.belvilor.tk.40stars", Mathf.Min((float) (totalStars/40.0f) * 100.0f, 100.0f));
		GameCenterSingleton.Instance.ReportAchievementProgress("com.belvilor.tk.80stars", Mathf.Min((float) (totalStars/80.0f) * 100.0f, 100.0f));
		GameCenterSingleton.Instance.ReportAchievementProgress("com.belvilor.tk.112stars", Mathf.Min((float) (totalStars/112.0f) * 100.0f, 100.0f));
		
		GameCenterSingleton.Instance.ReportAchievementProgress("com.belvilor.tk.150lbs", Mathf.Min((float) (totalKU/150.0f) * 100.0f, 100.0f));
		GameCenterSingleton.Instance.ReportAchievementProgress("com.belvilor.tk.500lbs", Mathf.Min((float) (totalKU/500.0f) * 100.0f, 100.0f));
		GameCenterSingleton.Instance.ReportAchievementProgress("com.belvilor.tk.2tons", Mathf.Min((float) (totalKU/4000.0f) * 100.0f, 100.0f));
		GameCenterSingleton.Instance.ReportAchievementProgress("com.belvilor.tk.10tons", Mathf.Min((float) (totalKU/20000.0f) * 100.0f, 100.0f));
		
		// Leaderboard Score Report
		GameCenterSingleton.Instance.ReportScore((long) totalScore, "telekinesiskyle");
		
	}
	
	/// <summary>
	/// Always marks low detail and lowers quality one step when the level is above 1, so repeated
	/// calls step down until level 1 is reached.
	/// </summary>
	public void CalculateLOD(){
		
		_lowLOD = true;
		TKUtil.Log("Quality Level is: " + QualitySettings.GetQualityLevel());
		
		if(_lowLOD){
			if(QualitySettings.GetQualityLevel() > 1){
				QualitySettings.DecreaseLevel();
			}
		}
		
		TKUtil.Log("NEW Quality Level is: " + QualitySettings.GetQualityLevel());
	}
}
