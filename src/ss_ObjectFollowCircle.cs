/*
 * Keeps this object on a circle of radius m_distance around m_target in the XY plane. The angle is
 * m_degree plus the target's Z rotation, so the object orbits as the target turns. Nothing happens
 * while SetStop(true) is in effect or no target is set.
 */
using UnityEngine; 

public class ss_ObjectFollowCircle : MonoBehaviour {
	//=== ===
	public Transform m_target = null; 
	public bool m_local_self = false; 
	public bool m_local_target = false; 
	public float m_distance = 1.0f; 
	public float m_degree = 0; 

	private bool m_stop = false; 
	//=== ===
	private void Start() { 
	} 
	private void FixedUpdate() { 
		if ( m_stop ) return; 
		if ( m_target == null ) return; 
		Vector3 pos = Vector3.zero; 
		float deg = m_degree; 
		if ( m_local_target ) {
			pos = m_target.localPosition; 
			deg += m_target.localRotation.eulerAngles.z; 
		} else { 
			pos = m_target.position; 
			deg += m_target.rotation.eulerAngles.z; 
		} 
		// Degree 0, target Z rotation 90 and distance 1 give an offset of (0, 1) from the target.
		float rad = deg * Mathf.Deg2Rad; 
		pos.x += Mathf.Cos( rad ) * m_distance; 
		pos.y += Mathf.Sin( rad ) * m_distance; 
		if ( m_local_self ) { 
			transform.localPosition = pos; 
		} else { 
			transform.position = pos; 
		} 
	} 

	//=== ===
	public void SetStop ( bool flag ) { 
		m_stop = flag; 
	} 
	public bool GetStop () { 
		return m_stop; 
	} 
} 
