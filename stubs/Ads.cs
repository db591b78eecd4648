// Stand-in for the ad service: it shows no ads; it records and logs that the ad is hidden.
using UnityEngine;

public class Ads {
	public static readonly Ads I = new Ads();
	public bool hidden;

	public void Hide () {
		hidden = true;
		Debug.Log("Ads: hidden");
	}
}
