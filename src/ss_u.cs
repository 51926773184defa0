/*
 * Static numeric helpers for the ss_ components: clamping, wrap-around, stepping a value toward a
 * target, logging, and one shared random generator that InitRand replaces and Rand reads.
 */
using UnityEngine;

/// <summary>
/// Static helpers shared by the ss_ components.
/// </summary>
public class ss_u {
	/// <summary>
	/// Seeded with 0, so Rand gives the same sequence on every run until InitRand replaces it.
	/// </summary>
	private static System.Random	m_rand	= new System.Random(0);

	//--------------------------------------------
	// 範囲内に収める.下限を先に、上限を後に見るので min > max なら max.
	//--------------------------------------------
	public static float Clamp(float val, float min, float max) {
		if(val < min) { val = min; }
		if(val > max) { val = max; }
		return val;
	}
	public static int Clampi(int val, int min, int max) {
		if(val < min) { val = min; }
		if(val > max) { val = max; }
		return val;
	}

	public static int Abs(int val) { return (val < 0) ? -val : val; }

	//--------------------------------------------
	// max を越えたら min へ、min を下回ったら max へ回り込む.
	//--------------------------------------------
	public static int Repeat(int val, int min, int max) {
		// Jumps straight to the other bound instead of taking a modulus: Repeat(5, 0, 3) gives 0,
		// not 1.
		if(val > max) { return min; }
		if(val < min) { return max; }
		return val;
	}

	//--------------------------------------------
	// val を aim へ step ずつ近づける(越えない).到達したら true.
	//--------------------------------------------
	public static bool ApproachValue(ref float val, float aim, float step) {
		if(val < aim) {
			// Clamping between val and aim stops the step at aim. With val=0.9, aim=1 and
			// step=0.25, val becomes exactly 1, so the equality test below succeeds.
			val	= Mathf.Clamp(val + step, val, aim);
		} else if(val > aim) {
			val	= Mathf.Clamp(val - step, aim, val);
		}
		return (val == aim);
	}

	public static void PRINT(string str) { Debug.Log(str); }

	//--------------------------------------------
	// 乱数.同じシードなら同じ並び.
	//--------------------------------------------
	public static void InitRand(int seed) { m_rand = new System.Random(seed); }
	public static int Rand() { return m_rand.Next(); }
}
