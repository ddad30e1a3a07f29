/*
 * Runs the in-level interface: the pause overlay with its slide animation, the win sequence that
 * saves progress and may award a postcard, the coin reward display, hint use, the sound toggle and
 * navigation. Two fields carry state between calls. fromHint is set when a hint plays the solution
 * and cleared by Reset, and it makes the next win skip coins and streak counters. pauseAnim blocks
 * new pause toggles until the running animation ends. Most actions also send a tracking event
 * naming pack and level as three-digit numbers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class GameUI : MonoBehaviour {

	private static GameUI _i;
	public static GameUI I {
		get {
			if(_i == null)_i = FindObjectOfType(typeof(GameUI)) as GameUI;
			return _i;
		}
	}

	//	Reference

	public GameObject InGameUI;
	public GameObject PauseUI;
	public GameObject WinUI;
	public GameObject tutoUI;
	public GameObject coinsAmount;

	public GameObject Ask4Rate;
	public GameObject BuyHintUI;
	public GameObject CardUI;

	public GameObject PopUpCoins;
	public GameObject PopUpShop;

	public Text txtAmountMissing;
	public Text pauseLabel;
	[Space(20f)]
	public Game GameScript;
	public AnimationCurve OutBackCurve;
	public RectTransform rtLevelSelector;
	public RectTransform rtSound;
	public Toggle toggleSound;
	public RefAudioClip click;

	public UI ui;

	IEnumerator pauseAnim;
	bool fromHint;
	void OnEnable () {
		Reset ();
		// The toggle is checked when effects volume is 0, matching ChangeSFX, which mutes both
		// volumes when it is checked.
		toggleSound.isOn = Globals.I.volume_sfx.val == 0;
		PluginScript.Instance.track("StartLevel/"+(Globals.I.current_pack.ToString("000")+"/"+ Globals.I.current_level.ToString("000")));
	}

	public void Reset(){
		InGameUI.SetActive(true);
		PauseUI.SetActive(false);
		WinUI.SetActive(false);
		fromHint = false;
	}

	//	UI Callers

	public void Pause (bool pause) {
		PluginScript.Instance.track((pause?"Pause/":"Pause/Resume/")+(Globals.I.current_pack.ToString("000")+"/"+ Globals.I.current_level.ToString("000")));
		// The tracking event is sent before this check, so a press during the animation is still
		// tracked but changes nothing.
		if(pauseAnim != null)return;
		if(pause)
			MoreGamesCurtain.Show();
		else
			MoreGamesCurtain.Hide();
		// The shown name is 1-based: pack 0, level 4 gives 01-05.
		string levelName = (Globals.I.current_pack+1).ToString("00")+"-"+(Globals.I.current_level+1).ToString("00");
		pauseLabel.text = TextManager.translate["res_level"].Replace("%1s", levelName);

		PauseUI.SetActive (pause);
		pauseAnim = PauseIE (pause);
		StartCoroutine (pauseAnim);
	}

	/// <summary>
	/// Takes about half a second, since the factor grows by twice the frame time. It moves both
	/// buttons between a shared rest point and their spread positions through the out-back curve,
	/// and clearing pauseAnim at the end lets Pause run again.
	/// </summary>
	IEnumerator PauseIE(bool p){
		float _factor = 0;
		Vector2 pausePos = new Vector2 (-230, 15);

		while (_factor < 1) {
			_factor += Time.deltaTime * 2;

			if(p){
				rtLevelSelector.anchoredPosition = Vector2.Lerp(pausePos, new Vector2(-230, 205), OutBackCurve.Evaluate(_factor));
				rtSound.anchoredPosition = Vector2.Lerp(pausePos, new Vector2(-230, 400), OutBackCurve.Evaluate(_factor));
			}else{
				rtLevelSelector.anchoredPosition = Vector2.Lerp(new Vector2(-230, 205), pausePos, OutBackCurve.Evaluate(_factor));
				rtSound.anchoredPosition = Vector2.Lerp(new Vector2(-230, 400), pausePos, OutBackCurve.Evaluate(_factor));
			}

			yield return new WaitForEndOfFrame();
		}
		pauseAnim = null;
	}

	public void Win(bool fromcard){
		PluginScript.Instance.track("GoodJob/"+(Globals.I.current_pack.ToString("000")+"/"+ Globals.I.current_level.ToString("000")));
		// Levels are numbered across packs at 25 per pack: pack 1, level 4 gives 30, and every
		// sixth such level earns postcard slot 30/6-1 = 4 once.
		int realLevel = Globals.I.current_level + 1 + Globals.I.current_pack * 25;
		if (!fromHint && !fromcard && realLevel % 6 == 0 && !Globals.I.levelCardsUnlock [realLevel / 6 - 1]) {
			Globals.I.levelCardsUnlock [realLevel / 6 - 1] = true;
			// When a postcard is shown, the win screen and the progress saving below are skipped.
			if (UnlockNewPostCard ())
				return;
		}
		if (!fromcard && !PluginUtils.shared.ask4Rate_never.val) {
			// The post-increment compares the old value, so the rating prompt shows on every fifth
			// counted win and the counter then restarts.
			if (Globals.I.askcount_game.val++ == 4) {
				Ask4Rate.SetActive (true);
				Globals.I.askcount_game.val = 0;
			}
		}
		WinUI.SetActive (true);
		int lastLevel;
		// Each pack has two halves tracked apart. Levels 0-8 record into entry pack*2 and levels
		// 9-24 into pack*2+1, each keeping the highest 1-based level reached.
		if(Globals.I.current_level < 9){
			lastLevel = Globals.I.current_level+1;
			Globals.I.last_unlocked_perPack[Globals.I.current_pack*2] = Mathf.Max(lastLevel, Globals.I.last_unlocked_perPack[Globals.I.current_pack*2]);
		}else if(Globals.I.current_level < 25){
			lastLevel = Globals.I.current_level+1;
			Globals.I.last_unlocked_perPack[(Globals.I.current_pack*2)+1] = Mathf.Max(lastLevel, Globals.I.last_unlocked_perPack[(Globals.I.current_pack*2)+1]);
		}
		lastLevel = Globals.I.current_level + (Globals.I.current_pack *25) + 1;
		Globals.I.last_unlocked_global.val = Mathf.Max(Globals.I.last_unlocked_global.val, lastLevel);
		// A hint-aided win resets the streak counters instead of increasing them.
		if (fromHint) {
			ResetRow ();
			return;
		};
		Globals.I.a_sens.val++;
		Globals.I.a_expert.val++;
	}

	public void AddMoney(){
		if(fromHint){
			coinsAmount.SetActive(false);
			return;
		};
		coinsAmount.SetActive(true);
		coinsAmount.GetComponent<Text>().text = "+"+PriceManager.I.reward_levels;
		StartCoroutine (AmountWonIE ());
		Globals.I.coins.val += PriceManager.I.reward_levels;
	}

	/// <summary>
	/// The amount label rises from -35 to 70 and fades from black to transparent over about two
	/// seconds.
	/// </summary>
	IEnumerator AmountWonIE(){
		float _factor = 0;
		RectTransform rt = coinsAmount.GetComponent<RectTransform>();
		Text t = coinsAmount.GetComponent<Text>();
		while (_factor < 1) {
			_factor += Time.deltaTime/2;
			Vector2 newPos = rt.anchoredPosition;
			newPos.y = Mathf.Lerp(-35, 70, _factor);
			rt.anchoredPosition = newPos;
			t.color = Color.Lerp(Color.black, new Color(0, 0, 0, 0), _factor);

			yield return new WaitForEndOfFrame();
		}
	}

	public void ChangeSFX(){
		Globals.I.volume_sfx.val = toggleSound.isOn? 0 : 1;
		Globals.I.volume_music.val = toggleSound.isOn ? 0 : 1;
		SoundEventManager.I.Play (click, 0);
	}

	//	Button's call

	public void ReturnHome(){
		Globals.I.to_level = true;
		HidePub ();
		PluginScript.Instance.track("GoodJob/LevelSelector/"+(Globals.I.current_pack.ToString("000")+"/"+ Globals.I.current_level.ToString("000")));
		SceneManager.LoadScene ("Menu");
	}

	public void ResetRow(){
		Globals.I.a_sens.val = 0;
		Globals.I.a_expert.val = 0;
	}

	public void DirtyRestart(){
		PluginScript.Instance.track((WinUI.activeSelf?"GoodJob/":string.Empty)+"Retry/"+(Globals.I.current_pack.ToString("000")+"/"+ Globals.I.current_level.ToString("000")));
		GameScript.Restart ();
		Reset ();
	}

	public void NextLevel(){
		PluginScript.Instance.track("GoodJob/Next/"+(Globals.I.current_pack.ToString("000")+"/"+ Globals.I.current_level.ToString("000")));
		// At the end of a pack half whose next half is locked, go home instead, unless this is level
		// 24 of the last pack.
		if (Globals.I.current_level == 9 && ! Globals.I.unlockedPack [Globals.I.current_pack * 2 + 1] || Globals.I.current_level == 24 && ! Globals.I.unlockedPack [(Globals.I.current_pack + 1) * 2]) {
			if(Globals.I.current_level == 9 || Globals.I.current_pack + 1 < Globals.I.max_pack){
				ReturnHome ();
				return;
			}
		}
		// Finishing level 24 of the last pack flags the end screen and loads Menu instead of
		// advancing.
		if (Globals.I.current_level == 24 && Globals.I.current_pack + 1 == Globals.I.max_pack) {
			Globals.I.to_endscreen = true;
			SceneManager.LoadScene ("Menu");
			return;
		}
		Globals.I.current_level ++;
		GameScript.Next ();
		Reset ();
	}

	public void PlaySolution(){
		PluginScript.Instance.track("Hint/"+(Globals.I.current_pack.ToString("000")+"/"+ Globals.I.current_level.ToString("000")));
		// With no hints left the purchase panel opens and nothing is spent.
		if (Globals.I.hint_count.val == 0) {
			BuyHintUI.SetActive(true);
			return;
		}
		Globals.I.hint_count.val--;
		Globals.I.a_quick.val++;
		GameScript.PlaySolution ();
		// fromHint stays set until Reset, so the coming win is treated as hint-aided.
		fromHint = true;
	}

	public void AskNeverAgain(){
		PluginUtils.shared.ask4Rate_never.val = true;
	}

	bool UnlockNewPostCard(){
		List<int> toUnlock = new List<int> ();
		for (int i = 0; i < Globals.I.cards.Length; i++) {
			// Level rewards come only from cards neither bought nor gifted; with none left the win
			// goes on without a card.
			if (!Globals.I.unlocked_postCard [i] && !Globals.I.cards[i].buyable && !Globals.I.cards[i].gift)
				toUnlock.Add (i);
		}
		if(toUnlock.Count == 0)return false;
		// One eligible card is picked at random and marked unlocked before the card panel shows
		// it.
		int idCard = toUnlock [Random.Range (0, toUnlock.Count)];
		Globals.PostCardSer p = Globals.I.cards [idCard];
		Globals.I.unlocked_postCard [idCard] = true;
		CardUI.SetActive (true);
		CardUI.GetComponent<NewCardUI> ().AffectCard (p);
		Globals.I.a_epistolary.val++;
		return true;
	}

	public void FromPopupToShop(){
		PopUpCoins.SetActive (false);
		// The shop opens half a second after the coin popup closes; Invoke finds SetShopActive by
		// its name string.
		Invoke ("SetShopActive", .5f);
	}

	void SetShopActive(){
		PopUpShop.SetActive (true);
	}

	/// <summary>
	/// Unity passes false when the app resumes; the game then auto-pauses unless the win or
	/// tutorial screen is up or the UI is animating.
	/// </summary>
	void OnApplicationPause(bool statut){
		if (WinUI.activeSelf || tutoUI.activeSelf)
			return;
		if (!statut && !ui.inAnim) {
			Pause (true);
			GameScript.OnPause ();
		}
	}

	public void ShowPub(){
		// No ad is requested while the rating or hint-purchase panel is open, nor for players who
		// bought the in-app item.
		if(Ask4Rate.activeSelf || BuyHintUI.activeSelf)
			return;
		if (!Globals.I.pref_inAppBuyed.val)
			PluginScript.Instance.showPub (0);
	}


	public void HidePub(){
		if(!Globals.I.pref_inAppBuyed.val)
			PluginScript.Instance.hidePub (0);
	}

}
