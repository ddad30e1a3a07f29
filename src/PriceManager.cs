/*
 * Holds the prices and rewards set in the Inspector and exposes them through static getters on a
 * single instance that survives scene loads.
 */
using UnityEngine;

public class PriceManager : MonoBehaviour
{
	static PriceManager _I;

	static public PriceManager I {
		get {
			if (_I == null)
				_I = FindObjectOfType<PriceManager>();
			return _I;
		}
	}

	[Header("Pack")]
	public int[] price_pack;
	[Header("Cards")]
	public int[] price_cards;
	[Header("Hints")]
	public int[] price_hints;
	[Header("Reward")]
	public int reward_levels;
	public int reward_video;
	public int reward_facebook;
	public int price_level;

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

	/// <summary>
	/// The multiplier depends on Globals.I.current_pack rather than on i: packs 4 to 9 give 1.25 to
	/// 2.5 in steps of 0.25, and any other pack gives 1.
	/// </summary>
	static public int PricePack(int i)
	{
		float more;
		switch (Globals.I.current_pack) {
		case 4:
			more = 1.25f;
			break;
		case 5:
			more = 1.5f;
			break;
		case 6:
			more = 1.75f;
			break;
		case 7:
			more = 2.0f;
			break;
		case 8:
			more = 2.25f;
			break;
		case 9:
			more = 2.50f;
			break;
		default :
			more = 1;
			break;

		}
		// Even indexes cost 10 levels and odd ones 15; with price_level 4 in pack 5, that is 60
		// and 90, truncated to int.
		return (int) ((more * I.price_level) * ((i % 2 == 0) ? 10 : 15));
	}

	static public int PriceCards(int i)
	{
		return I.price_cards [i];
	}

	static public int PriceHint(int i)
	{
		return I.price_hints [i];
	}

	static public int RewardLevel()
	{
		return I.reward_levels;
	}
}
