using UnityEngine;

public class Globals : MonoBehaviour {
	static Globals _I;

	public int current_level;
	public int current_pack;
	public int max_pack;
	public bool to_level;
	public bool to_endscreen;

	public bool firstLaunch;
	public bool opened;
	public bool boolShopForCard;

	[System.Serializable]
	public class PostCardSer
	{
		public int id;
		public Sprite Background;
		public Color ColorBG;
		public Sprite Char;
		public Vector3 CharPos;
		public Vector3 CharRot;
		public bool withStamp;
		public Vector3 StampPos;
		public Vector3 StampRot;
		public bool withScribbles;
		public Vector3 ScribblesPos;
		public Vector3 ScribblesRot;
		public bool buyable;
		public bool gift;
		
	}
	[Header("PostCards")]
	public PostCardSer[] cards;
	public Sprite[] chars;
	public Sprite[] BG;
	public Color[] BGColors;
	public Vector3[] PosChar;
	public Vector3[] EulerChar;

	[System.Serializable]
	public class AchievementSTR
	{
		[achievment]public string achiev;
		public string res_achiev_title;
		public string res_achiev;
		public ScriptFieldPlayerPreference achiev_pref;
		public int toReach;
		public Sprite img;
		public Sprite bg;
		public Color txtC;
		int id;

		/// <summary>
		/// Registers OnChange on the watched preference and stores the index used for
		/// Globals.I.viewed; Awake passes each entry's array position, so viewed needs an entry for
		/// every achievement.
		/// </summary>
		public void Init(int i)
		{
			achiev_pref.f.addOnChange(OnChange);
			id = i;
		}

		public void OnChange()
		{
			// Runs on every change, but the message appears only the first time the value reaches
			// toReach, because viewed[id] is set right after; the translated title replaces %1s.
			if(achiev_pref.f.val >= toReach && !Globals.I.viewed[id])
			{
				FishScroll.DisplayMessage(TextManager.translate["res_achiev_finish"].Replace("%1s",TextManager.translate[res_achiev_title]));
				Globals.I.viewed[id] = true;
				PluginScript.Instance.track("UnlockAchievement/"+res_achiev);
			}
		}
	}

	[Header("PlayerPrefs")]
	public PlayerPreference askcount_home;
	public PlayerPreference askcount_game;
	public PlayerPreference hint_count;
	public PlayerPreference last_unlocked_global;
	public PlayerPreferenceArrayInt last_unlocked_perPack;
	public PlayerPreferenceArrayBool unlockedPack;
	public PlayerPreferenceFloat volume_sfx;
	public PlayerPreferenceFloat volume_music;
	public PlayerPreferenceTransaction coins;
	public PlayerPreferenceDateTime last_gift;
	public PlayerPreferenceArrayBool unlocked_postCard;
	public PlayerPreferenceBool pref_inAppBuyed;
	public PlayerPreferenceArrayBool levelCardsUnlock;
	
	[Header("Achievements")]
	public AchievementSTR[] Achievements;
	
	
	public PlayerPreferenceArrayBool viewed;

	public PlayerPreference a_social;
	public PlayerPreference a_more_games;
	public PlayerPreference a_curious;
	public PlayerPreference a_toobad;
	public PlayerPreference a_regular;
	public PlayerPreference a_hoard;
	public PlayerPreference a_unstoppable;
	public PlayerPreference a_postage;
	public PlayerPreference a_epistolary;
	public PlayerPreference a_lost;
	public PlayerPreference a_sens;
	public PlayerPreference a_expert;
	public PlayerPreference a_fast;
	public PlayerPreference a_customer;
	public PlayerPreference a_quick;
	public PlayerPreference a_wealth;
	public PlayerPreference a_fortune;
	public PlayerPreference a_vagabond;
	public PlayerPreference a_adventurer;
	public PlayerPreference a_globetrotter;

	public static Globals I {
		get {
			if (_I == null) {
				_I = FindObjectOfType<Globals>();
			}
			return _I;
		}
	}

	void Awake() {
        // A later duplicate destroys its whole GameObject and returns before adding handlers, so
        // the first instance stays the only one.
        if (_I != null && _I!= this) {
            Destroy(this.gameObject);
            return;
        } else {
            _I = this;
        }
        DontDestroyOnLoad(this);

        coins.addOnChange(CheckAchievCoins);
        last_unlocked_global.addOnChange(CheckAchievLevels);
        for(int i = 0; i < Achievements.Length; ++i)
        {
        	Achievements[i].Init(i);
        }

        SetPostCard();
	}

	public void CheckAchievCoins ()
	{
		a_wealth.val = coins.val;
		a_fortune.val = coins.val;
	}


	public void CheckAchievLevels()
	{
		a_vagabond.val = last_unlocked_global.val;
		a_adventurer.val = last_unlocked_global.val;
		a_globetrotter.val = last_unlocked_global.val;
	}

	public void SetPostCard()
	{
		// Card count is chars × (BGColors + BG − 1), and the branches below read BG[0], BG[1] and
		// BG[2], so at least three backgrounds are needed; PriceManager.I.price_cards needs a slot
		// for every card. Example: 4 chars, 3 BG and 2 colors give 16 cards.
		cards = new PostCardSer[chars.Length*(BGColors.Length + BG.Length-1)];
		for(int i = 0; i < cards.Length; ++i)
		{
			PostCardSer p = new PostCardSer();

			p.id = i;

			// The character changes fastest and the background second. With 4 chars, card 9 gets
			// character 1 and background slot 2, which is BG[2] tinted with BGColors[0]. Slots 0
			// and 1 are untinted.
			int charIndex = i%chars.Length;
			int bgIndex = (i/chars.Length)%(BG.Length + BGColors.Length- 1);

			p.Char = chars[charIndex];
			p.CharPos = PosChar[charIndex];
			p.CharRot = EulerChar[charIndex];

			p.withStamp = true;

			p.withScribbles = true;

			if(bgIndex == 0)
			{
				p.Background = BG[0];
				p.ColorBG = Color.white;
			}
			else if(bgIndex == 1)
			{
				p.Background = BG[1];
				p.ColorBG = Color.white;
			}
			else
			{
				p.Background = BG[2];
				p.ColorBG = BGColors[bgIndex-2];
			}

			cards[i] = p;

			// Cards before giftStart are neither gifts nor buyable, the next half are gifts, and
			// the rest are buyable. With 16 cards, giftStart is 3, the gifts are cards 3–10 and
			// buying starts at card 11.
			int totalGiftLength = cards.Length/2;
			int giftStart = cards.Length/5;

			int rest =  cards.Length-totalGiftLength-giftStart;

			Debug.Log(giftStart);

			p.gift = (i >= giftStart) && (i < giftStart+totalGiftLength);
			p.buyable = i >= totalGiftLength+giftStart;

			// Prices rise in tiers of rest/3 cards, and the last tier takes the leftovers. For 16
			// cards, rest is 5 and tierSize is 1, so card 11 costs 20, card 12 costs 25 and cards
			// 13–15 cost 40.
			int tierSize = rest/3;

			if(p.buyable)
			{
				if(i >= totalGiftLength+giftStart + (tierSize*2))
					PriceManager.I.price_cards[i] = 40;
				else if(i >= totalGiftLength+giftStart + tierSize)
					PriceManager.I.price_cards[i] = 25;
				else
					PriceManager.I.price_cards[i] = 20;
			}
		}
	}
}
