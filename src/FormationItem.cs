/*
 * Fills one formation row with the player's last name and, in the Position text, the shirt number.
 */
using UnityEngine;
using UnityEngine.UI;

public class FormationItem : MonoBehaviour
{
	public Text Name;
	public Text Position;

	public void UpdateUI(FormationEntry entry)
	{
		Name.text = FormationUtils.GetLastName(entry.PlayerName);
		Position.text = entry.ShirtNumber.ToString();
	}
}
