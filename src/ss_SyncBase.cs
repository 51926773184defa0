/*
 * Manages room membership over Unity's legacy Network RPCs. The server gives each newly connected
 * player a free user slot and marks the slots of dropped players as disconnected. Every peer then
 * applies seat, personal-data and disconnect updates through buffered RPCs. Update drives host
 * migration first, and everything else waits while it runs. When migration starts, ReadyMigration
 * picks the lowest-numbered remaining user as the new host. That user creates a server, and the
 * other users find it by GUID and reconnect, with timeouts that fall back to the disconnected
 * level. Shared state lives in static fields, while the pending-entry and reseat slots belong to
 * each instance.
 */
using UnityEngine;


/*
・ネットワークマネージメント

*/



public class ss_SyncBase : MonoBehaviour
{
	/// <summary>
	/// Set when the local side disconnects on purpose, which makes ReadyMigration refuse to
	/// migrate.
	/// </summary>
	public static bool  m_disconnect     = false;

	/// <summary>
	/// Clients look for a host-list entry whose comment equals this value.
	/// </summary>
	public static string MIG_SERVER_GROUP = "migration";
	/// <summary>
	/// These hold the chosen host's GUID, whether migration is running, whether its one-time
	/// create-or-connect step is still pending, whether this peer is the new host, and the
	/// migration start time.
	/// </summary>
	private static string m_mig_guid      = "";
	private static bool m_mig_try         = false;
	private static bool m_mig_try_server  = false;
	private static bool m_mig_host        = false;
	private static float m_mig_time       = 0.0f;


	void Awake()
	{
		m_entry_user = -1;

		// Debug用
		GameObject obj = GameObject.Find("DebugText");
		if(obj != null)
			m_debug_text = obj.GetComponent<TextMesh>();

		DontDestroyOnLoad(this);
	}



	void Update()
	{
		// マイグレーション中
		WaitMigration();
		// While migration runs, entry checks, connection checks and reseating are all skipped.
		if(IsMigration() == true) return;

		// クライアントのエントリーチェック中
		if(CheckEntry() == false)
		{
			// ゲームロード中
			if(ss_NetworkLevelLoad.m_level_load == true)
				CheckConnections();
		}


		// 今現在の部屋の状態確認用の表示
		DebugText("Room ph : "+ss_NetworkUserData.m_room.phase);


		// 座席再入場
		if(m_retake_seat >= 0)
		{
			// A slot set by SendResetSeat is taken again on the next frame and then cleared, so it
			// is sent only once.
			CallSendTakeSeat(m_retake_seat, true);
			m_retake_seat = -1;
		}
	}



	public static bool IsGameStop()
	{
		if(IsMigration() == true)
		{
			return true;
		}
		return false;
	}

	public static void Reset(){
		ss_NetworkLevelLoad.ResetConnect();
		ss_ConnectGuiMasterServer.ResetConnect();
		
		// -1 means no disconnect RPC is pending, and a time of 0 lets the next CheckConnections
		// run at once.
		m_client_dis = -1;
		m_connection_time = 0;
	}

	public static void Disconnect(){
		
		m_disconnect = true;
		
		// マスターサーバーに接続しているならば切る
		ss_ConnectGuiMasterServer.DisconnectServer();
		
		Reset();
	}

	// ルームトップへ
	public static void DestroySyncAll()
	{
		ss_SyncBase[] syncs = FindObjectsOfType(typeof(ss_SyncBase)) as ss_SyncBase[];
		foreach(ss_SyncBase sync in syncs){
			Destroy(sync.gameObject);
		}
	}



