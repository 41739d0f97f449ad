/*
 * Decides from a persisted check counter whether to show a rate or share prompt, hides the calling
 * screen while the prompt is open, then restores that screen and runs the caller's callback when
 * the prompt closes. CheckNeedToShow stores the screen and callback, Show builds the panel for the
 * chosen type, and Hide or the button handlers close it. Rate prompts cycle through variants held
 * in pref_firstAnswer.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class AskFor : MonoBehaviour {
	public AskType type;
	public Ask4RateType ask4rateType;
	public PlayerPreference pref_nbCheck;
	public PlayerPreference pref_firstAnswer;

	public Text txt_desc;
	
	public GameObject[] ask4RateBtns;
	public GameObject ask4ShareBtn;
	
	
	public GameObject askFor;
	private GameObject lastScreen;
	private System.Action OnFinish;

	private int frequency = 10;

	private static AskFor _instance = null;
	
	public static AskFor Instance {
		get {
			if( _instance == null )
				_instance = GameObject.FindObjectOfType<AskFor> ();
			
			return _instance;
		}
	}
	
	private void Awake(){
		// A second AskFor in the scene removes its whole GameObject, so only the instance found
		// first stays.
		if( Instance != this ){
			Destroy( this.gameObject );
			return;
		}
	}

	public bool CheckNeedToShow(GameObject fromScreen = null, System.Action onFinish = null, float delay = 0){
		bool canShow = false;
		// With frequency 10, counts 10, 30, 50 prefer rating and 20, 40 prefer sharing, each
		// falling back to the other if marked never; count 0 is excluded by the > 0 test.
		if(pref_nbCheck.val % (2 * frequency) == frequency){
			if(!PluginUtils.shared.ask4Rate_never.val){
				canShow = true;
				type = AskType.Ask4Rate;
			} else if(!PluginUtils.shared.ask4Share_never.val){
				canShow = true;
				type = AskType.Ask4Share;
			}
		} else if(pref_nbCheck.val % (2 * frequency) == 0 && pref_nbCheck.val > 0){
			if(!PluginUtils.shared.ask4Share_never.val){
				canShow = true;
				type = AskType.Ask4Share;
			} else if(!PluginUtils.shared.ask4Rate_never.val){
				canShow = true;
				type = AskType.Ask4Rate;
			}
		} 
		// The counter rises on every call, shown or not, so it counts checks rather than prompts.
		pref_nbCheck.val++;

		if(!canShow)
			return false;

		lastScreen = fromScreen;
		OnFinish = onFinish;

		if(Game.game3D != null){
			// Delegate equality against known methods picks the analytics event; any other
			// callback logs nothing.
			if(onFinish == Game.game3D.GoodJob){
				switch(type){
				case AskType.Ask4Rate:
					CommonAnalytics.ShowAsk4RateIngame();
					break;
				case AskType.Ask4Share:
					CommonAnalytics.ShowAsk4ShareIngame();
					break;
				}
			} else if(onFinish == Game.game3D.home.InitHome){
				switch(type){
				case AskType.Ask4Rate:
					CommonAnalytics.ShowAsk4RateHome();
					break;
				case AskType.Ask4Share:
					CommonAnalytics.ShowAsk4ShareHome();
					break;
				}
			}
		}

		if(delay > 0){
			StartCoroutine(ShowWithDelay(delay));
		} else 
			Show();
		return true;
	}

	IEnumerator ShowWithDelay(float delay){
		yield return new WaitForSeconds(delay);
		Show();
	}

	void Show(){
		foreach(GameObject go in ask4RateBtns)
			go.SetActive(false);
		ask4ShareBtn.SetActive(false);

		if(type == AskType.Ask4Rate){
			// The stored int is cast straight to the enum and also indexes ask4RateBtns, so the
			// button array order must follow the enum's numeric values.
			ask4rateType = (Ask4RateType)pref_firstAnswer.val;
			switch(ask4rateType){
			case Ask4RateType.TypeA:
				txt_desc.text = TextManager.translate["ask4rate_A"];
				break;
			case Ask4RateType.TypeB:
				txt_desc.text = TextManager.translate["ask4rate_B"];
				break;
			case Ask4RateType.TypeC:
				txt_desc.text = TextManager.translate["ask4rate_C"];
				break;
			}
			ask4RateBtns[((int) ask4rateType)].SetActive(true);
		} else {
			txt_desc.text = TextManager.translate["ask4share"];
			ask4ShareBtn.SetActive(true);
		}

		if(lastScreen != null)
			lastScreen.SetActive(false);
		askFor.SetActive(true);
	}

	public void Hide(bool forced = false){
		askFor.SetActive(false);

		// Reduces to: share, or rate when forced or not TypeA; an unforced TypeA close keeps
		// lastScreen and OnFinish for the follow-up prompt.
		if(type == AskType.Ask4Share || (type == AskType.Ask4Rate && ((!forced && ask4rateType != Ask4RateType.TypeA) || forced))){
			if(lastScreen != null)
				lastScreen.SetActive(true);

			if(OnFinish != null)
				OnFinish();

			lastScreen = null;
			OnFinish = null;
		}
	}

	public void ClickRateA_Yes(){
		pref_firstAnswer.val = 1;
		Hide();
		// Re-shows after the panel's first out-animation delay, now using the variant matching the
		// stored answer.
		Invoke("Show", askFor.GetComponent<Pan>().anim[0].delayOut);
	}

	public void ClickRateA_No(){
		pref_firstAnswer.val = 2;
		Hide();
		Invoke("Show", askFor.GetComponent<Pan>().anim[0].delayOut);
	}

	public void ClickRateB_Yes(){
		PluginUtils.shared.ask4Rate_never.val = true;
		Hide();
	}

	public void ClickRateB_Later(){
		// Storing 0 makes the next rate prompt use the variant whose enum value is 0.
		pref_firstAnswer.val = 0;
		Hide();
	}

	public void ClickRateC_SendFeedback(){
		PluginUtils.shared.ask4Rate_never.val = true;
		string email = "support@app-feedback.example";
		string subject = TextManager.translate["feedbackFor"].Replace("%1s", TextManager.translate["app_name"]);

		PluginScript.Instance.track("Ask4Rate/SendFeedback");

		Application.OpenURL("mailto:" + email + "?subject=" + Uri.EscapeDataString(subject));	
		Hide();
	}

	public void ClickRateC_Later(){
		pref_firstAnswer.val = 0;
		Hide();
	}

	public void ClickRate_Never(){
		PluginUtils.shared.ask4Rate_never.val = true;
		Hide();
	}

	public void ClickShare_Yes(){
		Hide();
	}

	public void ClickShare_No(){
		PluginUtils.shared.ask4Share_never.val = true;
		Hide();
	}

	public void ClickShare_Later(){
		Hide();
	}
}
