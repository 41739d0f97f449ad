using UnityEngine;

public class Home : MonoBehaviour {

	[Header("Pan")]
	public GameObject home;
	public GameObject settings;
	public GameObject quit;
	public GameObject gpgs;
	public GameObject dailyChallenge;

	[Header("Others")]
	public LevelFade levelFade;
	
    bool firstGame = true;
    bool alreadyCheckAskFor = false;

    public GameObject icnNew_dailyChallenge;

	void Start() {
		InitHome();

        if(Prefs.Instance.pref_nbLaunch.val == 0)
        {
            if(((Prefs.Instance.pref_installDate.val != Prefs.Instance.pref_installDate.defaultValue.d)
                && (System.DateTime.Now < Prefs.Instance.pref_installDate.val))
                || (Prefs.Instance.pref_installDate.val == Prefs.Instance.pref_installDate.defaultValue.d))
            {
                Prefs.Instance.pref_installDate.val = System.DateTime.Now; 
            }

			#if !UNITY_EDITOR 
            if (!CheckAmazon.isAmazon())
            {
                if(!AndroidPlugin.GameServices.isSignedIn())
                {
					AndroidPlugin.GameServices.signIn();
                }
            }
			#endif
        }

        Prefs.Instance.pref_nbLaunch.val += 1;
        
        Prefs.Instance.pref_nbVictoriesInARow.val = 0;
    }

	public void InitHome () {
		if (Sounds.Instance != null)
			Sounds.Instance.PlayMusic(Music.Home);

        if(!alreadyCheckAskFor)
        {
            alreadyCheckAskFor = true;
            
            if(AskFor.Instance.CheckNeedToShow(null, InitHome))
                return;
        }

		if (Prefs.Instance.pref_levelsProgress.val >= Game.nbMaxLevels)
			Game.Instance.currentLevel = Prefs.Instance.pref_levelsProgress.val;
		else
			Game.Instance.currentLevel = Prefs.Instance.pref_levelsProgress.val + 1;

        Game.Instance.NewGame(forTuto: true);

		levelFade.delay = 0.5f;
		levelFade.time = 1f;
		levelFade.LevelAppear();

		GoHome();
	}

	public void GoHome() {
		CommonAnalytics.TrackHome();

		Game.clickLocked = false;
		Game.Instance.solution = false;

        if(Game.game3D != null) {
            Game.game3D.sliderClassic.interactable = Game.game3D.sliderDaily.interactable = (! Game.clickLocked);
            Game.game3D.tutoHand.gameObject.SetActive(false);
        }

		if (Sounds.Instance != null)
			Sounds.Instance.StopSoundLoop(SFX.Timer);
		if (Sounds.Instance != null)
			Sounds.Instance.StopMusic(Music.InGame);
		if (Sounds.Instance != null)
			Sounds.Instance.PlayMusic(Music.Home);

		home.SetActive(true);
		settings.SetActive(false);
		quit.SetActive(false);
		dailyChallenge.SetActive(false);
		Game.Instance.ingame.SetActive(false);
        
        if(Game.game3D != null)
            Game.game3D.endGame.SetActive(false);
		
        Game.Instance.pause.SetActive(false);
		Game.Instance.goodJob.SetActive(false);
		Game.Instance.gameOver.SetActive(false);
		
		if (Prefs.Instance.pref_lastDayPlayed.val != Calendar.today)
		{
			icnNew_dailyChallenge.SetActive(true);
		}
		else
		{
        	icnNew_dailyChallenge.SetActive(false);
		}
	}
	