	// 接続状態のチェック
	public void CheckConnections()
	{
		// サーバーのみ所有
		if(Network.isServer == false) return;

		// 前回のチェックから 1 秒未満なら何もしない
		if(m_connection_time != 0.0f)
		{
			// Checks run at most once per second of real time; a stored time of 0 lets the first
			// call through.
			float dif = Time.realtimeSinceStartup - m_connection_time;
			if(dif < 1.0f) return;
		}
		m_connection_time = Time.realtimeSinceStartup;

		// クライアント連絡中
		if(m_client_dis < 0)
		{
			// Marks which slots belong to players who are still connected. Only the first
			// connected player without personal data is chosen for entry in each pass.
			bool[] check_enable = new bool[ss_NetworkUserData.USER_LIMIT];
			NetworkPlayer new_player = new NetworkPlayer();
			bool try_entry = false;

			// 接続完了したプレイヤーはエントリー済み
			foreach(NetworkPlayer player in Network.connections)
			{
				ss_NetworkUserData.PersonalData data = ss_NetworkUserData.GetPersonal(player.guid);
				
				// 存在する
				if(data != null)
				{
					check_enable[data.net.user] = true;
				}
				// 存在しない
				else
				{
					if(try_entry == false)
					{
						new_player = player;
						try_entry = true;	// 複数回は通らないように
					}
				}
			}

			// 誰か接続が途切れてニューク
			for(int i=1;i<ss_NetworkUserData.USER_LIMIT; i++)
			{
				// Slot 0 is left out of this scan. At most one dropped slot is reported per pass,
				// and m_client_dis stays set until SendPersonalDis clears it, which holds back the
				// entry below.
				ss_NetworkUserData.PersonalData data = ss_NetworkUserData.m_personal[i];
				if(data.net.enable == true && data.net.disconnect == false)
				{
					if(check_enable[i] == false){
						CallSendPersonalDis(i);

						ss_u.PRINT("CallSendPersonalDis  m_client_dis = " + m_client_dis);
						break;
					}
				}
			}

			// ニューク完了したら
			if(m_client_dis < 0)
			{
				// 接続してくるプレイヤーが来たらすぐエントリー
				if(try_entry == true)
				{
					// Once a slot is claimed, the new player is told to load the current level.
					if(EntryPersonal(new_player.guid) == true)
					{
						GameObject obj = GameObject.Find(ss_NetworkLevelLoad.OBJECT_NAME);
						if(obj)
							obj.GetComponent<ss_NetworkLevelLoad>().CallLoadLevel( Application.loadedLevelName, new_player );
					}
				}
			}
		}
	}


	// 保持用のエントリーチェック
	public bool CheckConnectionsLoad(ref bool entry)
	{
		// サーバーのみ所有
		if(Network.isServer == false) return false;

		// The host enters itself first. Clients are entered one per call, and only after the
		// host's data exists. The method returns true while an entry waits for confirmation.
		if(m_entry_user < 0)
		{
			// ホスト自身のエントリー
			if(ss_NetworkUserData.GetPersonal(Network.player.guid) == null)
			{
				// 無けりゃつくる
				EntryPersonal(Network.player.guid);
			}
			else 
			{
				// クライアントのエントリーチェック
				foreach(NetworkPlayer player in Network.connections)
				{
					// 存在しない
					if(ss_NetworkUserData.GetPersonal(player.guid) == null)
					{
						// センから来たときはクライアントの設定要求の戻しが来るまでスルー
						entry = EntryPersonal(player.guid);
						if(entry)
							break;
					}
				}
			}
		}

		// エントリーが確定するまでスルー
		if(m_entry_user < 0) return false;

		return true;
	}



	bool EntryPersonal(string guid)
	{
		// Finds a free slot, broadcasts the GUID binding for it and remembers the slot, so
		// CheckEntry waits until that slot becomes enabled.
		int emp_num = 0;
		ss_NetworkUserData.PersonalData data = ss_NetworkUserData.GetPersonalEmpty(ref emp_num);
		
		if(data != null)
		{
			CallSendPersonalGuid(guid,  emp_num,  Application.loadedLevelName);
			m_entry_user = emp_num;
			return true;
		}
		return false;
	}


