/*
 * Sets a single Text label to the string it is given.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchEventItem : MonoBehaviour {

	public Text Label;
	
	public void UpdateUI(string label){
		Label.text = label;
	}
}
