/*
 * Maps lineup grid cells and position labels to screen offsets. Awake fills two static tables. The
 * positions table, keyed "row,column", holds pixel offsets. The labelPositionsList table turns
 * position labels into (row, column) pairs that can be passed to GetPlayerPosition. Both lookups
 * log and return zero for unknown keys, and both need Awake to have run on an instance first,
 * because the tables start out null. GetLastName trims a full name down to its final word, or to
 * the last hyphenated piece of that word.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class FormationUtils : MonoBehaviour {

	/// <summary>
	/// Row 1 holds only column 3. Rows 2 to 5 each have columns 1 to 5. The y offset rises from
	/// -420 in row 1 to about -30 in row 5, and x spreads from about -190 to 190 across the
	/// columns.
	/// </summary>
	public static Dictionary<string, Vector3> positions;

	/// <summary>
	/// Several labels share a cell: CD-L and DM both give (2,2), AM and AM-L both give (4,2), and
	/// Midfielder and CM both give (3,3).
	/// </summary>
	static Dictionary<string, Vector2> labelPositionsList;

	void Awake () {
		positions = new Dictionary<string, Vector3> ();
		positions.Add ("1,3", new Vector3 (0, -420, 0));

		positions.Add ("2,1", new Vector3 (-190, -300, 0));
		positions.Add ("2,2", new Vector3 (-95, -320, 0));
		positions.Add ("2,3", new Vector3 (0, -340, 0));
		positions.Add ("2,4", new Vector3 (95, -320, 0));
		positions.Add ("2,5", new Vector3 (190, -300, 0));

		positions.Add ("3,1", new Vector3 (-180, -200, 0));
		positions.Add ("3,2", new Vector3 (-95, -220, 0));
		positions.Add ("3,3", new Vector3 (0, -240, 0));
		positions.Add ("3,4", new Vector3 (95, -220, 0));
		positions.Add ("3,5", new Vector3 (180, -200, 0));

		positions.Add ("4,1", new Vector3 (-180, -115, 0));
		positions.Add ("4,2", new Vector3 (-90, -140, 0));
		positions.Add ("4,3", new Vector3 (0, -115, 0));
		positions.Add ("4,4", new Vector3 (90, -140, 0));
		positions.Add ("4,5", new Vector3 (180, -120, 0));

		positions.Add ("5,1", new Vector3 (-160, -30, 0));
		positions.Add ("5,2", new Vector3 (-90, -50, 0));
		positions.Add ("5,3", new Vector3 (0, -25, 0));
		positions.Add ("5,4", new Vector3 (90, -50, 0));
		positions.Add ("5,5", new Vector3 (160, -30, 0));

		labelPositionsList = new Dictionary<string, Vector2> ();

		labelPositionsList.Add ("Goalkeeper", new Vector2 (1, 3));

		labelPositionsList.Add ("CD-L", new Vector2(2, 2));
		labelPositionsList.Add ("CD", new Vector2(2, 3));
		labelPositionsList.Add ("CD-R", new Vector2(2, 4));
		labelPositionsList.Add ("LB", new Vector2(2, 1));
		labelPositionsList.Add ("DM", new Vector2(2, 2));
		labelPositionsList.Add ("RB", new Vector2(2, 5));

		labelPositionsList.Add ("Midfielder", new Vector2(3, 3));

		labelPositionsList.Add ("CM-L", new Vector2(3, 2));
		labelPositionsList.Add ("CM", new Vector2(3, 3));
		labelPositionsList.Add ("CM-R", new Vector2(3, 4));

		labelPositionsList.Add ("LM", new Vector2(4, 1));
		labelPositionsList.Add ("AM", new Vector2(4, 2));
		labelPositionsList.Add ("RM", new Vector2(4, 5));

		labelPositionsList.Add ("AM-L", new Vector2(4, 2));
		labelPositionsList.Add ("AM-R", new Vector2(4, 4));

		labelPositionsList.Add ("LC-F", new Vector2(5, 1));
		labelPositionsList.Add ("RC-F", new Vector2(5, 5));

		labelPositionsList.Add ("LF", new Vector2(5, 1));
		labelPositionsList.Add ("CF-L", new Vector2(5, 2));
		labelPositionsList.Add ("CF-R", new Vector2(5, 4));
		labelPositionsList.Add ("RF", new Vector2(5, 5));

		labelPositionsList.Add ("Forward", new Vector2(5, 3));
	}

	/// <summary>
	/// The key is built as "posX,posY", so (2, 3) looks up "2,3" and returns (0, -340, 0), while
	/// (1, 1) is not in the table and returns Vector3.zero.
	/// </summary>
	public static Vector3 GetPlayerPosition (int posX, int posY) {
		string key = posX + "," + posY;
		if (positions.ContainsKey (key)) {
			return positions [key];
		} else {
			Debug.Log ("player position not exist " + key);
			return Vector3.zero;
		}
	}

	/// <summary>
	/// A null or unknown label gives (0,0), which GetPlayerPosition then also reports as missing.
	/// </summary>
	public static Vector2 GetPositionByLabel (string position) {
		if (position == null) return Vector2.zero;
		if (labelPositionsList.ContainsKey (position)) {
			return labelPositionsList [position];
		} else {
			Debug.Log ("player position not exist " + position);
			return Vector2.zero;
		}
	}

	/// <summary>
	/// "Jean Dupont" gives "Dupont" and "Ana Smith-Jones" gives "Jones"; only the last
	/// space-separated word is split on hyphens.
	/// </summary>
	public static string GetLastName(string name) {
		string[] s = name.Split (' ');
		if (s.Last ().Contains ("-")) {
			s = s.Last ().Split ('-');
		}
		return s.Last ();
	}

}
