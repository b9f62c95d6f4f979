using UnityEngine;

public class QuitButton : MonoBehaviour {
	// Update is called once per frame
	void Update () {
		if (!ScenarioCore.GetInstance().Skipping) {
			return;
		}
		// Looked up every frame, but only while skipping.
		var uiManager = GameObject.Find("UIManager").GetComponent<UIManager>();
		if (uiManager.DidAnyPointerHitUI()) {
			return;
		}
		// While skipping, any touch not on the UI stops the skip.
		if (Input.touchCount > 0) {
			SetSkip(false);
		}
	}

	private void OnClick() {
		if (ScenarioCore.GetInstance() == null) {
			return;
		}
		// Each click flips skipping on or off.
		SetSkip(!ScenarioCore.GetInstance().Skipping);
	}

	private void SetSkip(bool skip) {
		if (ScenarioCore.GetInstance() == null) {
			return;
		}
		ScenarioCore.GetInstance().Skipping = skip;
	}
}
