/*
 * Each physics step, and on enable, places this object at another object's position plus m_offset
 * and can copy its rotation. The followed object is m_target if set. Otherwise it is the result of
 * ss_uo.GetObject for m_target_name, replaced by ss_uo.FindChild's result for m_child_name when
 * that is not null.
 */
using UnityEngine; 

public class ss_ObjectFollow : MonoBehaviour {
	//=== ===
	public GameObject m_target = null; 
	public string m_target_name = ""; 
	public string m_child_name = ""; 
	public bool m_local_self = false;
	public bool m_local_target = false;
	public bool m_sync_rotate = false; 
	public Vector3 m_offset = new Vector3(0, 0, 0); 

	private bool m_stop = false; 
	//=== ===
	private void Start() { 
		m_stop = false; 
	} 
	private void FixedUpdate() { 
		if ( m_stop ) return; 
		UpdateTarget(); 
	} 
	private void OnEnable() { 
		UpdateTarget(); 
	} 

	public void SetStop ( bool flag ) { 
		m_stop = flag; 
	} 
	public bool GetStop () { 
		return m_stop; 
	} 

	private void UpdateTarget () { 
		GameObject obj = m_target; 
		// The lookup is not stored in m_target, so it runs again every step while m_target is
		// unset.
		if ( obj == null ) {
			GameObject aim = ss_uo.GetObject( m_target_name ); 
			if ( aim ) { 
				obj = ss_uo.FindChild( aim, m_child_name, true ); 
				if ( obj == null ) {
					obj = aim; 
				} 
			} 
		} 
		if ( obj ) { 
			Vector3 pos = obj.transform.position; 
			// The target's local position is relative to its own parent; m_local_self then picks
			// which space this object is written in.
			if ( m_local_target ) {
				pos = obj.transform.localPosition; 
			} 
			pos += m_offset; 
			if ( m_local_self ) { 
				gameObject.transform.localPosition = pos; 
			} else { 
				gameObject.transform.position = pos; 
			} 
			if ( m_sync_rotate ) { 
				gameObject.transform.eulerAngles = obj.transform.eulerAngles; 
			} 
		} 
	} 
} 
