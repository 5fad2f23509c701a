using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Caltevex;

/// <summary>
/// Draws a month calendar as a grid of 42 day buttons, six Monday-first weeks, opened and closed
/// through CalendarShow and CalendarHide events. Show builds the cells from templates and sets two
/// dates: dateSelect is the chosen day, and date is the month on screen. The month and year buttons
/// change only date and redraw through SetDate. Picking a day writes dateSelect, and SelectDate
/// broadcasts it with CalendarSelectDate.
/// </summary>
public class UICalendar : MonoBehaviour {
	public UILabel labelDate;
	public UILabel labelSelectDay;
	public UILabel labelDayName;
	public Transform rootDayName;
	public UIButton labelDayNumber;
	public Transform rootDayNumber;

	public DC_Date dateSelect;

	UIWindow window;

	DC_Date date;

	Dictionary<int, UIButton> days;

	//============================================================
	void Awake() {
		window = transform.GetComponentInChildren<UIWindow>();
		// Remove is handed to the window as its hide-end callback, so the object is destroyed only
		// after closing.
		window.callHideEnd = Remove;
		EventDispatcher.Add(EventName.CalendarShow, Show);
		EventDispatcher.Add(EventName.CalendarHide, Hide);
	}
	//============================================================
	void Show(object[] args) {
		// Every call clones new name and number cells from the templates, then hides the templates
		// so they do not show in the grid.
		for(int i=1; i<=7; i++) {
			UILabel item = Lib.AddObject<UILabel>(labelDayName, rootDayName);
			item.text = "CALENDAR_DAY_" + i;
		}
		labelDayName.gameObject.SetActive(false);

		days = new Dictionary<int, UIButton>();
		for(int i=1; i<=42; i++) {
			UIButton item = Lib.AddObject<UIButton>(labelDayNumber, rootDayNumber);
			item.text = i.ToString();
			days.Add(i, item);
		}
		labelDayNumber.gameObject.SetActive(false);

		// An optional third argument preselects a date; it is copied so later edits do not change
		// the caller's object.
		if(args.Length > 2) dateSelect = new DC_Date((DC_Date)args[2]);
		else dateSelect = new DC_Date(System.DateTime.Now);
		date = new DC_Date(dateSelect);

		SetDate();

		window.IsOpen(true, args);
	}
	//============================================================
	void Hide(object[] args) {
		window.IsOpen(false, args);
	}
	//============================================================
	void Remove() {
		Destroy(gameObject);
	}
	//============================================================
	void SetDate() {
		labelSelectDay.gameObject.SetActive(false);
		labelDate.text = Localization.GetString("CALENDAR_MONTH_" + date.month) + "\n" + date.year;

		// Convert.ToDateTime follows the current culture, so this probe finds the field order.
		// Under day/month order "11/01/yyyy" is 11 January (month 1); under month/day order it is
		// November. The first of date.month is then parsed in that order.
		System.DateTime dateTime = System.Convert.ToDateTime("11/01/" + date.year);
		System.DayOfWeek dow = dateTime.Month == 1 ? 
			System.Convert.ToDateTime("01/" + date.month + "/" + date.year).DayOfWeek :
			System.Convert.ToDateTime(date.month + "/01/" + date.year).DayOfWeek;
		// DayOfWeek counts Sunday as 0, so subtracting 1 makes Monday 0 and Sunday 6. The result
		// is the number of blank cells before day 1. Example: a month starting on Wednesday gives
		// 3 − 1 = 2, so cells 1 and 2 are hidden and cell 3 shows day 1.
		int firstWeekday = (int)dow - 1;
		if(firstWeekday < 0) firstWeekday = 6;

		int daysInMonth = System.DateTime.DaysInMonth(date.year, date.month);

		int day = 1;

		for(int i=1; i<=42; i++) {
			if(i > firstWeekday && day <= daysInMonth) {
				days[i].gameObject.SetActive(true);
				days[i].text = day.ToString();
				days[i].value = day.ToString();
				// The marker is hidden at the start and shown again only when the selected day
				// falls in the displayed month and year.
				if(day == dateSelect.day && date.month == dateSelect.month && date.year == dateSelect.year)
					SelectDay(days[i]);
				day++;
			} else {
				days[i].gameObject.SetActive(false);
			}
		}
	}
	//==================================================================
	public void PrevMonth() {
		date.month -= 1;
		if(date.month < 1) {
			date.month = 12;
			date.year -= 1;
		}
		SetDate();
	}
	//==================================================================
	public void NextMonth() {
		date.month += 1;
		if(date.month > 12) {
			date.month = 1;
			date.year += 1;
		}
		SetDate();
	}
	//==================================================================
	public void PrevYear() {
		// Only the year changes; the month stays, and SetDate recomputes that month's length, so
		// February is redrawn correctly.
		date.year -= 1;
		SetDate();
	}
	//==================================================================
	public void NextYear() {
		date.year += 1;
		SetDate();
	}
	//==================================================================
	public void SelectDay(UIButton button) {
		StartCoroutine(SelectDayWait(button));
	}
	//==================================================================
	IEnumerator SelectDayWait(UIButton button) {
		// The selection is applied through a coroutine 0.01 s later. The day number is read back
		// from the button's text.
		yield return new WaitForSeconds(0.01f);
		dateSelect.day = System.Convert.ToInt32(button.text);
		dateSelect.month = date.month;
		dateSelect.year = date.year;
		labelSelectDay.gameObject.SetActive(true);
		labelSelectDay.transform.position = button.transform.position;
		labelSelectDay.text = button.text;
	}
	//==================================================================
	public void SelectDate() {
		EventDispatcher.SendEvent(EventName.CalendarSelectDate, dateSelect);
		EventDispatcher.SendEvent(EventName.CalendarHide);
	}
	//==================================================================
	public void Close() {
		EventDispatcher.SendEvent(EventName.CalendarHide);
	}
}

[System.Serializable]
public class DC_Date {
	public int year;
	public int month;
	public int day;
	public int hour;
	public int minute;
	public int second;

	public DC_Date() {
	}

	public DC_Date(System.DateTime date) {
		year = date.Year;
		month = date.Month;
		day = date.Day;
		hour = date.Hour;
		minute = date.Minute;
		second = date.Second;
	}

	public DC_Date(DC_Date date) {
		year = date.year;
		month = date.month;
		day = date.day;
		hour = date.hour;
		minute = date.minute;
		second = date.second;
	}

}
