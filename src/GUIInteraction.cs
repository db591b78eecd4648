using UnityEngine;

/// <summary>
/// The panels, tutorial prompts and start state that the diver shows and reads.
/// </summary>
public class GUIInteraction : MonoBehaviour {
	public enum GameStartState {
		Male, Female
	}

	public static GUIInteraction I;
	public static GameStartState startState;

	public GameObject tuturialOne;
	public GameObject tuturialTwo;
	public GameObject tuturialThree;
	public GameObject tutorialPanel;
	public GameObject panelDiveAttempt;
	public GameObject panelOverlay;
	public UIToggle toggleTutorial;

	void Awake () {
		I = this;
	}
}
