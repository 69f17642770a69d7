/*
 * A bench row for one substitute. A null entry blanks every text and hides the shirt icon;
 * otherwise the row shows the position, the shirt number and the last name from
 * FormationUtils.GetLastName.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubstitutionalItem : MonoBehaviour {

	public Text Position;
	public GameObject ShartIcon;
	public Text Number;
	public Text Name;

	public void UpdateUI (FormationEntry substitute) {
		if (substitute == null) {
			Position.text = string.Empty;
			ShartIcon.SetActive (false);
			Number.text = string.Empty;
			Name.text = string.Empty;
		} else {
			Position.text = substitute.PlayerPosition;
			ShartIcon.SetActive (true);
			Number.text = substitute.ShirtNumber.ToString ();
			Name.text = FormationUtils.GetLastName (substitute.PlayerName);
		}
	} 

}
