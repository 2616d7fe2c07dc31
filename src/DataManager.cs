/*
 * Downloads named text data files from the server and keeps each file's raw text in dataMap under
 * its key. Startup creates the map and calls Refresh, which counts the configured and extra files
 * and starts one LoadData coroutine per file. Each successful download calls OnLoaded, which
 * counts arrivals and, once all have arrived, lets OnComplete end the loading state. OnAPIResponse
 * records server-chosen file names and card files for the next Refresh. When the blob option is
 * on, it also merges the response into jsonDataBlob and notifies listeners whose field appears.
 * GetJSONData reads values from that blob by a backslash-separated path.
 */
using UnityEngine;
using System.Collections;
using DorvaDex;
using DorvaDex.Data;
using System.Text;
using System.Collections.Generic;

public class DataManager : AbstractManager
{
     /// <summary>
     /// Each URL here is appended to the server URL, and the key is what GetData uses to look the
     /// text up.
     /// </summary>
     [SerializeField]
     private Pair[] dataFiles; //file path to the xml data

	
     /// <summary>
     /// Created on first use by AddDataFile, and adding a key that already exists replaces its
     /// path.
     /// </summary>
     private Dictionary<string,string> extraDataFiles;
     //holds the raw XML data files
     private Dictionary<string, string> dataMap;

	[SerializeField]

	private bool useJSONDataBlob;
        
	/// <summary>
	/// Only the top-level fields of API responses are merged in here, and a newer field replaces an
	/// older field with the same key.
	/// </summary>
	private JSONObject jsonDataBlob = new JSONObject(JSONObject.Type.OBJECT);
	private string tutorialFile;
	private string missionFile;
	private string cardsFile;
	private int _itemsLoaded = 0;
	private int _itemsToLoad = 0;
	private bool _isLoading = false;

	private HashSet<APIResponseListener> listeners = new HashSet<APIResponseListener>();

     //load initiallized xml data
	[System.Serializable]
	private struct Pair{
		public string key;
		public string xmlUrl;
	}


       public override void PreInit()
       {
       }


	public override void Startup() 
       {
		dataMap = new Dictionary<string, string>();
		_status = TManagerStatus.Started;
		Refresh();
	}


	public override void Shutdown() 
	{
		_status = TManagerStatus.Shutdown;
	}

	public override void OnAPIResponse (JSONObject json)
	{
		// These names only change the downloads made on the next Refresh.
		if(json.HasField("tutorial_file")){
			tutorialFile = json.ToJSONString("tutorial_file", "tutorial1.xml");
		}

		if(json.HasField("mission_file")){
			missionFile = json.ToJSONString("mission_file", "missions.xml");
		}

		if(json.HasField("cards_file")){
			cardsFile = json.ToJSONString("cards_file", "cards.xml");
		}

		// The key list is rebuilt on each response. For example, an entry with id 3 and file
		// "c.xml" registers key "carddata3" with path "assets/c.xml", and a missing id gives
		// "carddata0".
		if(json.HasField("card_files")){
			cardFileKeys = new List<string>();
			JSONObject jCardFiles = json.GetField("card_files");
			foreach(JSONObject jCardData in jCardFiles.list){
				if(jCardData){
					string fileKey = "carddata" + jCardData.ToJSONInt("id", 0);
					string path = "assets/" + jCardData.ToJSONString("file", string.Empty);
					AddDataFile(fileKey, path);
					cardFileKeys.Add(fileKey);
				}
			}
		}
		if(useJSONDataBlob){
			UpdateJSONDataBlob(json);
			// Matches are collected first so that a listener's Respond can add or remove listeners
			// without changing the set while it is being enumerated.
			List<APIResponseListener> pendingListeners = new List<APIResponseListener>();
			foreach(APIResponseListener listener in listeners){
				if(json.HasField(listener.Field)){
					pendingListeners.Add(listener);
				}
			}
			foreach(APIResponseListener listener in pendingListeners){
				if(listener.IsListening){
					listener.Respond();
				}
			}
		}
	}

	public List<string> cardFileKeys{
		get;
		private set;
	}

	public void AddDataFile(string key, string file){
		if(extraDataFiles == null) extraDataFiles = new Dictionary<string, string>();
		extraDataFiles[key] = file;
	}

	// Does this to approximate old behavior of Get
	public string GetData(string key){
		// A key that has not finished loading, or was never requested, reads as an empty string.
		if(dataMap.ContainsKey(key)){
			return dataMap[key];
		}
		else{
			return string.Empty;	
		}
	}
	
	// Does this to approximate old behavior of Get, using to show a default first level of userdata
	public string GetOptionalData(string key){
		if(dataMap.ContainsKey(key)){
			return dataMap[key];
		}
		else{
			return string.Empty;	
		}
	}
	
