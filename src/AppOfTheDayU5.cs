/*
 * Fetches an app-of-the-day icon and its click target, caches the image on disk, and hands the
 * texture to subscribers. Start and OnEnable ask the Android plugin for data through a delayed
 * request. AppOfTheDayReady takes either the NOAPPOFDAY marker, which schedules another request,
 * or §-separated fields with the icon URL, id and click URL. loadAppOfTheDayIcon serves the icon
 * from imgcache or downloads and saves it, then raises onloaded. addOnLoaded replays the stored
 * texture to late subscribers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.IO;

public class AppOfTheDayU5: MonoBehaviour
{
	static AppOfTheDayU5 instance = null;

	/// <summary>
	/// Prefers a root-level instance found in the scene, otherwise creates a new GameObject; each
	/// access also marks the instance to survive scene loads.
	/// </summary>
	public static AppOfTheDayU5 Instance {
		get {
			if (instance == null)
			{
				AppOfTheDayU5[] found = FindObjectsOfType<AppOfTheDayU5>();
				foreach (AppOfTheDayU5 s in found)
				{
					if (!s.transform.parent)
						instance = s;
				}
			}
			if (instance == null)
			{
				GameObject manager = new GameObject();
				instance = manager.AddComponent<AppOfTheDayU5>();
				manager.name = "App Of Day Manager";
			}
			
			DontDestroyOnLoad(instance);
			return instance;
		}
	}
	
	public event System.Action<Texture> onloaded = (Texture t) => {};
	
	public void addOnLoaded(System.Action<Texture> on)
	{
		onloaded += on;
		if (texture)
		{
			on (texture);
		}
	}
	
	Texture texture;
	
	void Start()
	{
		if (Instance != this)
		{
			Destroy(this);
			return;
		}
		
		if (!gameObject)
		{
			return;
		}
		
		AppOfTheDayReady("NOAPPOFDAY");
	}

	public void AppOfTheDayReady(string AppOfDayParams)
	{
		if (AppOfDayParams == "NOAPPOFDAY")
		{
			StartCoroutine (askAppOfDayAgain());		
		}				
		else
		{
			string[] fields = AppOfDayParams.Split("§".ToCharArray());
			// Only a message with exactly four fields is used, and field 0 is ignored.
			if (fields.Length == 4)
			{
				url = fields[1];
				idAppOfDay = fields[2];
				url2click = fields[3];
				StartCoroutine(loadAppOfTheDayIcon(url));				
			}
		}
	}

	/// <summary>
	/// Waits a second, then asks the plugin again; after more than 20 tries the counter resets and
	/// no request is sent.
	/// </summary>
	IEnumerator askAppOfDayAgain ()
	{
		yield return new WaitForSeconds (1f);
		getTryCount ++;
		if (getTryCount > 20)
		{
			getTryCount = 0;
		}
		else
		{
			AndroidPlugin.Zalrivia.sendAppOfTheDay ();
		}
	}
	
	public List<AppOfTheDayItem> lstIOS;
	
	void getIcon (bool forceLocal)
	{
		// askAppOfDayAgain increments this same counter, so its requests count toward the limit of
		// two.
		getTryCount ++;
		if (getTryCount > 2)
			return;
		
		if (succesLoad)
		{
			return;
		}

		lstIOS = new List<AppOfTheDayItem>();
		
		if (File.Exists (Application.persistentDataPath + "/appofdayios") && !forceLocal)
		{
			string txt = File.ReadAllText(Application.persistentDataPath + "/appofdayios");
			string[] lines = txt.Split("\n".ToCharArray());
			
			// A saved list with fewer than three lines, or with no valid entries, is deleted, and
			// the bundled list is used via forceLocal.
			if (lines.Length < 3)
			{
				File.Delete (Application.persistentDataPath + "/appofdayios");
				getIcon(true);
				return;
			}
			
			for (int i = 0; i < lines.Length; i ++)
			{
				if (lines[i] != string.Empty)
				{
					string[] fields = lines[i].Split(";".ToCharArray());
					// Each line reads package;name;store id;icon;weight, and lines with another
					// field count are skipped.
					if (fields.Length == 5)
					{		
						lstIOS.Add (new AppOfTheDayItem (fields[3], fields[0], fields[1], fields[2], int.Parse (fields[4])));
					}					
				}
			}		
			
			if (lstIOS.Count == 0)
			{
				File.Delete (Application.persistentDataPath + "/appofdayios");
				getIcon(true);
				return;
			}
		}
		else
		{
			TextAsset asset = (TextAsset)Resources.Load("appofdayios",typeof(TextAsset));
			string[] lines = asset.text.Split("\n".ToCharArray());
				
			for (int i = 0; i < lines.Length; i ++)
			{
				if (lines[i] != string.Empty)
				{
					string[] fields = lines[i].Split(";".ToCharArray());
					if (fields.Length == 5)
					{		
						lstIOS.Add (new AppOfTheDayItem (fields[3], fields[0], fields[1], fields[2], int.Parse(fields[4])));
					}				
				}
			}	
		}
		
		string currentPackage = PluginScript.Instance.getPName ();
		
		lstIOS = lstIOS.FindAll (x => x.PackageName != currentPackage);
		
		// Gives each app a weight range, so weights 2 and 3 yield ranges 0–2 and 2–5.
		int index = 0 ;
		for (int i = 0; i < lstIOS.Count; i ++)
		{
			lstIOS[i].WeightStart = index;
			index += lstIOS[i].Weight;
			
			lstIOS[i].WeightEnd = index;
		}
		
		// pWeight runs from 1 to the total; with the ranges above, 1 or 2 picks the first app,
		// because both bounds are inclusive, and 3 to 5 picks the second.
		int pWeight = UnityEngine.Random.Range (0, index) + 1;
		
		for (int i = 0; i < lstIOS.Count; i ++)
		{
			if (lstIOS[i].WeightStart <= pWeight && lstIOS[i].WeightEnd >= pWeight)
			{
				currentAppOfDayIos = lstIOS[i];
				break;
			}
		}

		// Reached when no range is hit, for example when every weight is zero.
		if (currentAppOfDayIos == null)
		{
			Debug.LogWarning ("App Of The Day Empty with Weight Method !");
			currentAppOfDayIos = lstIOS[UnityEngine.Random.Range (0, lstIOS.Count)];	
		}
		
		StartCoroutine(loadAppOfTheDayIcon(currentAppOfDayIos.Icon));
		
		StartCoroutine(loadAppListFromWeb());
		// succesLoad stops later getIcon calls once an icon load has started.
		succesLoad = true;
	}
	
	public AppOfTheDayItem currentAppOfDayIos; 
	public bool succesLoad =false;
	public GameObject target;

	public string callback;
	string url = string.Empty;
	string url2click = string.Empty;
	string idAppOfDay = string.Empty;
	
	void OnEnable()
	{
		if (currentAppOfDayIos != null)
			return;
		getTryCount = 0;
		AppOfTheDayReady("NOAPPOFDAY");
	}
	
	public void Clicked()
	{
		if (url2click != string.Empty && url2click != "null")
		{
			AndroidPlugin.Zalrivia.logAppOfDayClick (idAppOfDay);
			Application.OpenURL(url2click);
		}
	}
	
	int getTryCount = 0;
	
	IEnumerator loadAppListFromWeb()
	{
		WWW www = new WWW("http://api.appofday.example/ios/appofdayios.txt");
		yield return www;
		if (www.error == null)
		{
			File.WriteAllText(Application.persistentDataPath + "/appofdayios", www.text);
		}
	}
	
	IEnumerator loadAppOfTheDayIcon(string url)
	{	
		string path = Application.persistentDataPath + "/imgcache/";
		if (!Directory.Exists (path))
		{
			Directory.CreateDirectory(path);
		}
		// The cache file is named by a hash of the URL, so each distinct icon URL gets its own
		// file.
		path += Utils.ToHash(url);
		
		if (File.Exists (path))
		{
			byte[] bytes = File.ReadAllBytes(path);
			Texture2D t = new Texture2D(2, 2, TextureFormat.ARGB32, false);
			t.LoadImage(bytes);
			onloaded(t);
			texture = t;
		}
		else
		{
			WWW www = new WWW(url);
			yield return www;
			if (www.error == null && www.texture != null)
			{
				File.WriteAllBytes(path, www.bytes);
				onloaded(www.texture);
				texture = www.texture;
				// The SendMessage callback fires only after a download, not on a cache hit.
				if (target != null && !string.IsNullOrEmpty(callback))
				{
					target.SendMessage(callback, SendMessageOptions.DontRequireReceiver);
				}
				
			}
		}
	}
}

/// <summary>
/// One app entry; getIcon fills WeightStart and WeightEnd for its weighted pick.
/// </summary>
public class AppOfTheDayItem
{
	public string Icon;
	public string PackageName;
	public string AppName;
	public string AppStoreID;
	public int Weight;
	public int WeightStart;
	public int WeightEnd;

	public AppOfTheDayItem(string icon, string packageName, string appName, string appStoreID, int weigth)
	{
		Icon = icon;
		PackageName = packageName;
		AppName = appName;
		AppStoreID = appStoreID;
		Weight = weigth;
	}
}
