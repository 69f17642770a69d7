/*
 * Fills one row of the live match feed from a MatchEvent: action label, player surname, minute and
 * an icon. It then mirrors the row's layout depending on whether the event belongs to the home or
 * the away side.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LiveStreamEventItem : MonoBehaviour {

	public Transform MatchEventsDetails;
	public Transform Background;
	public Text EventType;
	public Text PlayerName;
	public Image EventIcon;
	public Transform MatchEventTime;
	public Text EventTime;

	public void UpdateUI(MatchEvent matchEvent, bool isHome) {
		// With an "Unknown" player the name is blanked and the last word of the label is dropped.
		// "Goal By:" has its last space at index 4, so Remove(4) gives "Goal" and the result is
		// "Goal:". A label with no space, such as "Substitution:", is used unchanged.
		if(matchEvent.Player == "Unknown") {
			PlayerName.text = " ";
			int indexOfSpace = GetEventTypeLabel(matchEvent.MatchEventType).LastIndexOf(" ");
			if (indexOfSpace > -1) {
				EventType.text = GetEventTypeLabel(matchEvent.MatchEventType).Remove(indexOfSpace) + ":";
			} else {
				EventType.text = GetEventTypeLabel(matchEvent.MatchEventType);
			}
		}
		else {
			PlayerName.text = FormationUtils.GetLastName(matchEvent.Player);
			EventType.text = GetEventTypeLabel(matchEvent.MatchEventType);
		}

		// Stoppage time is appended after the minute, so Minute 45 with ExtraMinute 2 shows "45
		// +2'".
		if(matchEvent.ExtraMinute == 0) {
			EventTime.text = matchEvent.Minute + "'";
		} else {
			EventTime.text = matchEvent.Minute + " +" + matchEvent.ExtraMinute  + "'";
		}

		// The icon sprite is looked up in Resources under a path built from the raw event type
		// string.
		EventIcon.overrideSprite = Resources.Load<Sprite>("LiveStreamIcons/" + matchEvent.MatchEventType);

		// Home events put the details at x -153 and the time at x 90, and turn the background 180
		// degrees about Y. Away events use the opposite x values and no rotation.
		if(isHome) {
			MatchEventsDetails.localPosition = new Vector3(-153f, MatchEventsDetails.localPosition.y, 0f);
			MatchEventTime.localPosition = new Vector3(90f, MatchEventTime.localPosition.y, 0f);
			Background.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
		} else {
			MatchEventsDetails.localPosition = new Vector3(153f, MatchEventsDetails.localPosition.y, 0f);
			MatchEventTime.localPosition = new Vector3(-90f,MatchEventTime.localPosition.y, 0f);
			Background.localRotation = Quaternion.AngleAxis(0f, Vector3.up);
		}
	}

	/// <summary>
	/// All three card types share "Foul By:", and any type not listed falls back to "Unknown:".
	/// </summary>
	string GetEventTypeLabel (string eventType) {
		switch (eventType) {
			case MatchEvent.EVENT_TYPE_GOAL:
			return "Goal By:";
			case MatchEvent.EVENT_TYPE_OWN_GOAL:
			return "Own Goal By:";
			case MatchEvent.EVENT_TYPE_PENALTY:
			return "Penalty By:";
			case MatchEvent.EVENT_TYPE_MISSED_PENALTY:
			return "Missed Penalty By:";
			case MatchEvent.EVENT_TYPE_YELLOW_CARD:
			return "Foul By:";
			case MatchEvent.EVENT_TYPE_RED_CARD:
			return "Foul By:";
			case MatchEvent.EVENT_TYPE_YELLOW_RED:
			return "Foul By:";
			case MatchEvent.EVENT_TYPE_SUBSTITUTION:
			return "Substitution:";
			default:
			return "Unknown:";
		}
	}
}
