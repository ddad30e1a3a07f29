/*
 * Supplies icons for intro-screen buttons from a disk cache under persistentDataPath/imgcache and
 * downloads and stores any that are missing. Only the first instance is kept. getImageCache starts
 * a coroutine that reads the cache, downloads or gives up, then hands the bytes, app name and
 * store link to the button. Cache file names are the URL reduced to lowercase letters and digits.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Diagnostics;


using System.Text;
public class IntroScreenImageCacheManager : MonoBehaviour
{
	#region Singleton
	static IntroScreenImageCacheManager instance = null;
	public static IntroScreenImageCacheManager Instance
	{
		get
		{
			return instance;
		}
	}
	
	void Awake()
	{
		if (instance != null && instance != this)
		{ 
			Destroy(this);
			Destroy(this.gameObject); 
			UnityEngine.Debug.Log("Destroy ImageCacheManager instance !");
			return;
		}
		else
		{	
			instance = this;
		}
	}
	#endregion
	
	public string getFilename(string url)
	{
		return Txt2Alphanumeric(url);
	}
	
	public bool isUrlInCache(string url)
	{
		string filename = getFilename(url);
		if (filename == string.Empty)
			return false;
		return System.IO.File.Exists(Application.persistentDataPath + "/imgcache/" + filename);
	}
	
	public void saveImageCache(string url, byte[] b)
	{
		if (b.Length == 0)
		{
			UnityEngine.Debug.LogError("Photo vide");
			return;
		}
		if (!Directory.Exists(Application.persistentDataPath + "/imgcache/"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/imgcache/");
		}
		WriteFully(Application.persistentDataPath + "/imgcache/" + getFilename(url), b);
	}
	
	/*
	 * 
	 * Méthodes publique
	 * 
	 */
	
	public void getImageCache(IntroScreenButton obj, string url, GameObject targetNotify, string callbackFunction, string appName, string urlMarket)
	{
		StartCoroutine(getImageCacheCoroutine(obj, url, targetNotify, callbackFunction, appName, urlMarket));
	}
	
	// La tu demandes pour une URL l'image !
	IEnumerator getImageCacheCoroutine(IntroScreenButton obj, string url, GameObject targetNotify, string callbackFunction, string appName, string urlMarket)
	{
		byte[] b = null;
		// Every path ends with b set. It is empty for no URL or a failed download, so the button
		// still gets its label and link.
		if (string.IsNullOrEmpty(url))
		{
			b = new byte[0];
		}
		else if (isUrlInCache(url))
		{
			string fname = getFilename(url); 
			if (fname == string.Empty)
			{
				b = new byte[0];
			}
			using (FileStream fs = File.OpenRead(Application.persistentDataPath + "/imgcache/" + getFilename(url)))
				b = ReadFully(fs);
			// The notify target is messaged only on a cache hit, not after a download.
			if (targetNotify != null)
			{
				targetNotify.SendMessage(callbackFunction, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			WWW www = new WWW(url);
			// on attend le download :)
			yield return www;
			// puis on cache :)
			if (string.IsNullOrEmpty(www.error))
			{
				// The downloaded texture is stored re-encoded as PNG, not as the raw response
				// bytes.
				b = www.texture.EncodeToPNG();
				saveImageCache(url, b);
			}
			else
			{
				UnityEngine.Debug.LogError("Erreur réseau, pas d'image !");
				b = new byte[0];
			}
		}
		// on affiche coté objet :)
		if (b.Length > 10)
		{
			obj.setImageAndLabelInList(b, appName, urlMarket);
		}
		else
		{
			// Ten bytes or fewer counts as no image, so null is passed and the button keeps its
			// current texture.
			obj.setImageAndLabelInList(null, appName, urlMarket);
		}
	}
	
	public static byte[] ReadFully(Stream input)
	{
		byte[] buffer = new byte[16384];
		using (MemoryStream ms = new MemoryStream())
		{
			int read;
			while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				ms.Write(buffer, 0, read);
			}
			return ms.ToArray();
		}
	}
	
	public static   void WriteFully(string path, byte[] bytes)
	{
		// FileMode.Create overwrites an existing cache file, and FileShare.Read lets readers open
		// it meanwhile.
		using (FileStream SourceStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read)) {
			SourceStream.Write(bytes, 0, bytes.Length);	
		}
	}

	/// <summary>
	/// Trims, lowercases and keeps only ASCII a–z and 0–9, so "Img-01.PNG" becomes "img01png". Null
	/// gives an empty string, which isUrlInCache treats as not cached.
	/// </summary>
	public static string Txt2Alphanumeric(string Text)
	{
		if (Text == null)
			return string.Empty;
		StringBuilder TxtSB = new StringBuilder();
		string TextLow = Text.Trim().ToLower();

		for (int i = 0; i <= TextLow.Length - 1; i++) {
			char Ch = TextLow[i];
			if ("abcdefghijklmnopqrstuvwxyz1234567890".Contains(Ch.ToString())) {
				TxtSB.Append(Ch);
			}
		}
		return TxtSB.ToString();
	}
}
