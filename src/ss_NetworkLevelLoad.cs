/*
 * Runs a networked scene change that every peer makes together, on an object that survives level
 * loads. Once connected, it network-instantiates a sync object, and the server then picks the hall
 * level, either by a button or automatically in auto mode. Update asks that sync object whether to
 * proceed, and then broadcasts the LoadLevel RPC with a new level prefix. That RPC pauses network
 * traffic, loads the scene, resumes traffic and notifies every GameObject. On a disconnect without
 * migration, it resets the shared state and returns to the entrance level.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(NetworkView))]
public class ss_NetworkLevelLoad : MonoBehaviour
{
	public ss_NetworkLevelLoad()
	{
	}

	public static string ENTRANCE_LEVEL = "NetworkEntrance";
	public static string CONNECTED_LEVEL = "NetworkHall";
	public static string DISCONNECTED_LEVEL = ENTRANCE_LEVEL;
	public GameObject m_sync_obj = null;
	private string m_level_next = "";
	private ss_SyncBase m_sync = null;
	public static string OBJECT_NAME = "LevelLoadObj";
	public static string SYNC_NAME_SELF = "SyncMine";
	/// <summary>
	/// These are static, so other classes can read them, and ResetConnect clears both; once
	/// m_level_load is set by LoadLevel, Update stops driving the load.
	/// </summary>
	public static bool m_level_select = false;
	public static bool m_level_load = false;
	/// <summary>
	/// The prefix of the last level loaded; CallLoadLevel(level, 1) after a prefix of 0 sends
	/// prefix 1, which every receiver stores here.
	/// </summary>
	private static int m_last_level_prefix = 0;

	public static int[] m_debug_info_param = new int[4];
	public static void ResetConnect()
	{
		m_level_select = false;
		m_level_load = false;
	}
	
	void Awake()
	{
		// Keeps this component, and so its RPC handler, alive through the Application.LoadLevel
		// that LoadLevel itself performs.
		DontDestroyOnLoad( this );
		// Group 1 is kept apart from group 0, whose sending LoadLevel switches off during the
		// load.
		GetComponent<NetworkView>().group = 1;
	}

	// Use this for initialization
	void Start()
	{
		// Drops any buffered RPCs in both groups, so they are not replayed to peers that join
		// later.
		Network.RemoveRPCsInGroup( 0 );
		Network.RemoveRPCsInGroup(1);
		ss_NetworkUserData.ResetRoom();
	}
	
	// Update is called once per frame
	void Update()
	{
		if( ss_ConnectGuiMasterServer.m_auto_mode )
		{
			LoadLevelAuto();
		}

		if( m_level_load ){
			return;
		}

		if( m_sync ){
			if( m_level_select ){
				bool isConnectionAll = false;
				// A false result broadcasts the load with the prefix raised by one; a true result
				// that also sets isConnectionAll only clears the debug text.
				if( m_sync.CheckConnectionsLoad( ref isConnectionAll ) == false ){
					CallLoadLevel( m_level_next, 1 );
				}else if( isConnectionAll == true )
				{
					SetDebugInfo();
				}
			}
		}
	}

	void LateUpdate()
	{
	}

	void OnGUI()
	{
		if( ss_ConnectGuiMasterServer.m_auto_mode ){	return;}

		if( Network.peerType == NetworkPeerType.Disconnected )
		{
			return;
		}else{
			if( m_sync == null ){
				CreateSyncObject();
			}else{
				if( m_level_select == false ){
					if( Network.isServer ){
						if( GUI.Button( new Rect(Screen.width - 270, 150, 200, 30), "Go to Stage" ) ){
							SelectLoadLevel( CONNECTED_LEVEL );
						}
					}
				}
			}
		}
	}

	void CreateSyncObject(){
		// Group 0 creates an instance on every peer; only the local one is kept in m_sync and
		// renamed.
		GameObject obj = Network.Instantiate( m_sync_obj, Vector3.zero, Quaternion.identity, 0 ) as GameObject;
		m_sync = obj.GetComponent<ss_SyncBase>();
		m_sync.name = SYNC_NAME_SELF;
	}

	void SelectLoadLevel( string level )
	{
		m_level_next = level;
		m_level_select = true;
	}

	public void CallLoadLevel( string level, int add_prefix )
	{
		GetComponent<NetworkView>().RPC("LoadLevel", RPCMode.All, level, m_last_level_prefix + add_prefix );
	}

	public void CallLoadLevel( string level, NetworkPlayer np )
	{
		// Sends the load to a single player and reuses the current prefix without raising it.
		GetComponent<NetworkView>().RPC("LoadLevel", np, level, m_last_level_prefix );
	}

	[RPC]
	IEnumerator LoadLevel( string level, int level_prefix )
	{
		// Returns early if the level is already loaded, leaving the prefix and the message queue
		// unchanged.
		if( Application.loadedLevelName.CompareTo( level ) == 0 )
		{
			yield break;
		}
		m_level_load = true;
		ss_SyncBase.m_disconnect = false;
        m_last_level_prefix = level_prefix;
		// Stops group 0 sends and incoming message processing, so no network messages reach the
		// scene that is being replaced.
		Network.SetSendingEnabled( 0, false );
		Network.isMessageQueueRunning = false;

		ss_uo.Fade();
		yield return new WaitForSeconds(0.5f);

		//Synchronize the level prefix
		Network.SetLevelPrefix( level_prefix );		
		Application.LoadLevel( level );
		// Yields a frame so the new scene's objects exist before traffic resumes.
		yield return new WaitForSeconds(0.0f);
		Network.isMessageQueueRunning = true;
		Network.SetSendingEnabled( 0, true );
		//Notify our objects that the level and the network are ready
		GameObject[] objs = (GameObject[])FindObjectsOfType(typeof(GameObject));
		foreach(GameObject go in objs){
			// Every GameObject receives the message, and objects with no handler are skipped
			// without error.
			go.SendMessage( "OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver );
		}
	}

    //////////////
    public void OnDisconnectedFromServer()
    {
        // Teardown happens only when the sync object reports no migration.
        if( m_sync.ReadyMigration() == false )
		{
			ss_SyncBase.Reset();
	        ss_NetworkUserData.ResetRoomLeave();
	        ss_SyncBase.DestroySyncAll();
	        ss_NetworkMakeMasterServer.DestroyMasterServer();
	        // Loads a level only when the name is longer than one character.
	        if( DISCONNECTED_LEVEL.Length > 1 ){
	            Application.LoadLevel( DISCONNECTED_LEVEL );
	        }
		}
    }

	public ss_SyncBase GetSync(){
		return m_sync;
	}

	void LoadLevelAuto(){
		if( Network.peerType == NetworkPeerType.Disconnected )
		{
			ss_ConnectGuiMasterServer.RequestRetryAutoConnect();
			return;
		}

		if( m_sync == null ){
			CreateSyncObject();
		}else{
			if( m_level_select == false ){
				if( Network.isServer ){
					SelectLoadLevel( CONNECTED_LEVEL );
				}
			}
		}
	}

	public void SetDebugInfo()
	{
		// Clears the text of the TextMesh on the child named Info.
		GameObject text_obj = transform.FindChild("Info").gameObject;
		if( text_obj ){
			TextMesh text = text_obj.GetComponent<TextMesh>();
			text.text = "";
		}
	}
}
