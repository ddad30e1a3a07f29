/*
 * Shows a splash logo, then loads the next scene in the background and fades out. Awake picks the
 * scene from a launch count kept in PlayerPrefs. Start raises that count and runs startFade(true).
 * When that fade ends it starts the additive scene load. Update watches the load and, once it is
 * done, runs startFade(false) a single time. That fade clears both images and then destroys this
 * object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using AndroidPlugin;

public class DrarevioLoading : MonoBehaviour
{
    [Header("Settings")]
    public int displayIntroSceneAfterXLaunch;
    [Header("Touch and I break your legs")]
    public RawImage back;
    public Image mainLogo;
    
    [Space(10)]
    private int SceneToLoadIndex = 1;
    private int MainGameSceneIndex = 2;
    private int IntroSceneIndex = 1;
    private float duration = 1.5f;
    private AsyncOperation asyncOp;
    private bool startedFadeOut = false;
    
    private void Awake()
    {
        // Awake runs before Start raises the count, so this reads the count from before this
        // launch. With displayIntroSceneAfterXLaunch at 3, launches one to three load the main
        // game scene and the fourth loads the intro, unless Core.IsAmazon() returns true.
        if (getlaunchCount() >= displayIntroSceneAfterXLaunch && !Core.IsAmazon())
        {
            SceneToLoadIndex = IntroSceneIndex;
        }
        else
        {
            SceneToLoadIndex = MainGameSceneIndex;
        }
        
        checkScreenRotation();
    }
    
	private void Start ()
    {
        launchCountIncrement();
        
        // On démarre l'aparition du drarevio
        StartCoroutine(startFade(true));
        
        checkScreenRotation();
	}

    private void launchCountIncrement()
    {
        PlayerPrefs.SetInt("MMUSIA_PreHomeCount", (getlaunchCount() + 1));
        PlayerPrefs.Save();
    }
    
    private int getlaunchCount()
    {
        return PlayerPrefs.GetInt("MMUSIA_PreHomeCount", 0);
    }
    	
    // Update is called once per frame
	void Update ()
	{
        if (asyncOp != null && asyncOp.isDone && !startedFadeOut)
        {
            // The flag is set before the coroutine starts so that later frames, where isDone stays
            // true, do not start a second fade-out.
            startedFadeOut = true;
            StartCoroutine(startFade(false));
        }
	}
    
    public IEnumerator startFade(bool fadeIn)
    {
        // Alpha follows the elapsed share of duration, rising for the fade-in and falling for the
        // fade-out. The fade-in only changes the logo.
        float timeStart = Time.time;
        
        while (Time.time <  (timeStart + duration))
        {
            float percent = (Time.time - timeStart) / duration;
            float fade = (fadeIn == true ? percent : (1 - percent));
            
            if (fadeIn == false)
            {
                back.color = new Color(1, 1, 1, fade);
            }
            
            mainLogo.color = new Color(1, 1, 1, fade);
            yield return null;
        }
        
        if (fadeIn == true)
        {
            asyncOp = Application.LoadLevelAdditiveAsync(SceneToLoadIndex);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void checkScreenRotation()
    {
    }
}
