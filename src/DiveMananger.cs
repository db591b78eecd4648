/*
 * Steps through the performances in response to Messenger events. DiverMessengerSet resets the
 * player, announces the mode and readies the first performance. DiveStarted starts a coroutine
 * that waits the diver's maxPressTime and then broadcasts PerformanceReady. DiveCompleted returns
 * the diver to the platform, advances the player, and either readies the next performance or
 * broadcasts GameCompleted. OnDestroy removes the listeners that Awake added.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Runs the game's dives in turn: readies each performance, launches the diver once the charge
/// window has passed, and puts the diver back on the platform for the next.
/// </summary>
public class DiveMananger : MonoBehaviour {
	public class Performance {
		public float divePower;
		public int rotateDirection = 1;
		public float targetRotations;
		public bool feetFirst;
	}

	public static DiveMananger I;
	public Performance[] performances;
	public bool advancedMode;
	public GameObject hiddenJumpButton;
	public MyPlayer player = new MyPlayer();

	void Awake () {
		I = this;
		Messenger.AddListener( "DiverMessengerSet", OnDiverMessengerSet );
		Messenger.AddListener( "DiveStarted", OnDiveStarted );
		Messenger.AddListener( "DiveCompleted", OnDiveCompleted );
	}

	void OnDestroy () {
		Messenger.RemoveListener( "DiverMessengerSet", OnDiverMessengerSet );
		Messenger.RemoveListener( "DiveStarted", OnDiveStarted );
		Messenger.RemoveListener( "DiveCompleted", OnDiveCompleted );
	}

	void OnDiverMessengerSet () {
		player.Reset();
		Messenger.Broadcast( "AdvancedModeSet", advancedMode );
		Messenger.Broadcast( "GameStarted" );
		ReadyPerformance();
	}

	void ReadyPerformance () {
		GUIInteraction.I.panelDiveAttempt.SetActive(true);
		hiddenJumpButton.SetActive(true);
		GUIInteraction.I.panelOverlay.SetActive(false);
		Messenger.Broadcast( "DiveReady", performances[player.currentDive] );
	}

	void OnDiveStarted () {
		StartCoroutine(LaunchAfterCharge());
	}

	IEnumerator LaunchAfterCharge () {
		// The wait counts down in scaled time. With a maxPressTime of 1 and 1/64 s frames,
		// PerformanceReady comes 64 frames after DiveStarted, and frames at time scale 0 do not
		// count.
		yield return new WaitForSeconds(Diver.I.maxPressTime);
		Messenger.Broadcast( "PerformanceReady" );
	}

	void OnDiveCompleted () {
		Diver.I.transform.position = Diver.I.platform.position + Diver.I.spawnOffset;
		Diver.I.transform.rotation = Quaternion.identity;
		player.AdvanceDive();

		if (player.currentDive < performances.Length) {
			ReadyPerformance();
		} else {
			Messenger.Broadcast( "GameCompleted" );
		}
	}
}
