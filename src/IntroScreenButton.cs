/*
 * One promoted-app entry: it shows a label and an optional icon, and a click with a link set opens
 * that link and reports the click.
 */
using UnityEngine;
using UnityEngine.UI;
using static DrarevioIntroScreen.preHome;

public class IntroScreenButton : MonoBehaviour
{
	public Text label;
	public RawImage _text;
	
	public preHomeItem itemFromApi;
	public string urlClick = string.Empty;
	public string pname = string.Empty;
	
	public void Clicked()
	{
		Debug.Log("click ! ");
		if (urlClick != string.Empty)
		{
			Application.OpenURL(urlClick);
			DrarevioIntroScreen.Instance.preHomeClick(itemFromApi);
		}
	}
	
	public void cleanImageAndLabelInList()
	{
		label.text = string.Empty;
		urlClick = string.Empty;
		_text.texture = null;
	}
	
	public void setImageAndLabelInList(byte[] b,  string text, string urlMarket)
	{
		label.text = text;
		
		if (b != null)
		{
			// LoadImage replaces the 75×75 placeholder size with the image's own size; null bytes
			// leave the previous texture in place.
			Texture2D texture = new Texture2D(75, 75, TextureFormat.ARGB32, false);
			texture.LoadImage(b);
			_text.texture = texture;
		}
		
		urlClick = urlMarket;
	}
}
