/*
 * Splash loader: Awake picks the scene from a launch count stored in PlayerPrefs, and Start raises
 * that count and fades the logo in over 1.5 s. Loading of the scene begins additively only after
 * the fade-in. Update waits for the load to finish, then fades the background and logo out once
 * and destroys this object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using AndroidPlugin;

public class MagmaLoading : MonoBehaviour {
	
	[Space(10)]
	private int SceneToLoadIndex = 1;
	private int MainGameSceneIndex = 2;

	private int IntroSceneIndex = 1;
	[Header("Settings")]
	public int displayIntroSceneAfterXLaunch;

	[Header("Touch and I break your legs")]
	public RawImage back;
	public Image mainLogo;
	
	private float duration = 1.5f;
	
	
	private AsyncOperation asyncOp;
	private bool startedFadeOut;

	void Awake(){
		// Awake reads the count before Start raises it. With a threshold of 3, the first three
		// launches load scene 2, and later ones load scene 1 unless the Core check in this branch
		// returns true.
		if(getlaunchCount()>=displayIntroSceneAfterXLaunch){
			
			if(Core.IsAmazon()){
				SceneToLoadIndex = MainGameSceneIndex;
			}else{
				SceneToLoadIndex = IntroSceneIndex;
			}
		}else{
			SceneToLoadIndex = MainGameSceneIndex;
		}

		checkScreenRotation();

	}
	
	// Use this for initialization
	void Start () {
		launchCountIncrement();

		StartCoroutine(startFade(true));

		checkScreenRotation();
	}

	void launchCountIncrement(){
		PlayerPrefs.SetInt("MMUSIA_PreHomeCount",getlaunchCount()+1);
		PlayerPrefs.Save();
	}

	int getlaunchCount(){
		return PlayerPrefs.GetInt("MMUSIA_PreHomeCount",0);
	}
	
	// Update is called once per frame
	void Update () {
		if (asyncOp != null && asyncOp.isDone && !startedFadeOut) {
			startedFadeOut = true;
			StartCoroutine (startFade (false));
		} 
	}
	
	public IEnumerator startFade(bool fadeIn){
		
		float timeStart = Time.time;
		
		while(Time.time < timeStart+duration){
		
			float percent = (Time.time-timeStart) / duration;
			
			float fade = fadeIn ? percent : 1-percent;

			if(!fadeIn){
				back.color = new Color(1,1,1,fade);
			}
			
			mainLogo.color = new Color(1,1,1,fade);
			yield return null;
		}
		
		if(fadeIn){
			asyncOp = Application.LoadLevelAdditiveAsync(SceneToLoadIndex);
		}else{
			Destroy(gameObject);
		}
	}

	public void checkScreenRotation(){
	}
}