	public void Click_Home_From_InGame(string from) {
		switch (from) {
		case "Pause":
			if (Game.game3D != null && Game.game3D.isDaily)
				CommonAnalytics.TrackPauseHome(Game.Instance.levelDailyInfo);
			else
				CommonAnalytics.TrackPauseHome(Game.Instance.levelInfo);
			break;
		case "GoodJob":
			if (Game.game3D != null && Game.game3D.isDaily)
				CommonAnalytics.TrackGoodJobHome(Game.Instance.levelDailyInfo);
			else
				CommonAnalytics.TrackGoodJobHome(Game.Instance.levelInfo);
			break;
		case "GameOver":
			if (Game.game3D != null && Game.game3D.isDaily)
				CommonAnalytics.TrackGameOverHome(Game.Instance.levelDailyInfo);
			else
				CommonAnalytics.TrackGameOverHome(Game.Instance.levelInfo);
			break;
		case "EndGame":
			CommonAnalytics.TrackEndScreenHome();
			break;
		default:
			break;
		}
		GoHome();
	}

	public void Quit_BackHome() {
		CommonAnalytics.TrackQuitNo();
		GoHome();
	}

	public void GoQuit() {
		CommonAnalytics.TrackHomeToQuit();
		home.SetActive(false);
		quit.SetActive(true);
	}

	public void GoSettings()
	{
		if (Game.Instance.ui.otherPanInAnim)
			return;
			
		home.SetActive(false);
		settings.SetActive(true);

		gpgs.SetActive(false);
	}

	public void GoGPGS()
	{	
		if (Game.Instance.ui.otherPanInAnim)
			return;

		home.SetActive(false);
		settings.SetActive(false);

		gpgs.SetActive(true);
	}

	public void ClickPlay() {
		CommonAnalytics.TrackPlay();
		home.SetActive(false);
		Game.game3D.isDaily = false;
		if (firstGame) {
			if (Prefs.Instance.pref_levelsProgress.val > Game.Instance.currentLevel)
			{
				if (Prefs.Instance.pref_levelsProgress.val >= Game.nbMaxLevels)
					Game.Instance.currentLevel = Prefs.Instance.pref_levelsProgress.val;
				else
					Game.Instance.currentLevel = Prefs.Instance.pref_levelsProgress.val + 1;
				
                for (int i = 0; i < Game3D.maxNbTuto; i++) {
					if (Game.Instance.currentLevel == Game3D.levelsTuto[i] 
                        && Prefs.Instance.pref_tutoDone[i] == 0) {
						Game.Instance.onTuto = Game.Instance.firstStepTuto = true;
						break;
					}
				}

                Game.Instance.NewGame(forTuto: true);
			} else {
				for (int i = 0; i < Game3D.maxNbTuto; i++) {
					if (Game.Instance.currentLevel == Game3D.levelsTuto[i] && Prefs.Instance.pref_tutoDone[i] == 0) {
						Game.Instance.onTuto = Game.Instance.firstStepTuto = true;
                        Game.Instance.NewGame(forTuto: false);
						break;
					}
				}
            }

            Game.Instance.GoInGame();

            firstGame = false;
        } else {
			if (Prefs.Instance.pref_levelsProgress.val >= Game.nbMaxLevels)
				Game.Instance.currentLevel = Prefs.Instance.pref_levelsProgress.val;
			else
				Game.Instance.currentLevel = Prefs.Instance.pref_levelsProgress.val + 1;

            Game.Instance.NewGame(forTuto: false);
        }
    }

	public void OpenCalendar() {
		if (Game.Instance.ui.otherPanInAnim)
			return;
		
		PluginScript.Instance.track("Home/DailyChallenge");

		home.SetActive(false);
		dailyChallenge.SetActive(true);
    }

	public void ClickDailyChallenge(int day, int month, int year) {
		firstGame = false;
		dailyChallenge.SetActive(false);
		
		System.DateTime dayClicked = new System.DateTime(year,month,day);
		int idLvl = Calendar.GetLevelIdNeedToLoad(dayClicked);
		
		Game.Instance.currentLevel = idLvl;
		Game.game3D.curDayLaunched = dayClicked;
		Game.game3D.isDaily = true;
		
		Game.Instance.NewGame(forTuto: false);
		
		Game.Instance.NewLevelTrack();
	}
}
