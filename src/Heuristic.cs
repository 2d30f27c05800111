using UnityEngine;
public class Heuristic {
	public Heuristic()
	{
	}
	/**
	 * Manhattan distance.
	 * @param {Number} dx - Difference in x.
	 * @param {Number} dy - Difference in y.
	 * @return {Number} dx + dy
	 */
	public static float Manhattan(float dx, float dy) {
		// Callers pass absolute differences; with a negative dx or dy the sum no longer measures
		// grid distance.
		return dx + dy;
	}

	/**
	 * Euclidean distance.
	 * @param {Number} dx - Difference in x.
	 * @param {Number} dy - Difference in y.
	 * @return {Number} sqrt(dx * dx + dy * dy)
	 */
	public static float Euclidian(float dx, float dy) {
		return Mathf.Sqrt(dx * dx + dy * dy);
	}

	/**
	 * Chebyshev distance.
	 * @param {Number} dx - Difference in x.
	 * @param {Number} dy - Difference in y.
	 * @return {Number} max(dx, dy)
	 */
	public static float Chebyshev(float dx, float dy) {
		return Mathf.Max(dx, dy);
	}
}
