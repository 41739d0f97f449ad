using UnityEngine;
using UnityEngine.UI;

public class GameServices : MonoBehaviour 
{
    public AdvancedButton btn_achiev;
    public AdvancedButton btn_leader;
    	
    public Text txt_connect;

    public Image img_gs_bg;
    public Image img_gs;
	public Image img_achiev;
	public Image img_leader;
    public Sprite[] s_btnsState;
    public Sprite s_GC;
    public Sprite s_GS_On;
    public Sprite s_GS_Off;
    public Sprite s_Achiev_On;
    public Sprite s_Achiev_Off;
    public Sprite s_Leader_On;
    public Sprite s_Leader_Off;
    
	// Use this for initialization
	void Start () 
    {
        #if !UNITY_EDITOR 
        if (CheckAmazon.isAmazon())
            return;
        #endif

		CollectionEventManager.eventGameServices_onSignInSucceeded += Check_GPGS_State;
		CollectionEventManager.eventGameServices_onSignInCanceled += Check_GPGS_State;
		CollectionEventManager.eventGameServices_onSignInFailed += Check_GPGS_State;

        Check_GPGS_State();
	}

	void OnDestroy()
	{
		CollectionEventManager.eventGameServices_onSignInSucceeded -= Check_GPGS_State;
		CollectionEventManager.eventGameServices_onSignInCanceled -= Check_GPGS_State;
		CollectionEventManager.eventGameServices_onSignInFailed -= Check_GPGS_State;
	}
	
    public void ClickConnect()
    {
        if (AndroidPlugin.GameServices.isSignedIn())
            PluginUtils.shared.PlayServicesLogout();
        else
            PluginUtils.shared.PlayServicesLogin();
    }

    void Check_GPGS_State()
    {
        SwitchState(AndroidPlugin.GameServices.isSignedIn());
    }

	void SwitchState(bool connect)
    {
        if(connect)
        {
            img_gs_bg.sprite = s_btnsState[0];
            
            img_gs.sprite = s_GS_On;
            img_achiev.sprite = s_Achiev_On;
            img_leader.sprite = s_Leader_On;
            
			txt_connect.text = TextManager.translate["res_google_disconnect"].ToUpper();
            
			btn_achiev.interactable = true;
            btn_leader.interactable = true;
        }
        else
        {
            img_gs_bg.sprite = s_btnsState[1];

			img_gs.sprite = s_GS_Off;
			img_achiev.sprite = s_Achiev_Off;
			img_leader.sprite = s_Leader_Off;
            
			txt_connect.text = TextManager.translate["res_google_connect"].ToUpper();
            
			btn_achiev.interactable = false;
            btn_leader.interactable = false;
        }
    }
}