	bool CheckEntry()
	{
		// 登録待ち
		if(m_entry_user >= 0)
		{
			// Returns true, which blocks connection checks in Update, until the pending slot's
			// net.enable becomes true.
			if(ss_NetworkUserData.m_personal[m_entry_user].net.enable == true)
			{
				m_entry_user = -1;
			}
			else
			{
				return true;
			}
		}
		return false;
	}



	public void CallSendPersonalGuid(string guid, int index, string level_name)
	{
		NetworkView view = GetComponent<NetworkView>();
		// AllBuffered also replays this call to players who connect later.
		view.RPC( "SendPersonalGuid", RPCMode.AllBuffered, guid, index, level_name );
	}
	[RPC]
	void SendPersonalGuid( string guid, int index, string level_name )
	{
		// Out-of-range indices and null GUIDs are ignored.
		if(IsUserIndex(index) == false || guid == null) return;

		// パーソナル設定
		ss_NetworkUserData.m_personal[index].SetNetwork(guid, index);

		// 自分のデータ
		if(guid.CompareTo(Network.player.guid) == 0)
		{
			ss_NetworkUserData.m_mine.SetNetwork(guid, index);
			
			// 乱数の共有化
			ss_NetworkUserData.m_mine.net.rand_seed = ss_NetworkUserData.m_personal[index].net.rand_seed;
		}
	}


	// 接続ユーザーの昇天
	public void CallSendPersonalDis(int index)
	{
		// Setting the slot here pauses CheckConnections' entry step until the RPC handler clears
		// it.
		m_client_dis = index;
		NetworkView view = GetComponent<NetworkView>();
		view.RPC( "SendPersonalDis", RPCMode.AllBuffered, index  );
	}
	[RPC]
	void SendPersonalDis( int index )
	{
		if(IsUserIndex(index) == false) return;

		ss_NetworkUserData.m_personal[index].DisconnectNetwork();
		m_client_dis = -1;
	}


	// 自分のデータ送信
	public void CallSendPersonalMine()
	{
		ss_NetworkUserData.PersonalData pt = ss_NetworkUserData.m_mine;
		NetworkView view = GetComponent<NetworkView>();
		view.RPC( "SendPersonalData", RPCMode.AllBuffered, pt.net.user, pt.name, pt.net.rand_seed, pt.level );
	}
	[RPC]
	void SendPersonalData( int num, string name, int rand, int param )
	{
		ss_NetworkUserData.SetPersonal(	(uint)num, name,  param, 0, 0,  
										-1, true, rand );
	}


	// 座席予約
	public void ReserveSeat(int seat, int param)
	{
		// 座席に座るメインデータ
		if(ss_NetworkUserData.m_main.approved == false)
		{
			string str = "User " + ss_NetworkUserData.m_mine.net.user;
			ss_NetworkUserData.m_main.name   = str;
		}
		
		ss_NetworkUserData.SetMainToPersonal(param);

		// 自分の情報を所有
		CallSendTakeSeat(seat, false);
	}

	// 座席取得データ送信：自座席状況
	public void CallSendTakeSeat(int seat_reserve, bool force_set)
	{
		// The local room keeps the requested seat before the broadcast.
		ss_NetworkUserData.m_room.seat_reserve = seat_reserve;

		ss_NetworkUserData.PersonalData pt = ss_NetworkUserData.m_mine;
		NetworkView view = GetComponent<NetworkView>();

		view.RPC( "SendTakeSeat", RPCMode.AllBuffered, pt.net.user, pt.name,  pt.level, pt.hp, pt.hp_max,  
										seat_reserve, pt.net.rand_seed, force_set );
	}
	[RPC]
	void SendTakeSeat( int index, string name,  int level, int hp, int hp_max,  int seat, int rand, bool force_set )
	{
		// 座る
		ss_NetworkUserData.SetSeatUser(index, name, level, hp, hp_max, seat, true, rand, force_set);
	}


