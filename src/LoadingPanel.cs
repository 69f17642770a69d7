/*
 * Calls StartUp.Initialize when this panel's object awakes.
 */
using UnityEngine;

public class LoadingPanel : MonoBehaviour {
	
	void Awake () {
		StartUp.Initialize();
	}
}
