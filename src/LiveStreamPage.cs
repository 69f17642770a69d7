/*
 * Builds the timeline for the match held in MatchInfoPage.MatchInfo. Ordinary events become pooled
 * LiveStreamEventItem rows, half-time and extra-time markers become MatchEventItems, and full time
 * only reveals a label. currentIndex records how many events have been processed, so an
 * UPDATED_MATCH broadcast appends only newer events after refreshing the rows already shown.
 * OnShow clears everything and rebuilds from the first event.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LiveStreamPage : MonoBehaviour {

	public GameObject NoDataAvailable;
	public ScrollRect ScrollView;
	public GameObject FullTimeLabel;

	List<LiveStreamEventItem> LiveStreamEventItems;
	List<MatchEventItem> MatchEventItems;
	Match match;
	/// <summary>
	/// Count of match events already handled; CreateLiveStream starts from here and then sets it to
	/// the list's count.
	/// </summary>
	int currentIndex;

	void Awake (){
		LiveStreamEventItems = new List<LiveStreamEventItem>();
		MatchEventItems = new List<MatchEventItem>();
		GlobalEventManager.AddListener<string>(GlobalEvent.UPDATED_MATCH, UpdateMatchEvents);
	}

	void OnDestroy(){
		GlobalEventManager.RemoveListener<string>(GlobalEvent.UPDATED_MATCH, UpdateMatchEvents);
	}
	
	public void OnShow () {
		match = MatchInfoPage.MatchInfo;
		// A match that has not started gets the placeholder and no list; its rows are left
		// untouched.
		if (match.MatchState == Match.NON_STARTED_STATE) {
			NoDataAvailable.SetActive(true);
			ScrollView.gameObject.SetActive(false);
		} else {
			ClearLiveStreamItems();
			CreateLiveStream();
		}
	}

	void InstantiateLiveStreamEvent (MatchEvent matchEvent) {
		LiveStreamEventItem liveStreamEvent = PoolingSystem.Instance.SpawnLiveStreamEventItem();
		LiveStreamEventItems.Add(liveStreamEvent);
		liveStreamEvent.UpdateUI(matchEvent, matchEvent.IsHome);
		liveStreamEvent.transform.SetParent(ScrollView.content.transform, false);
	}
	
	void ClearLiveStreamEvents() {
		foreach(LiveStreamEventItem item in LiveStreamEventItems) {
			PoolingSystem.Instance.DespawnLiveStreamEventItem(item);
		}
		LiveStreamEventItems.Clear();
	}

	void InstantiateMatchEvent (string matchEventType) {
		MatchEventItem matchEventItem = PoolingSystem.Instance.SpawnMatchEventItem();
		MatchEventItems.Add(matchEventItem);
		matchEventItem.UpdateUI(matchEventType);
		matchEventItem.transform.SetParent(ScrollView.content.transform, false);
	}

	void ClearMatchEvents() {
		foreach(MatchEventItem item in MatchEventItems) {
			PoolingSystem.Instance.DespawnMatchEventItem(item);
		}
		MatchEventItems.Clear();
	}

	/// <summary>
	/// Resetting currentIndex to 0 makes the next CreateLiveStream process every event again.
	/// </summary>
	void ClearLiveStreamItems() {
		ClearLiveStreamEvents();
		ClearMatchEvents();
		FullTimeLabel.SetActive(false);
		currentIndex = 0;
	}

	/// <summary>
	/// Pairs each existing row with its event in order, skipping a marker event because markers
	/// have no LiveStreamEventItem row. For events [goal, half time, card] and rows [goal row, card
	/// row], row 0 takes index 0, then index 1 is half time, so row 1 takes index 2.
	/// </summary>
	void UpdateMatchEvent(List <MatchEvent> matchEvents) {
		int i = 0;
		foreach (LiveStreamEventItem liveStreamItem in LiveStreamEventItems) {
			if (matchEvents [i].MatchEventType == MatchEvent.EVENT_TYPE_HALF_TIME_STARTED || matchEvents [i].MatchEventType == MatchEvent.EVENT_TYPE_FIRST_EXTRA_TIME || matchEvents [i].MatchEventType == MatchEvent.EVENT_TYPE_SECOND_EXTRA_TIME) {
					i++;
			}
				liveStreamItem.UpdateUI(matchEvents[i], matchEvents[i].IsHome);
				i++;
		} 
	}

	void CreateMatchEvent (MatchEvent matchEvent) {
			switch (matchEvent.MatchEventType) {
			case MatchEvent.EVENT_TYPE_HALF_TIME_STARTED:
				InstantiateMatchEvent("Half Time");
				break;
			case MatchEvent.EVENT_TYPE_FIRST_EXTRA_TIME:
				InstantiateMatchEvent("First ET");
				break;
			case MatchEvent.EVENT_TYPE_SECOND_EXTRA_TIME:
				InstantiateMatchEvent("Second ET");
				break;
			case MatchEvent.EVENT_TYPE_FULL_TIME:
				FullTimeLabel.SetActive(true);
				break;
			default:
				InstantiateLiveStreamEvent(matchEvent);
				break;
			}
		}
	
	/// <summary>
	/// Existing rows are refreshed before new ones are appended from currentIndex. An empty event
	/// list changes no visibility but still sets currentIndex to 0.
	/// </summary>
	public void CreateLiveStream () {
		List <MatchEvent> matchEvents = match.MatchEvents;
		if (matchEvents.Count != 0) {

			UpdateMatchEvent(matchEvents);
				
				for (int i = currentIndex; i < matchEvents.Count; i++) {
						
						CreateMatchEvent(matchEvents[i]);						
				}
			
			NoDataAvailable.SetActive(false);
			// A normalized vertical position of 1 scrolls the list to its top.
			ScrollView.verticalNormalizedPosition = 1f;
			ScrollView.gameObject.SetActive(true);
		}
		currentIndex = matchEvents.Count;
	}

	/// <summary>
	/// Updates for other matches, or while this page's object is inactive, are ignored.
	/// </summary>
	void UpdateMatchEvents (string matchId) {
		if (gameObject.activeSelf && matchId.Equals (match.Id)) {
			CreateLiveStream ();
		}
	}
}