	public void CallSendStandUp(int seat)
	{
		NetworkView view = GetComponent<NetworkView>();
		view.RPC( "SendStandUp", RPCMode.AllBuffered, seat );
	}
	[RPC]
	void SendStandUp(int seat)
	{
		// 座席取得：全員の反映
		ss_NetworkUserData.LeaveSeatUser(seat);
	}

	public void CallSendResetSeat(int phase)
	{
		NetworkView view = GetComponent<NetworkView>();
		view.RPC( "SendResetSeat", RPCMode.AllBuffered, phase );
	}
	[RPC]
	void SendResetSeat(int phase)
	{
		// ゲーム座席の掃除
		m_retake_seat = ss_NetworkUserData.ResetSeat(true);
		
		// フェイズ戻し
		ss_NetworkUserData.m_room.phase = phase;
	}


	// マイグレーション開始
	// リセットするかどうかはロジック上分かるので、opt_reset のような余計なパラメタは付けない
	// 今呼び出されているリソースに対して安全策を取るため、frame 遅延させて実行
	public bool ReadyMigration()
	{
		// Cleared first, so a refusal or too few users leaves migration off.
		m_mig_try = false;

		// 自分から切断しているなら何もしない
		if(m_disconnect == true) return false;

		// チェック用
		int min_num = 0;
		int user_count = 0;
		// Counts enabled users in slots 1 and up and remembers the lowest such slot. Example: with
		// slots 2, 3 and 5 enabled, the count is 3 and min_num is 2, so slot 2's owner becomes
		// host.
		for(int i=1;i<ss_NetworkUserData.USER_LIMIT; i++)
		{
			ss_NetworkUserData.PersonalData data = ss_NetworkUserData.m_personal[i];
			if(data.net.enable == true)
			{
				if(user_count == 0)
					min_num = i;

				user_count++;
			}
		}

		// 残り人数が 2 人以上ならば
		if(user_count >= 2)
		{
			// 終了待ちの時間
			m_mig_guid = ss_NetworkUserData.m_personal[min_num].net.guid;
			// This peer is the new host when its own user number is the chosen slot.
			m_mig_host = (min_num == ss_NetworkUserData.m_mine.net.user);
			m_mig_try = true;
			m_mig_try_server = true;
			m_mig_time = Time.realtimeSinceStartup;

			DebugText( "Migration host = "+min_num +"\n mine:" +m_mig_host	+ "\n GUID:" + m_mig_guid +"\n befo:"+ss_NetworkUserData.m_personal[0].net.guid );

			// ここで一旦ホスト変更しておかないと host_id が最新にならない
			ss_NetworkUserData.ChangePersonal((uint)min_num, 0);

			// 切断依頼
			ss_NetworkUserData.m_personal[min_num].DisconnectNetwork();

			// 自身の状態も更新
			if(min_num == ss_NetworkUserData.m_mine.net.user)
				ss_NetworkUserData.m_mine.net.user = 0;

			// 強制的にログロードに飛ばす
			ss_NetworkLevelLoad.m_level_load = true;
			// These flags send every peer to level loading while migration runs.
			ss_NetworkLevelLoad.m_level_select = true;
		}
		else
		{
			DebugText("Continuation is impossible. count = "+user_count);
		}

		return m_mig_try;
	}