	//Load the xml files, one by one, and insert them to the dictionary as string, mapped by a key.
	// This is NOT supposed to be reset in its entirety unless there is a specific reason
	public void Refresh()
	{
		// A call made while a load is running is ignored, so files added in the meantime are
		// fetched only by a later Refresh.
		if(_isLoading) return;
		_isLoading = true;
		_itemsLoaded = 0;
		_itemsToLoad = (dataFiles == null ? 0 : dataFiles.Length) + (extraDataFiles == null ? 0 : extraDataFiles.Count);

		// Only the first entry with the matching key gets the new URL, which is "assets/" followed
		// by the server's file name.
		if(!string.IsNullOrEmpty(tutorialFile)){
			for(int i=0; i<dataFiles.Length; i++){
				if(dataFiles[i].key == "tutorialdata"){
					dataFiles[i] = new Pair{key = "tutorialdata", xmlUrl = "assets/" + tutorialFile};
					break;
				}
			}
		}

		if(!string.IsNullOrEmpty(missionFile)){
			for(int i=0; i<dataFiles.Length; i++){
				if(dataFiles[i].key == "missionsdata"){
					dataFiles[i] = new Pair{key = "missionsdata", xmlUrl = "assets/" + missionFile};
					break;
				}
			}
		}

		if(!string.IsNullOrEmpty(cardsFile)){
			for(int i=0; i<dataFiles.Length; i++){
				if(dataFiles[i].key == "cardsdata"){
					dataFiles[i] = new Pair{key = "cardsdata", xmlUrl = "assets/" + cardsFile};
					break;
				}
			}
		}
		if(dataFiles != null){
			foreach(Pair pair in dataFiles)
			{
				StartCoroutine(LoadData(pair.xmlUrl, pair.key));
			}
		}
		if(extraDataFiles != null){
			foreach(string key in extraDataFiles.Keys){
				string path = extraDataFiles[key];
				StartCoroutine(LoadData(path, key));
			}
		}
	}


	public void LoadLocalData(string resourcePath, string key)
	{
		 TextAsset textAsset = (TextAsset)Resources.Load(resourcePath) as TextAsset;
		 
		if(textAsset != null)
		{
			dataMap[key] = textAsset.text;
		}
		else
		{
			Debug.LogError("Could not load local data path=" + resourcePath + " key=" + key);
		}
	}

	private IEnumerator LoadData(string resourceURL, string key)
	{
		_status = TManagerStatus.Initializing;

		float startTime = Time.time;

		// The tick count makes each request URL unique, so a cache cannot hand back an older copy.
		WWW www = DorvaDex.AbstractManagers.WWW.Begin(string.Format("{0}{1}?p={2}", AppInfo.SynapseServerUrl, resourceURL, System.DateTime.Now.Ticks));
        
		yield return www;
        
		Debug.Log("Loading XML " + key + " took " + (Time.time - startTime) + " seconds");

		// handle retry
		if (www.error != null)
		{
			// A failed file is requested again by a new coroutine, and the arrival count moves
			// only when a download succeeds.
			StartCoroutine(LoadData(resourceURL, key));
			yield break;
		}

		dataMap[key] = www.text;
		OnLoaded();
	}
	
	/// <summary>
	/// Arrivals are counted, not tracked per key, against the files that Refresh started.
	/// </summary>
	private void OnLoaded()
	{
		_itemsLoaded++;
		// For example, with 4 configured files and 2 extra ones the load completes on the sixth
		// successful arrival.
		if(_itemsLoaded >= _itemsToLoad)
		{
			OnComplete();
		}
	}

	private void OnComplete()
	{
		_isLoading = false;

		_status = TManagerStatus.Started;
	}
		
	private void UpdateJSONDataBlob(JSONObject json){
		// Each element of the response is stored in the blob under its own key, with no deep merge
		// of nested objects.
		for(int i=0;i < json.list.Count; i++){
			JSONObject field = (JSONObject)json.list[i];
			jsonDataBlob.SetField(field.Key, field);
		}
	}

	/// <summary>
	/// Splits a path into segments at each backslash, so "a\b\c" gives a, b and c. Text between
	/// '&lt;' and '&gt;' is parsed by a recursive call sharing the position i. That inner path is
	/// looked up in the blob, and its string value becomes one segment.
	/// </summary>
	private List<string> ParsePath(string fieldPath, ref int i){
		List<string> path = new List<string>();
		StringBuilder sb = new StringBuilder();
		for(;i < fieldPath.Length; i++){
			if(fieldPath[i] == '\\'){
				path.Add(sb.ToString());
				sb = new StringBuilder();
			}else if(fieldPath[i] == '<'){
				i++; // passing the < to call recursively
				path.AddRange(ParsePath(fieldPath, ref i));

			}else if(fieldPath[i] == '>'){
				i++; // passing the > to break out
				path.Add(sb.ToString());
				sb = new StringBuilder(GetJSONData(string.Join("\\", path.ToArray())).StringValue);
				path.Clear();
				break;
			}else{
				sb.Append(fieldPath[i]);
			}
		}
		path.Add(sb.ToString());
		return path;
	}
	/// <summary>
	/// Walks from the blob root one segment at a time. Any missing segment returns a new NULL-typed
	/// object instead of null.
	/// </summary>
	public JSONObject GetJSONData(string fieldPath){
		JSONObject curJson = jsonDataBlob;
		int i = 0;
		List<string> path = ParsePath(fieldPath, ref i);
		for(int j=0; j<path.Count; j++){
			if(!curJson.TryGetField(path[j], out curJson)){
				return new JSONObject(JSONObject.Type.NULL);
			}
		}
		return curJson;
	}

	public void AddListener(APIResponseListener listener){
		// Because this is a set, adding the same listener twice keeps a single entry.
		listeners.Add(listener);
	}

	public void RemoveListener(APIResponseListener listener){
		listeners.Remove(listener);
	}

	public void AddCardFile(string filename){
		// Only records the name, with no matching data file registered for download.
		if(cardFileKeys == null) cardFileKeys = new List<string>();
		cardFileKeys.Add(filename);
	}
}
