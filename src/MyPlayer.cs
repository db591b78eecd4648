/// <summary>
/// Tracks dive, attempt and score; advancing a dive zeroes attempts, and Reset zeroes all three.
/// </summary>
public class MyPlayer {
	public int currentDive;
	public int score;
	public int attempt;

	public void AdvanceDive() {
		attempt = 0;
		currentDive++;
	}

	public void Reset() {
		currentDive = 0;
		attempt = 0;
		score = 0;
	}
}
