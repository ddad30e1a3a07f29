/*
 * Drives the home scene's menus. On Start it picks the screen to open from flags in Globals, works
 * out the current pack and level from global progress, and may show the rating popup or the daily
 * gift. GoTo changes screens and keeps one active panel in current_ui. The level selector pages
 * through packs of 25 levels, each split into a 10-level half and a 15-level half that are bought
 * separately with coins; SetPack and SetLevels redraw it from Globals after every change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;
using System;
using System.Linq;

public class HomeUI : MonoBehaviour {
	
	private static HomeUI _I;
	/// <summary>
	/// Looks up the first HomeUI in the scene on first use and caches it; the static helpers below
	/// all go through this.
	/// </summary>
	public static HomeUI I { get { if(_I == null) { _I = FindObjectOfType<HomeUI>(); } return _I; } }
	
	#region INSPECTOR
	[Header("Screens")]
	public GameObject MoreGamesVeil;
	public GameObject Home;
	public GameObject LevelSelector;
	public GameObject DailyGift;
	public GameObject EndScreen;
	public GameObject Ask4Rate;
	public GameObject PopUpCoins;
	public GameObject PopUpShop;
	public GameObject CardGallery;
	
	[Header("Level Selector")]
	public LevelButton[] levelButtons;
	public LevelButton LastButton;
	public Image leftArrow;
	public Image rightArrow;
	public Text txtPack;
	public Toggle[] vignettePack;
	
	public GameObject topLock;
	public GameObject botLock;
	public Text topLabel;
	public Text botLabel;
	
	public Text txtAmountMissing;
	
	[Header("Settings")]
	public Toggle toggleSound;
	public Toggle toggleMusic;
	
	[Header("Daily Gift")]
	public Text reward;
	public GameObject NewCard;
	/// <summary>
	/// Set to 1 by CheckLastGift once the player has progress and the gift has not been handled
	/// this session; CanOpenChest reports whether it is above zero.
	/// </summary>
	public int toOpen = 0;
	public bool videoWatched;
	public Text newCardTxt;
	
	#endregion
	#region INTERNAL
	/// <summary>
	/// The one panel currently shown. GoTo hides it before switching, so it must be set before any
	/// GoTo call, which every branch of Start does.
	/// </summary>
	GameObject current_ui;
	
	public RefAudioClip music;
	public RefAudioClip click;
	public RefAudioClip buy;
	#endregion
	
	public void Start() {
		
		// A toggle that is on means muted: a volume of 0 turns it on, and ChangeSFX and
		// ChangeMusic write the reverse mapping.
		toggleSound.isOn = Globals.I.volume_sfx.val == 0f;
		toggleMusic.isOn = Globals.I.volume_music.val == 0f;
		
		SoundEventManager.I.PlayLoop(music, 0f, 0f);
		
		if(Globals.I.to_level) {
			Globals.I.to_level = false;
			LevelSelector.SetActive(true);
			current_ui = LevelSelector;
			MoreGamesCurtain.Hide();
		} else if(Globals.I.to_endscreen) {
			EndScreen.SetActive(true);
			current_ui = EndScreen;
			MoreGamesCurtain.Hide();
		} else {
			Home.SetActive(true);
			current_ui = Home;
			
			if(!PluginUtils.shared.ask4Rate_never.val) {
				
				var p = Globals.I.askcount_home;
				
				// Postfix increment: count holds the value before it is raised, so starting from 0
				// the popup opens on the tenth Home visit, and then the counter is reset.
				int count = p.val ++;
				
				if(count == 9) {
					Ask4Rate.SetActive(true);
					MoreGamesCurtain.Hide();
					Globals.I.askcount_home.val = 0;
				}
			}
		}
		
		Globals.I.unlockedPack[0] = true;
		
		// Progress is one global level index with 25 levels per pack; for example, 37 gives pack
		// 1, level 12.
		Globals.I.current_level = Globals.I.last_unlocked_global.val % 25;
		Globals.I.current_pack = Globals.I.last_unlocked_global.val / 25;
		
		txtPack.text = TextManager.translate["res_pack"].Replace("%1s", (Globals.I.current_pack + 1).ToString());
		
		// This default gives the second half of SetLevels a button to demote even when no
		// first-half button was selected.
		LastButton = levelButtons[0];
		
		for(int i = 0; i < vignettePack.Length; i ++) {
			vignettePack[i].gameObject.SetActive(i < Globals.I.max_pack);
		}
		
		SetLevels();
		SetPack();
		
		CheckLastGift();
		
	}
	
	public void UnlockFacebook() {// Button
		Globals.I.a_social.val++;
	}
	
	public void ShowVeil() {// Button
		MoreGamesVeil.SetActive(!MoreGamesVeil.activeSelf);
	}
	
	public void OnQuit() {// Button
		Application.Quit();
	}
	
	public void GoTo(GameObject o) {
		
		if((o == LevelSelector) && (current_ui == Home) && (Globals.I.last_unlocked_global.val == 0)) {
			MoreGamesCurtain.Hide();
			SoundEventManager.I.StopLoopNow(music);
			SceneManager.LoadScene("Main");
			return;
		}
		
		current_ui.SetActive(false);
		current_ui = o;
		// Invoke finds the method by name, so renaming InvokeActivate silently breaks the delayed
		// show; the new panel appears one second after the old one is hidden.
		Invoke("InvokeActivate", 1f);
	}
	
	private void InvokeActivate() {
		current_ui.SetActive(true);
	}
	
	
	public void ShowMoreGames() {
		MoreGamesCurtain.Show();
	}
	public void HideMoreGames() {
		MoreGamesCurtain.Hide();
	}
	
	public void LaunchLevel() {
		MoreGamesCurtain.Hide();
		SoundEventManager.I.StopLoopNow(music);
		SceneManager.LoadScene("Main");
	}
	
	public void NextPack() {
		
		if(Globals.I.current_pack == Globals.I.max_pack) {
			return;
		}
		
		Globals.I.current_pack ++;
		
		SetPack();
		SetLevels();
	}
	
	public void PreviousPack() {
		
		if(Globals.I.current_pack == 0) {
			return;
		}
		
		Globals.I.current_pack --;
		
		SetPack();
		SetLevels();
	}
	
	private void SetPack() {
		
		for(int i = 0; i < Globals.I.max_pack; i ++) {
			vignettePack[i].isOn = (i == Globals.I.current_pack);
		}
		
		// Each pack owns two entries in unlockedPack: index pack*2 for its first ten levels and
		// pack*2+1 for the other fifteen, so pack 1 uses 2 and 3.
		topLock.SetActive(!Globals.I.unlockedPack[Globals.I.current_pack * 2]);
		botLock.SetActive(!Globals.I.unlockedPack[Globals.I.current_pack * 2 + 1]);
		topLabel.text = PriceManager.PricePack(Globals.I.current_pack * 2).ToString();
		botLabel.text = PriceManager.PricePack(Globals.I.current_pack * 2 + 1).ToString();
		txtPack.text = TextManager.translate["res_pack"].Replace("%1s", (Globals.I.current_pack + 1).ToString());
		
		
		leftArrow.enabled = Globals.I.current_pack > 0;
		
		rightArrow.enabled = Globals.I.current_pack < Globals.I.max_pack - 1;
	}
	
	/// <summary>
	/// Recomputes every level button of the current pack from global progress: levels before the
	/// reached one become AVAILABLE, the reached one SELECTED, later ones LOCKED, and a locked half
	/// locks all its buttons.
	/// </summary>
	public void SetLevels() {
		
		if(!Globals.I.unlockedPack[Globals.I.current_pack * 2]) {
			for(int i = 0; i < 10; i ++) {
				levelButtons[i].state = LevelButton.ButtonState.LOCKED;
			}
		} else {
			
			int level = Globals.I.last_unlocked_global.val;
			
			// If progress has already run into the locked second half, the selection is pulled
			// back one so the last playable level is selected; pack 0 with progress 10 selects
			// button 9.
			if(!Globals.I.unlockedPack[Globals.I.current_pack * 2 + 1]) {
				if(Globals.I.last_unlocked_global.val >= 10 + Globals.I.current_pack * 25) {
					level --;
				}
			}
			
			for(int i = 0; i < 10; i ++) {
				
				int globalLevel = i + Globals.I.current_pack * 25;
				
				LevelButton lb = levelButtons[i];
				
				if(globalLevel == level) {
					lb.state = LevelButton.ButtonState.SELECTED;
					LastButton = lb;
				} else {
					lb.state = globalLevel < level ? LevelButton.ButtonState.AVAILABLE : LevelButton.ButtonState.LOCKED;
				}
			}
		}
		
		
		// Buttons 10 to 24 map to the second half; when progress has passed into the next pack's
		// still-locked first half, the selection is pulled back to button 24.
		if(!Globals.I.unlockedPack[Globals.I.current_pack * 2 + 1]) {
			for(int i = 10; i < 25; i ++) {
				levelButtons[i].state = LevelButton.ButtonState.LOCKED;
			}
		} else {
			
			int level = Globals.I.last_unlocked_global.val;
			
			if(!Globals.I.unlockedPack[(Globals.I.current_pack + 1) * 2]) {
				if(Globals.I.last_unlocked_global.val >= 25 + Globals.I.current_pack * 25) {
					level --;
				}
			}
			
			for(int i = 10; i < 25; i ++) {
				
				int globalLevel = i + Globals.I.current_pack * 25;
				
				LevelButton lb = levelButtons[i];
				
				if(globalLevel == level) {
					// Only one button may be SELECTED, so the one picked earlier (in the first
					// half, or the default) is demoted first.
					LastButton.state = LevelButton.ButtonState.AVAILABLE;
					
					lb.state = LevelButton.ButtonState.SELECTED;
					LastButton = lb;
				} else {
					lb.state = globalLevel < level ? LevelButton.ButtonState.AVAILABLE : LevelButton.ButtonState.LOCKED;
				}
			}
		}
		
	}
	
	public AdvancedButton topBtn;
	public AdvancedButton botBtn;
	
	/// <summary>
	/// Buys the current pack's first half. Without enough coins it shows the shortfall (price 300
	/// with 120 coins shows 180) and leaves trackToShop set; otherwise it deducts the price,
	/// unlocks the half and redraws the buttons.
	/// </summary>
	public void UnlockTop() {
		
		if(Globals.I.coins.val < PriceManager.PricePack(Globals.I.current_pack * 2)) {
			PopUpCoins.SetActive(true);
			int missingCoins = PriceManager.PricePack(Globals.I.current_pack * 2) - Globals.I.coins.val;
			txtAmountMissing.text = TextManager.translate["res_missing"].Replace("%1s", missingCoins.ToString());
			topBtn.clipSound = click;
			PluginScript.Instance.track("LevelSelector/NotEnoughCoins/" + (Globals.I.current_pack * 2).ToString("000"));
			trackToShop = "LevelSelector/NotEnoughShop/" + (Globals.I.current_pack * 2).ToString("000");
			Globals.I.boolShopForCard = false;
			return; 
		}
		
		topBtn.clipSound = buy;
		Globals.I.unlockedPack[Globals.I.current_pack * 2] = true;
		
		Globals.I.coins.val -= PriceManager.PricePack(Globals.I.current_pack * 2);
		
		topLock.SetActive(false);
		trackToShop = "LevelSelector/Unlock/" + (Globals.I.current_pack * 2).ToString("000");
		SetLevels();
		
		if(Globals.I.unlockedPack[Globals.I.current_pack * 2 + 1]) {
			Globals.I.a_unstoppable.val ++;
		}
	}
	
	public void UnlockBot() {
		
		if(Globals.I.coins.val < PriceManager.PricePack(Globals.I.current_pack * 2 + 1)) {
			PopUpCoins.SetActive(true);
			int missingCoins = PriceManager.PricePack(Globals.I.current_pack * 2 + 1) - Globals.I.coins.val;
			txtAmountMissing.text = TextManager.translate["res_missing"].Replace("%1s", missingCoins.ToString());
			botBtn.clipSound = click;
			PluginScript.Instance.track("LevelSelector/NotEnoughCoins/" + (Globals.I.current_pack * 2 + 1).ToString("000"));
			trackToShop = "LevelSelector/NotEnoughShop/" + (Globals.I.current_pack * 2 + 1).ToString("000");
			Globals.I.boolShopForCard = false;
			return; 
		}
		
		botBtn.clipSound = buy;
		Globals.I.unlockedPack[Globals.I.current_pack * 2 + 1] = true;
		
		Globals.I.coins.val -= PriceManager.PricePack(Globals.I.current_pack * 2 + 1);
		
		botLock.SetActive(false);
		SetLevels();
		
		trackToShop = "LevelSelector/Unlock/" + (Globals.I.current_pack * 2 + 1).ToString("000");
		
		if(Globals.I.unlockedPack[Globals.I.current_pack * 2]) {
			Globals.I.a_unstoppable.val ++;
		}
	}
	/// <summary>
	/// Tracking event set by UnlockTop and UnlockBot, sent when the player goes from the coin popup
	/// to the shop.
	/// </summary>
	public string trackToShop;
	
	public void FromPopupToShop() {
		PluginScript.Instance.track(trackToShop);
		PopUpCoins.SetActive(false);
		Invoke("SetShopActive", 0.5f);
	}
	
	private void SetShopActive(){
		PopUpShop.SetActive(true);
	}
	
	public void ChangeSFX() {
		Globals.I.volume_sfx.val = toggleSound.isOn ? 0f : 1f;
		SoundEventManager.I.Play(click, 0f);
	}
	
	public void ChangeMusic() {
		Globals.I.volume_music.val = toggleMusic.isOn ? 0f : 1f;
		
		SoundEventManager.I.Play(click, 0f);
	}
	
	private void CheckLastGift() {
		
		// A check waiting for the rating popup's answer runs once.
		PluginUtils.shared.Ask4RateNoEvent.RemoveListener(CheckLastGift);
		PluginUtils.shared.Ask4RateYesEvent.RemoveListener(CheckLastGift);
		
		// With no progress yet, or when the gift was already handled this session, the gift clock
		// just restarts from now, so the first gift waits for a later day.
		if((Globals.I.last_unlocked_global.val == 0) || Globals.I.opened) {
			Globals.I.opened = true;
			Globals.I.last_gift.val = DateTime.Now;
			return;
		}
		toOpen = 1;
		
		// A gift needs both a new calendar day and at least 12 hours since the last one; a last
		// gift at 22:00 with now at 08:00 the next day is only 10 hours, so nothing shows.
		if(Globals.I.last_gift.val.Date != System.DateTime.Now.Date) {
			if(Globals.I.last_gift.val.AddHours(12d) <= System.DateTime.Now) {
				
				// The rating popup is open, so the check is retried when it is answered.
				if(Ask4Rate.activeSelf) {
					
					// WAITING POPUP TO CLOSE
					
					PluginUtils.shared.Ask4RateNoEvent.AddListener(CheckLastGift);
					
					PluginUtils.shared.Ask4RateYesEvent.AddListener(CheckLastGift);
				} else {
					MoreGamesCurtain.Hide();
					
					DailyGift.SetActive(true);
					Globals.I.last_gift.val = DateTime.Now;
					Globals.I.firstLaunch = false;
					
					// SCHEDULE NOTIF FOR TOMORROW
					LocalNotif.I.addNotif(new NotifParams(Globals.I.last_gift.val.AddHours(24d), TextManager.translate["res_notif_new_gift"], "Notif/Gift"));
				}
			}
		}
	}
	
	public static void ShowReward(string s) {
		I.reward.gameObject.SetActive(true);
		I.reward.text = s;
		I.StartCoroutine(I.rewardAnim());
	}
	
	private IEnumerator rewardAnim() {
		float _factor = 0f;
		RectTransform rt = reward.GetComponent<RectTransform>();
		while(_factor < 1f) {
			// Dividing by 2 makes the factor reach 1 after about two seconds, moving the label
			// from y 0 to 140 while it fades from black to transparent.
			_factor += Time.deltaTime / 2f;
			
			Vector2 newPos = rt.anchoredPosition;
			newPos.y = Mathf.Lerp(0f, 140f, _factor);
			rt.anchoredPosition = newPos;
			reward.color = Color.Lerp(Color.black, new Color(0f, 0f, 0f, 0f), _factor);
			
			yield return new WaitForEndOfFrame();
		}
		reward.gameObject.SetActive(false);
	}
		
	public static void ShowNewCard() {
		I.UnlockNewPostCard();
	}
	
	/// <summary>
	/// Picks a random locked postcard flagged as a gift, marks it unlocked and shows it. At least
	/// one such card must remain: with an empty list, Random.Range(0, 0) returns 0 and indexing the
	/// list throws.
	/// </summary>
	private void UnlockNewPostCard() {
		// LOCK NUMBERS BETWEEN 0 AND PostCards.Length(in a list)
		List<int> lockedNumbers = new List<int>();
		for(int i = 0; i < Globals.I.cards.Length; ++i) {
			if(!Globals.I.unlocked_postCard[i] && Globals.I.cards[i].gift) {
				lockedNumbers.Add(i);
			}
		}
		
		// PICK RANDOM INDEX IN THIS LIST
		int cardIndex = lockedNumbers[UnityEngine.Random.Range(0, lockedNumbers.Count)];
		
		// UNLOCK IT
		Globals.PostCardSer newPostCard = Globals.I.cards[cardIndex];
		Globals.I.unlocked_postCard[cardIndex] = true;
		
		NewCard.SetActive(true);
		newCardTxt.text = TextManager.translate["res_newpostcard"];
		NewCard.GetComponent<NewCardUI>().AffectCard(newPostCard);
	}
	
	public void DisplayNewCard(Globals.PostCardSer card) {
		NewCard.SetActive(true);
		newCardTxt.text = TextManager.translate["res_newpostcard"];
		NewCard.GetComponent<NewCardUI>().AffectCard(card);
	}
	
	public void DisplayCard(Globals.PostCardSer card) {
		NewCard.SetActive(true);
		newCardTxt.text = string.Empty;
		NewCard.GetComponent<NewCardUI>().AffectCard(card);
	}
	
	public static bool CanOpenChest() {
		return I.toOpen > 0;
	}
	
	
	public void AskNeverAgain() {
		PluginUtils.shared.ask4Rate_never.val = true;
	}
	
	/// <summary>
	/// Clears progress and relocks every pack half except index 0, which stays unlocked as in
	/// Start.
	/// </summary>
	public void ResetAll() {
		Globals.I.last_unlocked_global.val = 0;
		
		Globals.I.unlockedPack[0] = true;
		
		for(int i = 1; i < (Globals.I.max_pack * 2); i++) {
			Globals.I.unlockedPack[i] = false;
		}
	}
	
	public void ShowPub() {
		
		if(!Globals.I.pref_inAppBuyed.val) {
			PluginScript.Instance.showPub(0);
		}
	}
	
	public void HidePub() {
		if(!Globals.I.pref_inAppBuyed.val) {
			PluginScript.Instance.hidePub(0);
		}
	}
	
	public void DisplayPub() {
		if(!LevelSelector.activeSelf) {
			ShowPub();
		}
	}
}