	private void WaitMigration()
	{
		// Does nothing until ReadyMigration has started a migration.
		if(m_mig_try == false) return;

		bool timeout = false;

		if(m_mig_host == true)	// マイグレーションホスト 
		{
			// 最初だけ
			if(m_mig_try_server == true)
			{
				// The new host creates the server on the first frame and returns. The completion
				// check starts on later frames.
				ss_ConnectGuiMasterServer.CreateServer( MIG_SERVER_GROUP );
				m_mig_try_server = false;
				return;
			}


			// 終了確認
			/////////////////////////////////////////////

			bool all = true;
			int count = 0;
			// Counts users in slots 1 and up who are enabled, not disconnected and whose GUID
			// matches a current connection. Any user who is missing sets all to false.
			for(int i=1;i<ss_NetworkUserData.USER_LIMIT; i++)
			{
				ss_NetworkUserData.PersonalData data = ss_NetworkUserData.m_personal[i];
				if(data.net.enable == true && data.net.disconnect == false)
				{
					bool con = false;
					foreach(NetworkPlayer player in Network.connections)
					{
						// 接続しているユーザーはOK
						if(data.net.guid.CompareTo(player.guid) == 0)
						{
							con = true;
							count++;
							break;
						}
					}

					// 誰かが終了していない
					if(con == false)
						all = false;
				}
			}

			// 誰か切断したままニューク
			if(all == false)
			{
				// After 20 s, migration finishes if at least one user reconnected; otherwise it
				// times out.
				if(CheckMigrationTimeout(20.0f) == true)
				{
					// 後 1 人いたからうまくいった
					if(count >= 1)
					{
						all = true;
					}
					else
					{
						// 20 秒待っても駄目だったから駄目だった
						timeout = true;
					}
				}
			}

			// ゲーム復活へ
			if(all == true)
			{
				NetworkView view = GetComponent<NetworkView>();
				// EndMigration clears m_mig_try on every peer, this one included.
				view.RPC( "EndMigration", RPCMode.AllBuffered );
			}

			/////////////////////////////////////////////

		}
		else	// マイグレーション client 
		{
			// 最初だけ
			if(m_mig_try_server == true)
			{
				// PollHostList returns the most recently received list, so the chosen host's entry
				// may only appear on a later frame. The search repeats each frame until
				// Network.Connect succeeds.
				MasterServer.RequestHostList( ss_ConnectGuiMasterServer.GAME_TYPE_NAME );
				HostData[] datas = MasterServer.PollHostList();

				foreach(HostData data in datas)
				{
					if(data.comment.CompareTo(MIG_SERVER_GROUP) == 0)
					{
						if(m_mig_guid.CompareTo(data.guid) == 0)
						{
							NetworkConnectionError  conn = Network.Connect(data);
							if(conn == NetworkConnectionError.NoError)
							{
								m_mig_try_server = false;

								// ここで終わり
								m_mig_time = 0.0f;	// 一旦休憩

								DebugText("Migration connect wait");
							}
							break;
						}
					}
				}
			}

			// 終了待ち
			if(CheckMigrationTimeout(15.0f) == true)
				timeout = true;
		}
		


		// ニュークします
		// サーバーがゲームが始まるまでにニュークしてきた場合
		if(timeout == true)
		{
			// 切断
			Disconnect();

			// ルームから抜ける
			ss_NetworkUserData.ResetRoomLeave();

				
			// A timeout ends the session: disconnect, leave the room and load the disconnected
			// level.
			Application.LoadLevel(ss_NetworkLevelLoad.DISCONNECTED_LEVEL);
			
			m_mig_try = false;
		}
	}

	bool CheckMigrationTimeout(float sec)
	{
		// A start time of 0 never times out.
		if(m_mig_time != 0.0f)
		{
			float dif = Time.realtimeSinceStartup - m_mig_time;
			if(dif >= sec)
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsMigration()
	{
		return m_mig_try;
	}


	// マイグレーション終了
	[RPC]
	void EndMigration(  )
	{
		m_mig_try = false;

		DebugText("Migration complete.\n New host name : " + ss_NetworkUserData.m_personal[0].name);
	}



	// ユーザー番号の範囲確認
	private static bool IsUserIndex(int index)
	{
		// Valid indices run from 0 to USER_LIMIT - 1.
		return (index >= 0 && index < ss_NetworkUserData.USER_LIMIT);
	}

	// Debug用
	protected void DebugText(string msg)
	{
		if(m_debug_text != null)
			m_debug_text.text = msg;
	}


	// 切断したクライアントエントリー番号
	static int m_client_dis = -1;
	static private float m_connection_time = 0f;

	// クライアントエントリーチェック用の番号
	int m_entry_user = -1;
	int m_retake_seat = -1;

	TextMesh m_debug_text = null;
}
