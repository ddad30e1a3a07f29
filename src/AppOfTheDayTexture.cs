/*
 * Shows the app-of-the-day icon in the attached RawImage by subscribing to the manager's loaded
 * event while enabled. When AutoCallback is on, it wires its own or its parent's Button and
 * AdvancedButton clicks to the manager's Clicked.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class AppOfTheDayTexture : MonoBehaviour 
{	
	public bool AutoCallback = true;

	// Use this for initialization
    void Start () 
	{
	    if (!AutoCallback)
		{
			return;			
		}
		
	  	 Button pButton = GetComponent<Button>();
	  	 if (pButton == null)
	  	 {
	  	 	pButton = transform.parent.GetComponent<Button>();	
	  	 }
		
		if (pButton != null)
		{
     		pButton.onClick.AddListener(AppOfTheDayU5.Instance.Clicked);
		}
		
		AdvancedButton pButton2 = GetComponent<AdvancedButton>();
		if (pButton2 == null)
		{
			pButton2 = transform.parent.GetComponent<AdvancedButton>();	
		}
			
		if (pButton2 != null)
		{
			pButton2.onClick.AddListener(AppOfTheDayU5.Instance.Clicked);
		}
	}	
	
	void OnEnable()
	{
		// addOnLoaded calls SetTexture at once if an icon is already loaded.
		AppOfTheDayU5.Instance.addOnLoaded(SetTexture);
	}
	
	void OnDisable()
	{
		AppOfTheDayU5.Instance.onloaded -= SetTexture;
	}
	
	public void SetTexture(Texture t)
	{
		GetComponent<RawImage>().enabled = true;
		GetComponent<RawImage>().texture = t;
	}
}
