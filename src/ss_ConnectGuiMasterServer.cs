/*
 * Starts or joins a game listed on the master server, using Unity's legacy networking. While
 * disconnected, OnGUI offers a manual server button and connect buttons unless m_auto_mode is set.
 * In auto mode, Update acts only after RequestRetryAutoConnect has set m_auto_connect and
 * refreshed the host list, and ResetConnect clears that state.
 */
using UnityEngine;

/// <summary>
/// The connection GUI prefab's component: starts a server registered on the master server, or
/// joins a listed host, by hand or in auto mode.
/// </summary>
public class ss_ConnectGuiMasterServer : MonoBehaviour
{
	public static string GAME_TYPE_NAME = "ss_NetworkGame";
	public static string GAME_NAME = "Room";
	public const int LISTEN_PORT = 25000;

	// オートモード
	public static bool m_auto_mode = false;
	public static bool m_auto_connect = false;
	public static int m_auto_retry = 0;
	public static string m_auto_host_guid = "";

	void Awake()
	{
		// 最初だけ枠をつくる、以後はメインデータを残す
		if( ss_NetworkUserData.m_personal[0] == null )
		{
			ss_NetworkUserData.Init();
		}
	}

	void Start()
	{
		MasterServer.RequestHostList( GAME_TYPE_NAME );
	}

	void Update()
	{
		if( m_auto_mode == false || m_auto_connect == false ) return;
		if( Network.peerType != NetworkPeerType.Disconnected ) return;

		// マイグレーション用でないホストに入る、無ければ自分がサーバー
		foreach( HostData data in MasterServer.PollHostList() )
		{
			// Migration hosts are skipped, and the first connect that is accepted wins and has its
			// guid kept. When no host takes the connect, including when the list is empty, this
			// peer becomes the server, so the next frame returns at the peerType check.
			if( data.comment.CompareTo( ss_SyncBase.MIG_SERVER_GROUP ) == 0 ) continue;
			if( Network.Connect( data ) == NetworkConnectionError.NoError )
			{
				m_auto_host_guid = data.guid;
				return;
			}
		}
		CreateServer( "" );
	}

	void OnGUI()
	{
		if( m_auto_mode ) return;
		if( Network.peerType != NetworkPeerType.Disconnected ) return;

		if( GUI.Button( new Rect(10, 10, 200, 30), "Start Server" ) )
		{
			CreateServer( "" );
			return;
		}

		HostData[] datas = MasterServer.PollHostList();
		for( int i = 0; i < datas.Length; i++ )
		{
			GUI.Label( new Rect(10, 50 + i * 40, 200, 30), datas[i].gameName + " " + datas[i].comment );
			if( GUI.Button( new Rect(220, 50 + i * 40, 100, 30), "Connect" ) )
			{
				Network.Connect( datas[i] );
				return;
			}
		}
	}

	public static void CreateServer( string comment )
	{
		// The server allows PLAYER_LIMIT - 1 incoming connections, so with its own peer it holds
		// PLAYER_LIMIT players, and it asks for NAT only when there is no public address.
		Network.InitializeServer( ss_NetworkUserData.PLAYER_LIMIT - 1, LISTEN_PORT, !Network.HavePublicAddress() );
		MasterServer.RegisterHost( GAME_TYPE_NAME, GAME_NAME, comment );
	}

	public static void DisconnectServer()
	{
		if( Network.isServer )
		{
			MasterServer.UnregisterHost();
		}
		Network.Disconnect();
	}

	public static void ResetConnect()
	{
		m_auto_connect = false;
		m_auto_retry = 0;
		m_auto_host_guid = "";
	}

	// 切断中、毎フレーム呼ばれる：ホスト一覧を一度だけ要求する
	public static void RequestRetryAutoConnect()
	{
		// Repeated per-frame calls request the list only once, and m_auto_retry counts those
		// requests.
		if( m_auto_connect ) return;

		MasterServer.RequestHostList( GAME_TYPE_NAME );
		m_auto_connect = true;
		m_auto_retry++;
	}
}
