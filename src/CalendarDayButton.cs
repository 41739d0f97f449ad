/*
 * Drives one day cell of a daily-challenge calendar. The owner sets day, month and year, calls
 * UpdateDay to name, label and pop the cell, then calls EnableBtn or DisableBtn to pick its look
 * and click sound. The cell maps its date to a level index through Calendar.GetLevelFromDate. It
 * shows SpriteDone while the stored challenge value at that index is above zero, checking on
 * enable and on every onchange of that preference.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CalendarDayButton : MonoBehaviour
{
	public int day;
	public int month;
	public int year;
	public Text txt_day;
	UITweenScale ts;
	AdvancedButton advBtn;
	public Image btnImg;
	public Outline txtOut;

	public BtnSpritesState BtnSprites;
	public BtnColorsState BtnColors;
	public BtnColorsState TxtColors;
	public BtnColorsState OutColors;
	public bool isCurrent = false;

	public GameObject SpriteDone;

	bool isInteractable;
	bool isInit;

	void OnEnable()
	{
		Prefs.Instance.pref_dailyChallengeDone.onchange += StateChange;
	}

	void OnDisable()
	{
		if (Prefs.Instance != null)
		{
			Prefs.Instance.pref_dailyChallengeDone.onchange -= StateChange;
		}
	}

	/// <summary>
	/// Runs for every change of the done-preference, so changes for other indexes are ignored; a
	/// value of 0 or less hides the marker.
	/// </summary>
	void StateChange(int index, int value)
	{
		if (index != daysPassed())
		{
			return;
		}

		if (value > 0)
		{
			if (SpriteDone.activeSelf == false)
			{
				SpriteDone.SetActive(true);
			}
		}
		else 
		{
			if (SpriteDone.activeSelf == true)
			{
				SpriteDone.SetActive(false);
			}
		}
	}

	public void UpdateDay()
	{
		// Component lookup and naming happen once, and later calls only restart the tween. Day 7
		// gives the name Day-07 and the label 07.
		if (isInit == false)
		{
			if (ts == null)
			{
				ts = GetComponent<UITweenScale>();
			}

			if (advBtn == null)
			{
				advBtn = GetComponent<AdvancedButton>();
			}

			if (advBtn.ui == null)
			{
				advBtn.ui = FindObjectOfType<UI>();
			}

			name = "Day-" + day.ToString("D2");
			txt_day.text = day.ToString("D2");

			isInit = true;
		}


		if (ts.isPlaying)
		{
			ts.Stop();
		}
		ts.Play ();
	}

	public void DisableBtn(bool everLocked)
	{
		// Looked up here as well because DisableBtn or EnableBtn can run before UpdateDay has
		// cached it.
		if (advBtn == null)
		{
			advBtn = GetComponent<AdvancedButton>();
		}

		isInteractable = false;
		
		if (Sounds.Instance != null)
		{
			advBtn.clipSound = Sounds.Instance.sfx_locked;
		}

		if (everLocked)
		{
			btnImg.sprite = BtnSprites.SpriteEverLocked;
			btnImg.color = BtnColors.ColorEverLocked;
			txt_day.color = TxtColors.ColorEverLocked;
			txtOut.effectColor = OutColors.ColorEverLocked;
		}
		else
		{
			btnImg.sprite = BtnSprites.SpriteOff;
			btnImg.color = BtnColors.ColorOff;
			txt_day.color = TxtColors.ColorOff;
			txtOut.effectColor = OutColors.ColorOff;
		}

		if (SpriteDone.activeSelf == true)
		{
			SpriteDone.SetActive(false);
		}
	}

	public void EnableBtn()
	{
		if (advBtn == null)
		{
			advBtn = GetComponent<AdvancedButton>();
		}

		isInteractable = true;

		if (Sounds.Instance != null)
		{
			advBtn.clipSound = Sounds.Instance.sfx_click;
		}

		if (isCurrent)
		{
			btnImg.sprite = BtnSprites.SpriteCurrent;
			btnImg.color = BtnColors.ColorCurrent;
			txt_day.color = TxtColors.ColorCurrent;
			txtOut.effectColor = OutColors.ColorCurrent;
		}
		else
		{
			btnImg.sprite = BtnSprites.SpriteOn;
			btnImg.color = BtnColors.ColorOn;
			txt_day.color = TxtColors.ColorOn;
			txtOut.effectColor = OutColors.ColorOn;
		}

		// Matches the done marker to the value already stored for this date, since the onchange
		// handler only catches later changes.
		StateChange(daysPassed(), Prefs.Instance.pref_dailyChallengeDone[daysPassed()]);
	}

	public void Click()
	{
		if (isInteractable == false || Game.Instance.ui.otherPanInAnim)
		{
			return;
		}

		if (Game.game3D != null)
			Game.game3D.home.ClickDailyChallenge(day, month, year);
	}

	private int daysPassed()
	{
		// DateTime throws if the three fields do not form a real date, such as day 30 of month 2.
		DateTime thatDay = new DateTime(year,month,day);
		return Calendar.GetLevelFromDate(thatDay);
	}
	
}
