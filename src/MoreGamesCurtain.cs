/*
 * Promotes up to three app records taken from a remote text list, which is cached on disk for 24
 * hours, by showing their banner images and opening a store page for the one in view. LoadAppList
 * reads or downloads the list, LoadThreeApps and Extract cut it into records and fill the games
 * array, and then each GameInfo loads its own texture. The panel moves vertically between a hidden
 * position (_Y + 150), a collapsed one (_Y) and an open one, while banners slide horizontally.
 * Every animation is held in _anim, which also serves as the busy lock that InAnim reports, and
 * the static Show and Hide act on the single instance reached through I.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using Ionic.Zlib;
using System.IO;

public class MoreGamesCurtain : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>
	/// One app record: its package id, numeric id, image address and the texture once loaded.
	/// </summary>
	private class GameInfo
	{
		public string package;
		public int id;
		private string url_text;
		public Texture texture;

		/// <summary>
		/// Backslashes are stripped from the image address because the list text keeps escaped
		/// slashes as written.
		/// </summary>
		public GameInfo(string p, string t, int i) { package = p; url_text = t.Replace("\\",string.Empty); id = i; }

		/// <summary>
		/// Coroutine that downloads the image; on a download error, texture stays null and the
		/// banner keeps whatever it had.
		/// </summary>
		public IEnumerator LoadTexture()
		{
			WWW www = new WWW(url_text);
			yield return www;
			if (www.error == null) texture = www.texture;
		}

		public override string ToString() {
			return "------ OK "+ package +" "+ url_text;
		}
	}

	static MoreGamesCurtain _I;

	/// <summary>
	/// Returns the cached instance, or the first one found in the scene; it can be null when none
	/// exists.
	/// </summary>
	static MoreGamesCurtain I
	{
		get
		{
			if (_I == null)
				_I = FindObjectOfType<MoreGamesCurtain>();
			return _I;
		}
	}

	RectTransform _rt;
	/// <summary>
	/// The first child's RectTransform is the part that actually moves up and down.
	/// </summary>
	RectTransform rt
	{
		get
		{
			if (_rt == null)
				_rt = transform.GetChild (0).GetComponent<RectTransform> ();
			return _rt;
		}
	}

	/// <summary>
	/// Three slots filled by LoadThreeApps; any slot can stay null when the list has too few valid
	/// records or failed to load.
	/// </summary>
	GameInfo[] games;

	[Space(20)]public Image OpenButton;
	public Sprite spMinus;
	public Sprite spPlus;
	[Space(20)]public GameObject bannerHolder;
	public LayoutElement bannerLayout;
	public float marginLayout;
	public AnimationCurve openingCurve;
	public AnimationCurve inCurve;
	public RawImage banner1;
	public RawImage banner2;
	public RectTransform banner1Transform;
	public RectTransform banner2Transform;
	public RefAudioClip click;

	private Vector3 begin_pos;
	private Vector3 end_pos;

	private bool _setted;
	private bool _open;
	private bool _show;
	private IEnumerator _anim;
	private float _currentFactor;
	/// <summary>
	/// Collapsed y position set by SetHeight: banner height plus marginLayout.
	/// </summary>
	private float _Y;
	private int _gameIndex;
	/// <summary>
	/// Number of frames during which Update keeps recomputing the height before forcing the first
	/// Show.
	/// </summary>
	private int settleFrames = 15;

	/// <summary>
	/// Returns true when there is no instance or any animation is running, so every caller that
	/// checks it stays idle in both cases.
	/// </summary>
	public static bool InAnim { get {return I == null || I._anim != null; }}

	/// <summary>
	/// Keeps one instance across scene loads; a later duplicate destroys its own GameObject.
	/// </summary>
	void Awake ()
	{
		if (_I != null && _I != this)
		{
			Destroy(gameObject);
			return;
		}

		_I = this;

		DontDestroyOnLoad(this);
	}

	void Start ()
	{
		_setted = false;
		// SetHeight runs once shortly after Start, and Update calls it again on each of the first
		// settleFrames frames.
		Invoke ("SetHeight", 0.001f);

		games = new GameInfo[3];
		StartCoroutine (LoadAppList ());
		_gameIndex = 0;
	}

	IEnumerator LoadAppList()
	{
		string txt = null;
		bool cached = false;
		string filename = Application.persistentDataPath + "cache.txt";
		// The cache is used only if the file exists, is not empty and was written less than 24
		// hours ago; otherwise the list is downloaded.
		if (File.Exists (filename) && File.ReadAllText (filename).Length > 0)
		{
			if (File.GetLastWriteTime (filename).AddHours (24) > System.DateTime.Now)
			{
				txt = File.ReadAllText (filename);
				LoadThreeApps (txt);
				cached = true;
			}
		}

		if (!cached)
		{
			WWW www = new WWW ("http://api.studio.example/ios/milestones.txt");
			yield return www;
			if (www.error == null)
			{
				// The body is gunzipped only when the Content-Encoding header mentions gzip; in
				// every other case the plain text of the response is used.
				if (www.responseHeaders.ContainsKey("CONTENT-ENCODING"))
				{
					string encoding = www.responseHeaders["CONTENT-ENCODING"];
					if (encoding.Contains("gzip")) {
						txt = GZipStream.UncompressString(www.bytes);
					}
				}
				if (txt == null) txt = www.text;
				// Each successful download overwrites the cache, which restarts its 24-hour
				// window.
				File.WriteAllText(filename, txt);
			}
		}

		// With no cache and a failed download, the games array stays empty, so the banners and
		// OpenFile do nothing.
		if (txt == null)
			yield break;

		LoadThreeApps (txt);

		// Textures load one after another; only slots 0 and 1 go straight into the banners, while
		// slot 2 appears only when paging.
		for (int i=0; i<3; ++i){
			if (games [i] == null)
				continue;
			yield return StartCoroutine (games [i].LoadTexture ());
			if (i == 0) {
				banner1.texture = games [0].texture;
				banner1.color = Color.white;
			} else if (i == 1) {
				banner2.texture = games [1].texture;
				banner2.color = Color.white;
			}
		}
	}

	void LoadThreeApps (string txt)
	{
		System.Collections.Generic.List<string> set = new System.Collections.Generic.List<string> ();
		// Each pass cuts off everything from the last "id" key onward after keeping that tail. The
		// result is one chunk per record, collected from last to first.
		for (string check = "\"id\"", target = txt; target.IndexOf(check) >= 0; target = target.Remove(target.LastIndexOf(check)))
		{
			int index = target.IndexOf (check);
			if (index != 0)
				target = target.Remove(0, index);
			string toAdd = target.Substring(target.LastIndexOf(check));
			set.Add(toAdd);
		}
		set.Reverse ();
		// Up to three records are drawn at random without repeats; a record that fails to parse is
		// dropped and the same slot is tried again, until the list runs out.
		for (int i = 0; i < 3 && set.Count > 0; ++i)
		{
			int index = Random.Range (0, set.Count);
			string record = set [index];
			set.RemoveAt(index);
			string package = Extract (record, "\"package\"", 11, "\"publish\"", 2);
			string url = Extract (record, "\"feature\"", 11, "\"category\"", 2);
			string id_s = Extract (record, "\"id\"", 6, ",", 1);

			int id;
			if (package == null || url == null || id_s == null || !int.TryParse (id_s, out id))
			{
				--i;
				continue;
			}

			games[i] = new GameInfo(package, url, id);
		}
	}

	/// <summary>
	/// Returns the text between startKey shifted right by startOffset and endKey shifted left by
	/// endOffset, each key being the first match in the whole record. For
	/// "package":"com.x","publish", the key is at 0, so start is 0+11=11, "publish" is at 18, so
	/// end is 18−2=16, and the result is "com.x". It returns null when a key is missing or the
	/// range is inverted.
	/// </summary>
	private static string Extract (string s, string startKey, int startOffset, string endKey, int endOffset)
	{
		int start = s.IndexOf (startKey);
		int end = s.IndexOf (endKey);
		if (start < 0 || end < 0)
			return null;
		start += startOffset;
		end -= endOffset;
		if (start > s.Length || end < start || end > s.Length)
			return null;
		return s.Substring (start, end - start);
	}

	/// <summary>
	/// Toggles the panel between open and collapsed, swaps the button sprite and records an
	/// analytics event; it is ignored while any animation runs.
	/// </summary>
	public void ShowMoreGames()
	{
		if (InAnim) return;
		_open = !_open;
		OpenButton.sprite = (_open) ? spMinus : spPlus;
		_anim = AnimationOpen ();
		if (HomeUI.I != null)
			HomeUI.I.ShowVeil ();
		PluginScript.Instance.track ("SliderMoreGames/" + ((_open) ? "Open/" : "Close/"));
		StartCoroutine (_anim);
	}

	/// <summary>
	/// Moves the index forward while the visible banner slides out to the left and banner2 comes in
	/// from the right.
	/// </summary>
	public void PreviousBanner()
	{
		if (InAnim) return;
		// Paging wraps over the three slots, so (_gameIndex+1)%3 goes 0→1→2→0. The incoming image is
		// loaded into banner2 before it slides in.
		banner2.texture = (games [(_gameIndex + 1) % 3] != null) ? games [(_gameIndex + 1) % 3].texture : null;
		_gameIndex = (_gameIndex + 1) % 3;
		_anim = AnimationPrevious ();
		StartCoroutine (_anim);
	}

	/// <summary>
	/// Moves the index backward with wraparound (0→2→1→0), loads that slot into banner2 and slides
	/// it in from the left.
	/// </summary>
	public void NextBanner()
	{
		if (InAnim) return;
		_gameIndex = (_gameIndex == 0) ? 2 : _gameIndex - 1;
		banner2.texture = (games [_gameIndex] != null) ? games [_gameIndex].texture : null;
		_anim = AnimationNext ();
		StartCoroutine (_anim);
	}

	/// <summary>
	/// Banner height is the holder's width divided by 1.92, so a width of 960 gives 500; with
	/// marginLayout 20, _Y is 520 and the panel is parked at 670, hidden.
	/// </summary>
	void SetHeight ()
	{
		bannerLayout.preferredHeight = bannerHolder.GetComponent<RectTransform> ().sizeDelta.x / 1.92f;
		//600x312
		Vector3 tmp = Vector3.zero;
		tmp.y = bannerLayout.preferredHeight + marginLayout;
		_Y = tmp.y;
		tmp.y += 150;
		rt.anchoredPosition = tmp;
		_setted = true;
		// It stays hidden while the daily gift or rating panel is up; otherwise it is shown only
		// if an animation is already pending.
		if (HomeUI.I != null && (HomeUI.I.DailyGift.activeSelf || HomeUI.I.Ask4Rate.activeSelf))
		{
			Hide();
		} else if (HomeUI.I != null && _anim != null)
			Show();
	}

	/// <summary>
	/// Opens the store page for the banner in view, with the package id URL-escaped, and counts the
	/// visit; it does nothing mid-animation or on an empty slot.
	/// </summary>
	public void OpenFile()
	{
		if (_anim != null || games [_gameIndex] == null)
			return;
		Application.OpenURL ("http://play.google.com/store/apps/details?id=" + System.Uri.EscapeDataString (games [_gameIndex].package));
		Globals.I.a_more_games.val += 1;
	}

	public void uHide()
	{
		Hide ();
	}

	/// <summary>
	/// If a show animation is running, it is stopped and the panel jumps straight to the hidden
	/// position; otherwise a shown panel animates out.
	/// </summary>
	public static void Hide()
	{
		if (I == null) return;
		if (InAnim && I._show)
		{
			I.StopCoroutine(I._anim);
			I._anim = null;
			I._show = false;
			Vector3 tmp = Vector3.zero;
			tmp.y = I._Y + 150;
			I.rt.anchoredPosition = tmp;
		} else {
			if (!I._show) return;
			I._show = false;
			I._anim = I.AnimationShow();
			I.StartCoroutine(I._anim);
		}
	}

	public void uShow()
	{
		Show ();
	}

	/// <summary>
	/// Does nothing while the daily gift, rating or level-selector panel is active, mid-animation,
	/// before SetHeight has run, or when the panel is already shown.
	/// </summary>
	public static void Show()
	{
		if (HomeUI.I != null && (HomeUI.I.DailyGift.activeSelf || HomeUI.I.Ask4Rate.activeSelf || HomeUI.I.LevelSelector.activeSelf))
			return;
		if (InAnim || !I._setted || I._show) return;
		I._show = true;
		I._anim = I.AnimationShow();
		I.StartCoroutine (I._anim);
	}

	/// <summary>
	/// Runs the factor from 0 to 1 in about half a second; opening moves y from _Y toward _Y·(1 −
	/// curve), and closing plays the curve in reverse.
	/// </summary>
	IEnumerator AnimationOpen()
	{
		_currentFactor = 0;
		while (_currentFactor < 1)
		{
			_currentFactor += Time.deltaTime * 2;
			Vector3 newPos = rt.anchoredPosition;
			if (_open)
				newPos.y = _Y - _Y * openingCurve.Evaluate(_currentFactor);
			else
				newPos.y = _Y - _Y * openingCurve.Evaluate(1f - _currentFactor);
			rt.anchoredPosition = newPos;
			yield return new WaitForEndOfFrame();
		}
		_anim = null;
	}

	IEnumerator AnimationPrevious ()
	{
		_currentFactor = 0;
		// Each banner slides by its own width, so the outgoing one ends just off-screen as the
		// incoming one reaches the origin.
		Vector2 toPos1 = new Vector2 (-banner1Transform.sizeDelta.x, 0);
		Vector2 fromPos2 = new Vector2 (banner2Transform.sizeDelta.x, 0);
		while (_currentFactor < 1)
		{
			_currentFactor += Time.deltaTime * 3;
			banner1Transform.anchoredPosition = Vector2.Lerp(Vector2.zero, toPos1, _currentFactor);
			banner2Transform.anchoredPosition = Vector2.Lerp(fromPos2, Vector2.zero, _currentFactor);
			yield return new WaitForEndOfFrame();
		}
		// After the slide, the references are swapped so that banner1 and banner1Transform always
		// mean the visible banner and banner2 the spare.
		RectTransform swapTransform = banner1Transform;
		banner1Transform = banner2Transform;
		banner2Transform = swapTransform;
		RawImage swapImage = banner1;
		banner1 = banner2;
		banner2 = swapImage;
		_anim = null;
	}

	IEnumerator AnimationNext ()
	{
		_currentFactor = 0;
		Vector2 toPos1 = new Vector2 (banner1Transform.sizeDelta.x, 0);
		Vector2 fromPos2 = new Vector2 (-banner2Transform.sizeDelta.x, 0);
		while (_currentFactor < 1)
		{
			_currentFactor += Time.deltaTime * 3;
			banner1Transform.anchoredPosition = Vector2.Lerp(Vector2.zero, toPos1, _currentFactor);
			banner2Transform.anchoredPosition = Vector2.Lerp(fromPos2, Vector2.zero, _currentFactor);
			yield return new WaitForEndOfFrame();
		}
		RectTransform swapTransform = banner1Transform;
		banner1Transform = banner2Transform;
		banner2Transform = swapTransform;
		RawImage swapImage = banner1;
		banner1 = banner2;
		banner2 = swapImage;
		_anim = null;
	}

	/// <summary>
	/// Moves y between _Y (shown) and _Y + 150 (hidden) using inCurve; the direction comes from
	/// _show, which Show and Hide set before starting it.
	/// </summary>
	IEnumerator AnimationShow()
	{
		_currentFactor = 0;
		while (_currentFactor < 1)
		{
			_currentFactor += Time.deltaTime * 2;
			Vector2 newPos = rt.anchoredPosition;
			if (_show)
				newPos.y = _Y + 150 * inCurve.Evaluate(1f - _currentFactor);
			else
				newPos.y = _Y + 150 * inCurve.Evaluate(_currentFactor);
			rt.anchoredPosition = newPos;
			yield return new WaitForEndOfFrame();
		}
		_anim = null;
	}

	void Update()
	{
		// Escape closes the panel only when it is open.
		if (Input.GetKeyDown (KeyCode.Escape) && _open)
			ShowMoreGames ();
		if (settleFrames > 0)
		{
			settleFrames--;
			SetHeight ();
			// Once the settling frames run out, any animation is cancelled and _show is reset, so
			// the Show call below always starts from the hidden state.
			if (settleFrames == 0)
			{
				if (_anim != null)
					StopCoroutine(_anim);
				_anim = null;
				_show = false;
				Show();
			}
		}
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		begin_pos = eventData.position;
	}

	/// <summary>
	/// A drag longer than 50 pixels counts as a swipe: left to right calls NextBanner, any other
	/// direction calls PreviousBanner.
	/// </summary>
	public void OnPointerUp (PointerEventData eventData)
	{
		if (InAnim)
			return;
		end_pos = eventData.position;
		if (Mathf.Abs (Vector3.Distance (begin_pos, end_pos)) > 50)
		{
			SoundEventManager.I.Play (click);
			if (begin_pos.x < end_pos.x)
				NextBanner ();
			else
				PreviousBanner ();
		}
	}
}
