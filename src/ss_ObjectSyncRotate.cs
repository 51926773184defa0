/*
 * Each physics step sets this object's local Euler angles to Target's plus Offset, and does
 * nothing while Target is null.
 */
using UnityEngine; 

public class ss_ObjectSyncRotate : MonoBehaviour {
	public GameObject Target = null; 
	public Vector3 Offset = Vector3.zero; 

	//=== ===
	private void FixedUpdate() { 
		if ( Target == null ) return; 
		Vector3 target = Target.transform.localEulerAngles; 
		target += Offset; 
		transform.localEulerAngles = target; 
	} 
} 
