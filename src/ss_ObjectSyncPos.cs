/*
 * Each physics step sets this object's local position to Target's local position, scaled per axis
 * by Rate, plus Offset.
 */
using UnityEngine; 

public class ss_ObjectSyncPos : MonoBehaviour {
	public GameObject Target = null; 
	public Vector3 Offset = Vector3.zero; 
	public Vector3 Rate = new Vector3(1, 1, 1); 

	//=== ===
	private void FixedUpdate() { 
		if ( Target == null ) return; 
		Vector3 target = Target.transform.localPosition; 
		// A zero Rate component keeps this object's own value on that axis instead of scaling the
		// target's value to zero.
		target.x = Rate.x == 0 ? transform.localPosition.x : target.x * Rate.x; 
		target.y = Rate.y == 0 ? transform.localPosition.y : target.y * Rate.y; 
		target.z = Rate.z == 0 ? transform.localPosition.z : target.z * Rate.z; 
		target += Offset; 
		transform.localPosition = target; 
	} 
} 
