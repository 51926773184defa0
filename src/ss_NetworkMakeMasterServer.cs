/*
 * On Awake, makes sure an ss_ConnectGuiMasterServer exists, instantiating the connectionGUI prefab
 * if none is found. Each fixed step, it writes the auto-connect state, the peer type and the
 * level-select flag to a child TextMesh. DestroyMasterServer, called from ss_NetworkLevelLoad on
 * disconnect, removes the whole GameObject of that GUI.
 */
using UnityEngine;

public class ss_NetworkMakeMasterServer: MonoBehaviour
{
	public GameObject connectionGUI = null;
	private TextMesh m_debug_text = null;

	void Awake()
	{
		ss_ConnectGuiMasterServer gui = FindObjectOfType(typeof(ss_ConnectGuiMasterServer)) as ss_ConnectGuiMasterServer;
		if( gui == null )
		{
			Object clone = null;
			clone = Object.Instantiate(connectionGUI, Vector3.zero, Quaternion.identity );
			if( clone ){
				// The clone takes ss_NetworkLevelLoad's OBJECT_NAME.
				clone.name = ss_NetworkLevelLoad.OBJECT_NAME;
			}
		}

		// Picks the first TextMesh among the children; if there is none, FixedUpdate writes
		// nothing.
		m_debug_text = transform.GetComponentInChildren<TextMesh>();
	}

	void Start()
	{
		ss_uo.FadeIn();
		if( ss_ConnectGuiMasterServer.m_auto_mode ){
		}
	}

	void FixedUpdate(){
		
		if( m_debug_text ){
			m_debug_text.text =
				"Connect:" + ss_ConnectGuiMasterServer.m_auto_connect + 
				" Retry:" + ss_ConnectGuiMasterServer.m_auto_retry + 
				" Host:" + ss_ConnectGuiMasterServer.m_auto_host_guid +
				"\nPeer:" + Network.peerType + 
				" LevelSelect:" + ss_NetworkLevelLoad.m_level_select;
		}
	}
	
	public static void DestroyMasterServer()
	{
		ss_ConnectGuiMasterServer gui = FindObjectOfType(typeof(ss_ConnectGuiMasterServer)) as ss_ConnectGuiMasterServer;
		if( gui )
		{
			Destroy( gui.gameObject );
		}
	}
}
