/*
 * Drives a month-by-month calendar of day buttons and maps dates to level numbers. OnEnable sets
 * the shown month to the current one on first use, records the play date and calls UpdateCalendar;
 * PreviousMonth and NextMonth also call it after moving the month. Browsing runs from the later of
 * the install date and releaseDate up to today's month, and those same bounds decide whether
 * btnPrev and btnNext can be clicked and which day buttons are enabled. The shown month is held in
 * the static Year and Month, which every instance shares, and in the date field, which only feeds
 * the header text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class Calendar : MonoBehaviour
{
	public Text txt_date;
	public CalendarDayButton[] days;

	/// <summary>
	/// Only its year and month matter, and they are kept in step with Year and Month. Its day may
	/// drift: AddMonths clamps to the month's end, so March 31 minus one month becomes February 28
	/// and stays 28 afterwards. The header shows only year and month, so this drift never shows.
	/// </summary>
	private DateTime date;

    /// <summary>
    /// Static, so every Calendar instance reads and moves the same shown month. UpdateCalendar
    /// builds the day grid from these two values, not from date.
    /// </summary>
    public static int Year = 1;
    public static int Month = 1;

	public AdvancedButton btnPrev;
	public AdvancedButton btnNext;

	/// <summary>
	/// Makes the month reset to the current one happen only on the first enable. Later enables keep
	/// whatever month was being browsed.
	/// </summary>
	private bool first = true;

    /// <summary>
    /// Lower bound for browsing and day 1 of the level numbering in GetLevelFromDate.
    /// </summary>
    public static DateTime releaseDate = new DateTime(2017, 11, 10);
    /// <summary>
    /// Midnight of the current local day. With the time dropped, equality tests against stored
    /// dates and whole-day differences work by day.
    /// </summary>
    public static DateTime today
    {
        get{
            return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        }
    }

	void OnEnable()
	{
		if( first )
		{
			date = today;
            Calendar.Year = date.Year;
            Calendar.Month = date.Month;

			first = false;
		}
        // Stores the current day whenever it differs from the saved one, so after this the pref
        // always holds today's date.
        if(Prefs.Instance.pref_lastDayPlayed.val != today)
        {
            // nouveau jour
            Prefs.Instance.pref_lastDayPlayed.val = today;
        }
		// Runs on every enable, not only the first, so the buttons pick up a day change that
		// happened while the calendar was hidden.
		UpdateCalendar();
	}

	public void PreviousMonth()
    {
        // The lower bound is the later of the install date and releaseDate. Once the shown month
        // equals that bound's month, the method returns without moving. UpdateCalendar applies the
        // same rule to btnPrev.
        if(Prefs.Instance.pref_installDate.val < releaseDate)
        {
            if(releaseDate.Year == Year)
            {
                if(releaseDate.Month == Month)
                {
                    return;
                }
            }
        }
        else
        {
            if(Prefs.Instance.pref_installDate.val.Year == Year)
            {
                if(Prefs.Instance.pref_installDate.val.Month == Month)
                {
                    return;
                }
            }
        }

        if(Month == 1)
        {
            // Going back from January lands on December of the previous year. For example, January
            // 15 2018 becomes December 15 2018 and then December 15 2017.
            date = date.AddMonths(11).AddYears(-1);
            Month = 12;
            Year--;            
        }
        else
        {
            date = date.AddMonths(-1);
            Month--;
        }
        UpdateCalendar();
    }

	public void NextMonth()
    {

        // Moving forward stops at the current month, so future months can never be shown.
        if(today.Year == Year)
        {
            if(today.Month == Month)
            {
                return;
            }
        }

        if(Month == 12)
        {
            // Going forward from December lands on January of the next year.
            date = date.AddMonths(-11).AddYears(1);
            Month = 1;
            Year++;            
        }
        else
        {
            date = date.AddMonths(1);
            Month++;
        }
        UpdateCalendar();
    }

	private void UpdateCalendar()
	{

        // Active/désactive le bouton prev
        if(Prefs.Instance.pref_installDate.val < releaseDate)
        {
            if(releaseDate.Year == Year)
            {
                if(releaseDate.Month == Month)
                {
                    btnPrev.interactable = false;
                }
                else
                {
                    btnPrev.interactable = true;
                }
            }
            else
            {
                btnPrev.interactable = true;
            }
        }
        else
        {
            if(Prefs.Instance.pref_installDate.val.Year == Year)
            {
                if(Prefs.Instance.pref_installDate.val.Month == Month)
                {
                    btnPrev.interactable = false;
                }
                else
                {
                    btnPrev.interactable = true;
                }
            }
            else
            {
                btnPrev.interactable = true;
            }  
        }

        // Active/désactive le bouton Next
        if(today.Year == Year)
        {
            if(today.Month == Month)
            {
                btnNext.interactable = false;
            }
            else
            {
                btnNext.interactable = true;
            }
        }
        else
        {
            btnNext.interactable = true;
        }

		// The header is built from date, while the grid is built from the static Year and Month.
		// Both must point to the same month.
		txt_date.text = GetStringDate( date, DayFormat.YearMonth ).ToUpper();

		int daysInMonth = DateTime.DaysInMonth( Year, Month );

		// Buttons past the month's length are hidden. Activation is toggled only when the state
		// actually changes.
		for( int i = 0 ; i < days.Length ; i++ )
		{
            if( i < daysInMonth )
			{
                if( !days[i].gameObject.activeSelf )
				{
					days[i].gameObject.SetActive( true );
				}
                                               

                days[i].day = i + 1;
                days[i].month = Month;
                days[i].year = Year;
                // Reset on every pass so a highlight from a previously shown month does not carry
                // over. It is set again only on today's button.
                days[i].isCurrent = false;
                
                // Same lower bound as for btnPrev. Days before it are disabled with true, and days
                // after today are disabled with false. When a day is both, as in the branch at
                // 197, the argument is true.
                DateTime min = Prefs.Instance.pref_installDate.val < releaseDate ? releaseDate : Prefs.Instance.pref_installDate.val;

                if(min.Year == Year)
                {
                    if(min.Month == Month)
                    {
                        if(today.Year == Year)
                        {
                            if(today.Month == Month)
                            {
                                if(i + 1 > today.Day || i + 1 < min.Day)
                                {
                                    days[i].DisableBtn(i + 1 < min.Day);
                                }
                                else
                                {
                                    if(i + 1 == today.Day)
                                    {
                                        days[i].isCurrent = true;
                                    }
                                    days[i].EnableBtn();
                                }
                            }
                            else
                            {
                                if(i + 1 < min.Day)
                                {
                                    days[i].DisableBtn(true);
                                }
                                else
                                {
                                    days[i].EnableBtn();
                                }
                            }
                        }
                        else
                        {
                            if(i + 1 < min.Day)
                            {
                                days[i].DisableBtn(true);
                            }
                            else
                            {
                                days[i].EnableBtn();
                            }                            
                        }
                    }
                    else
                    {
                        if(today.Year == Year)
                        {
                            if(today.Month == Month)
                            {
                                if(i + 1 > today.Day)
                                {
                                    days[i].DisableBtn(false);
                                }
                                else
                                {
                                    if(i + 1 == today.Day)
                                    {
                                        days[i].isCurrent = true;
                                    }
                                    days[i].EnableBtn();
                                }
                            }
                            else
                            {
                                days[i].EnableBtn();
                            }
                        }
                        else
                        {
                            days[i].EnableBtn();
                        }
                    }

                }
                else
                {
                    if(today.Year == Year)
                    {
                        if(today.Month == Month)
                        {
                            if(i + 1 > today.Day)
                            {
                                days[i].DisableBtn(false);
                            }
                            else
                            {
                                if(i + 1 == today.Day)
                                {
                                    days[i].isCurrent = true;
                                }
                                days[i].EnableBtn();
                            }
                        }
                        else
                        {
                            days[i].EnableBtn();
                        }
                    }
                    else
                    {
                        days[i].EnableBtn();
                    }
                }
                

				// Called after day, month, year and isCurrent are all set, so the button refreshes
				// from the final values.
				days[i].UpdateDay();
			}
			else if( days[i].gameObject.activeSelf )
			{
				days[i].gameObject.SetActive( false );
			}
		}
	}

    public static string GetStringDate( DateTime _date, DayFormat _format )
    {
        DateTimeFormatInfo info = null;
        
        // On récupère les formats de date selon la langue utilisée
        var cultures = CultureInfo.GetCultures( CultureTypes.AllCultures );

        // Takes the first culture in the returned array whose English name starts with the system
        // language name. For example, a system language of French matches "French" or "French
        // (France)", whichever comes first. An exception from any culture is swallowed and the
        // search moves on. If nothing matches, the current culture's format is used.
        for( var i = 0; i < cultures.Length; i++)
        {
            try
            {
                if( cultures[i].EnglishName.ToLower().StartsWith( Application.systemLanguage.ToString().ToLower() ) )
                {
                    info = cultures[i].DateTimeFormat;
                    break;
                }
            }
            catch( Exception )
            {
            }
        }

        if( info == null )
        {
            info = DateTimeFormatInfo.CurrentInfo;
        }


        string returned = string.Empty;
        switch( _format )
        {
        case DayFormat.Year:
            returned = _date.Year.ToString();
            break;
        
        case DayFormat.YearMonth:
            returned = _date.ToString( info.YearMonthPattern, info );
            break;

        case DayFormat.YearMonthDay:
            string monthName = info.GetMonthName( _date.Month );
            // Puts the day into the year-month text by replacing the month name with the month-day
            // text. For example, "November 2017" becomes "November 10 2017" when the month-day
            // text is "November 10". If the year-month pattern does not spell out the full month
            // name, the text is returned unchanged.
            returned = _date.ToString( info.YearMonthPattern, info ).Replace( monthName, _date.ToString( info.MonthDayPattern, info ) );
            break;
        
        case DayFormat.Month:
            returned = info.GetMonthName( _date.Month );
            break;

        case DayFormat.MonthDay:
            returned = _date.ToString( info.MonthDayPattern, info );
            break;

        case DayFormat.Day:
            returned = _date.Day.ToString();
            break;
        }

        return returned;
	}

    /// <summary>
    /// Counts whole days since releaseDate, plus one. For example, November 12 2017 gives 2 days,
    /// which is level 3. Any date before releaseDate gives level 1.
    /// </summary>
    public static int GetLevelFromDate( DateTime date )
    {
        int days =  (( date - releaseDate ).Days);
        
        if(days < 0)
        {
            days = 0;
        }

        return days + 1;
    }

    public static int GetLevelIdNeedToLoad( DateTime date )
    {
        // Up to and including November 10 2018, levels run in sequence; that last day gives 365
        // days, so level 366. Any later date uses the yearly permutation from GetLevelIndex, which
        // returns a value from 1 to 365.
        DateTime maxDate = releaseDate.AddYears(1);
        if( date <= maxDate )
        {
            return GetLevelFromDate( date );
        }
        else
        {
            return GetLevelIndex( date );
        }
    }

    public static int GetLevelIndex( DateTime pDate )
    {
        // Holds the numbers 1 to 365. Because the loop below only swaps entries, each number still
        // appears exactly once after it runs.
        int[] levels = new int[365];

        int l = levels.Length;

        // On remplit le tableau
        for( int i = 0 ; i < l ; i++)
        {
            levels[i] = i + 1;
        }

        // On récupère le jour de la date
        int day = (pDate.DayOfYear - 1) % 365;

        // On récupère l'année de la date
        int year = pDate.Year;

        // In 2017 the array stays unshuffled, so the result is simply the day of year (1-based).
        if(year != 2017)
        {
            // Seeded with the year, so every call for the same year produces the same order and a
            // given date always maps to the same level.
            System.Random rng = new System.Random(year);

            // On mélange le tableau selon l'année
            for( int i = 0 ; i < l ; i++)
            {
                int k = rng.Next(l);
                int tmp = levels[i];

                levels[i] = levels[k];
                levels[k] = tmp;
            }
        }
        return levels[day];
    }
}
