/*
 * Holds shared player and room state in static fields: a main profile (m_main), the local player's
 * record (m_mine), a room with a seat table (m_room), and a fixed array of per-user records
 * (m_personal). Init must run before anything reads m_personal, because the array starts with null
 * slots. Seats point to user indices through m_room.seat_user, and each personal record stores its
 * seat; the seat, copy, swap and AI-fill methods write both sides. Setting an action sends a
 * message to a registered event object and refreshes debug info.
 */
using UnityEngine;

public class ss_NetworkUserData : MonoBehaviour
{
	/// <summary>
	/// Method name that SetAction passes to SendMessage on the registered event object.
	/// </summary>
	public static string EVENT_FUNC_ACTION
		= "UpdateEventAction";

	/// <summary>
	/// While this is null, SetAction sends no message.
	/// </summary>
	private static GameObject m_event_obj = null;

	/// <summary>
	/// ResetSeat(true) walks seat_user with USER_LIMIT as its bound, so these limits must stay
	/// equal.
	/// </summary>
	public const int SEAT_LIMIT = 8;
	public const int PLAYER_LIMIT = 8;
	public const int USER_LIMIT = 8;

	/** イベント用のオブジェクトをセット */
	public static void SetEventObject(GameObject obj)
	{
		m_event_obj = obj;
	}

	/** 有効なパーソナルデータの登録数を得る */
	public static int GetPersonalEntryAmo()
	{
		int result = 0;
		// Counts slots marked exist, whether or not they are connected.
		foreach(PersonalData pd in m_personal) {
			if(pd.exist == false) continue;
			++result;
		}
		return result;
	}

	/** 有効な繋がれている数を取得 */
	public static int GetConnectedAmo()
	{
		int result = 0;
		// Counts net.enable only, so a seated user flagged as disconnected still counts because
		// DisconnectNetwork keeps enable set.
		foreach(PersonalData pd in m_personal) {
			if(pd.net.enable == false) continue;
			++result;
		}
		return result;
	}

	/** 全員のアクションをリセット */
	public static void ResetPersonalAction()
	{
		foreach(ss_NetworkUserData.PersonalData pd in m_personal) {
			pd.action = 0;
			pd.param  = 0;
		}
	}

	/** パーソナルデータをデバッグ出力 */
	public static void DebugPersonalPrint()
	{
		// Searches the scene on every call and does nothing when no ss_NetworkLevelLoad exists.
		ss_NetworkLevelLoad net_load = FindObjectOfType(typeof(ss_NetworkLevelLoad)) as ss_NetworkLevelLoad;
		if(net_load) net_load.SetDebugInfo();
	}

	/** プリハブを読み込んで返す */
	public static GameObject LoadNetworkUserData()
	{
		// Yields null when the resource is missing or is not a GameObject.
		return Resources.Load("NetworkUserDataObj") as GameObject;
	}

	//-- メインデータ --//
	public class MainData
	{
		public string name;
		public int level;
		public int exp;
		public int hp;
		public int hp_max;

		public bool approved;
		public bool login;
		public bool access_bonus;

		//======================================//
		//  メソッド
		//======================================//
		/** リセット */
		public void Reset()
		{
			name      = "Nanashi";
			level     = 1;
			exp       = 0;
			hp        = 100;
			// hp_max follows hp so a reset profile starts at full health.
			hp_max    = hp;
			approved  = false;
			login     = false;
			access_bonus = false;
		}

	};

	//-- ルームデータ --//
	public class RoomInfo
	{
		/// <summary>
		/// Each entry is an index into m_personal, or -1 for an empty seat; a new array holds
		/// zeros, so every seat points at user 0 until ResetSeat runs.
		/// </summary>
		public int[] seat_user = new int[ SEAT_LIMIT ]; // 人数分
		/// <summary>
		/// Seat the local player asked for, or -1; SetSeatUser hands it to m_mine when that seat is
		/// filled.
		/// </summary>
		public int seat_reserve;
		public int phase;
		public int param;
		public int rand_seed;
		public int rate;

		public float time;
		/// <summary>
		/// SetSeatUser and LeaveSeatUser raise these flags; ResetSeatUpdate clears them.
		/// </summary>
		public bool seat_update;
		public bool reset_update;
		public bool reserve_update;

		//======================================//
		//  メソッド
		//======================================//
		/** リセット */
		public void Reset()
		{
			// rate is not touched by Reset.
			phase                = 0;
			param                = 0;
			rand_seed            = 0;
			time                 = 0.0f;
			ResetSeat();
		}

		/** 席をリセット */
		public void ResetSeat()
		{
			for(int i=0; i<SEAT_LIMIT; ++i)
				seat_user[i] = -1;
			seat_reserve = -1;
			ResetSeatUpdate();
		}

		/** 席をリセットした時の更新通知をリセット */
		public void ResetSeatUpdate()
		{
			seat_update    = false;
			reset_update   = false;
			reserve_update = false;
		}

		/** 時計を設定 */
		public void SetTime(float sec)
		{
			time = sec;
		}
	};

	//-- 個別データ --//
	// ネットワーク情報
	public class NetworkData
	{
		public string guid;
		public string msg;
		/// <summary>
		/// Index of this record in m_personal.
		/// </summary>
		public int user;
		public int rand_seed;
		/// <summary>
		/// Connection state, kept apart from PersonalData.exist, which marks an occupied slot.
		/// </summary>
		public bool enable;
		/// <summary>
		/// Set instead of a full reset when a seated user drops, so the seat stays held.
		/// </summary>
		public bool disconnect;
		public bool recv_msg;

		//======================================//
		//  メソッド
		//======================================//
		/** リセット */
		public void Reset()
		{
			guid         = "";
			msg          = "";
			user         = 0;
			rand_seed    = 0;
			enable       = false;
			disconnect   = false;
			recv_msg     = false;
		}
	};

	// 複数用データ
	public class PersonalData
	{
		public string name;
		public string uniqueid;
		public int    seat;
		public int    level;
		public int    hp;
		public int    hp_max;
		public int    action;
		public int    param;
		public bool   exist;
		public bool   keep;
		public Vector3    pos;

		// ネットワーク情報
		public NetworkData net = new NetworkData();

		//======================================//
		//  メソッド
		//======================================//
		/** リセット */
		public void Reset()
		{
			// Clears the network block too, so guid, enable and disconnect return to defaults.
			net.Reset();
			name    = "name";
			uniqueid= "54321";
			seat    = -1;
			level   = 1;
			hp      = 100;
			hp_max  = hp;
			action  = 0;
			param   = 0;
			exist   = false;
			keep    = false;
			pos     = Vector3.zero;
		}

		/** ネットワークをセット */
		public void SetNetwork(string guid, int user)
		{
			net.guid         = guid;
			net.user         = user;
			net.enable       = true;
			net.rand_seed    = ss_u.Rand();
		}

		/** 通信切断 */
		public void DisconnectNetwork()
		{
			// A seated user keeps guid and enable so the seat and its user index survive the drop.
			if(seat >= 0) {
				net.disconnect = true;	// 席にいる場合は切断した事だけをセットしてネットワーク情報は残す
			}
			else {
				net.Reset();			// 席にいない場合はネットワーク情報を消す
			}
		}

		/** アクションをセット */
		public void SetAction(int act, int par, Vector3 po)
		{
			action = act;
			param  = par;
			pos    = po;
			// Listeners are told only after action, param and pos are all stored.
			if(m_event_obj) {
				m_event_obj.SendMessage(ss_NetworkUserData.EVENT_FUNC_ACTION);
			}
			DebugPersonalPrint();
		}

		/** アクションをセット */
		public void SetAction(int act, int par)
		{
			SetAction(act, par, Vector3.zero);
		}

		/** アクションをとる */
		public int TakeAction()
		{
			// Consumes the action: a second call returns 0 until SetAction runs again; param is
			// left as it was.
			int act = action;
			action = 0;
			DebugPersonalPrint();
			return act;
		}

		/** メッセージをセット */
		public void SetMessage(string msg)
		{
			net.msg = msg;
			net.recv_msg = true;
		}

		/** メッセージをとる */
		public string TakeMessage()
		{
			// Each message is returned once; later calls return null until SetMessage stores a new
			// one.
			if(net.recv_msg) {
				net.recv_msg = false;
				return net.msg;
			}
			return null;
		}
		
		
	};

	/** データの初期化をする */
	public static void Init()
	{
		// Slots are allocated only on the first call; later calls reuse them and just reset.
		if(m_personal[0] == null) {
			for(int i=0; i<USER_LIMIT; ++i) {
				m_personal[i] = new PersonalData();
			}
		}
		Reset();
	}

	/** データのリセット */
	public static void Reset()
	{
		m_main    .Reset();
		// Resetting m_mine also sets its seat to -1 and clears its network info.
		m_mine    .Reset();
		ResetRoom();
		ResetPersonal();
	}

	/** 接続しているルーム情報だけでリセットをする */
	public static void ResetRoom()
	{
		m_room    .Reset();
	}

	/** 部屋を離れた時のリセット */
	public static void ResetRoomLeave()
	{
		// HP must be copied back while m_mine.seat still names the seat, since SetPersonalToMine
		// reads it.
		SetPersonalToMain();
		m_mine.seat = -1;
		ResetRoom();
		ResetPersonal();
	}

	/** すべてのパーソナルデータをリセットする */
	public static void ResetPersonal()
	{
		foreach(PersonalData pd in m_personal) {
			pd.Reset();
		}
	}

	/** メインからプレイヤーのパーソナルを取得する */
	public static void SetMainToPersonal( int param )
	{
		// Copies name, level and HP into m_mine; exp and the login flags stay only in m_main.
		m_mine.name     = m_main.name;
		m_mine.level    = m_main.level;
		m_mine.hp       = m_main.hp;
		m_mine.hp_max    = m_main.hp_max;
	}

	/** パーソナルをメインにセットする */
	public static void SetPersonalToMain()
	{
		SetPersonalToMine();
		m_main.hp = m_mine.hp;
	}

	/** パーソナルをオブジェクトにセットする */
	public static bool SetPersonalToMine()
	{
		if(m_mine.seat >= 0) {
			// Follows m_mine.seat to the seated user index, then to that user's record.
			PersonalData pd = m_personal[ m_room.seat_user[ m_mine.seat ] ];
			m_mine.hp = pd.hp;
			return true;
		}
		return false;
	}

	/** 経験値を追加するメソッド。
	 *  return: レベルアップ数
	 */
	public static int AddExp( int exp )
	{
		// Example: level 1, exp 0, add 200; need 100, so one level with 100 left; level 2 needs
		// 160, so the loop stops and LevelUp stores level 2 with exp 100.
		int exp_mine = m_main.exp + exp;
		int level_up = 0;
		int exp_next = GetNextExp();

		while( exp_next <= exp_mine ) {
			++level_up;
			exp_mine -= exp_next;
			exp_next  = GetNextExp( m_main.level + level_up );
		}

		if(level_up > 0) LevelUp( level_up, exp_mine );
		else             m_main.exp = exp_mine;

		return level_up;
	}

	/** 次のレベルアップ経験値を取得するメソッド */
	public static int GetNextExp()
	{
		return GetNextExp( m_main.level );
	}

	/** 指定レベルにまで必要な経験値を取得するメソッド */
	public static int GetNextExp( int level )
	{
		int  lv  = level - 1;
		// lv is the number of levels already gained; level 3 gives lv 2 and 100 + 70 * 2 = 240.
		return 100 + ( 50 + 10 * lv ) * lv;
	}

	/** レベルアップをする毎の設定を行うメソッド */
	public static void LevelUp( int level_add, int exp )
	{
		m_main.level += level_add;
		m_main.exp    = exp;
		SetLevelStatus();
		SetMainToPersonal(0);
	}

	private static void SetLevelStatus()
	{
		// HP refills to the new maximum: level 3 gives 140.
		m_main.hp     = 100 + 20 * (m_main.level-1);
		m_main.hp_max = m_main.hp;
	}

	/** パーソナルデータを設定する */
	public static bool SetPersonal(
		uint		num,
		string		name,
		int			level,
		int			hp,
		int			hp_max,
		int			seat,
		bool		net_enable,
		int			rand
	)
	{
		// Without force_set, an occupied slot is left unchanged and false is returned.
		return SetPersonal( num, name, level, hp, hp_max, seat, net_enable, rand, false );
	}

	/** パーソナルデータを設定する */
	public static bool SetPersonal(
		uint		num,
		string		name,
		int			level,
		int			hp,
		int			hp_max,
		int			seat,
		bool		net_enable,
		int			rand,
		bool		force_set
	)
	{
		// num is unsigned, so a negative index cast by a caller wraps to a huge value and is
		// rejected here.
		if(num < USER_LIMIT) {
			if( m_personal[num].exist == false || force_set ) {
				SetPersonal(
					m_personal[num],
					(int)num,
					name,
					level,
					hp,
					hp_max,
					seat,
					net_enable,
					rand
				);
				return true;
			}
		}
		return false;
	}

	/** パーソナルデータを設定する */
	public static void SetPersonal(
		PersonalData data,
		int			 num,
		string		 name,
		int			 level,
		int			 hp,
		int			 hp_max,
		int			 seat,
		bool		 net_enable,
		int			 rand
	)
	{
		// Only the record is written; the caller must update m_room.seat_user and guid itself.
		data.name               = name;
		data.level              = level;
		data.hp                 = hp;
		data.hp_max             = hp_max;
		data.seat               = seat;
		data.net.enable         = net_enable;
		data.net.rand_seed      = rand;
		data.net.user           = num;
		data.exist              = true;
	}

	/** 指定GUIDのパーソナルデータへの参照を取得する */
	public static PersonalData	GetPersonal( string guid )
	{
		// Only connected records are searched; the first guid match is returned, otherwise null.
		foreach( PersonalData pd in m_personal ) {
			if( pd.net.enable )
				if( pd.net.guid.CompareTo(guid) == 0 )
					return pd;
		}
		return null;
	}

	/** 空いている最初のパーソナルデータを取得する */
	public static PersonalData GetPersonalEmpty(ref int index)
	{
		for(int i=0; i<USER_LIMIT; ++i) {
			PersonalData pd = m_personal[i];
			// A slot counts as empty only when it is neither occupied nor connected.
			if(pd.exist == false && pd.net.enable == false) {
				index = i;
				return pd;
			}
		}
		return null;
	}

	/** パーソナルデータのコピー */
	public static bool	CopyPersonal( uint origin, uint target )
	{
		// Moves the origin user into the target slot, then clears the origin.
		if (origin < USER_LIMIT && target < USER_LIMIT)
		{
			// コピー先におく
			PersonalData tar = m_personal[ target ];
			// Resetting first clears exist, so the unforced SetPersonal below succeeds.
			tar.Reset();

			// 流出させる
			PersonalData ori = m_personal[ origin ];

			// 正規のルートを使う
			if(SetPersonal(
				target,
				ori.name,
				ori.level,
				ori.hp,
				ori.hp_max,
				ori.seat,
				false,
				ori.net.rand_seed)
			)
			{
				// The seat table must follow the user to its new index.
				if(ori.seat >= 0)
					m_room.seat_user[ ori.seat ] = (int)target;

				// SetNetwork draws a new rand_seed, replacing the one copied just above.
				tar.SetNetwork( ori.net.guid, (int)target );

				// 流出したものをリセットしておく
				ori.Reset();

				return true;
			}
		}
		return false;
	}

	/** パーソナルデータのコピー */
	public static void CopyPersonal(PersonalData pd, PersonalData tar)
	{
		// Fills pd from tar, including tar's user index and guid.
		SetPersonal(
			pd,
			tar.net.user,
			tar.name,
			tar.level,
			tar.hp,
			tar.hp_max,
			tar.seat,
			false,
			tar.net.rand_seed
		);

		pd.SetNetwork( tar.net.guid, tar.net.user );
	}

	/** パーソナルデータの入れ替え */
	public static bool	ChangePersonal( uint origin, uint target )
	{
		if (origin < USER_LIMIT && target < USER_LIMIT)
		{
			// 先におく
			PersonalData tar = m_personal[ target ];
			// Snapshot of the target, because the target slot is overwritten before its data moves
			// to origin.
			PersonalData tmp = new PersonalData();

			// コピー
			CopyPersonal( tmp, tar );

			// 流出させる
			PersonalData ori = m_personal[ origin ];

			// 正規のルートを使う
			if(SetPersonal(
				target,
				ori.name,
				ori.level,
				ori.hp,
				ori.hp_max,
				ori.seat,
				false,
				ori.net.rand_seed,
				true)
			)
			{
				// Points origin's seat at the target index.
				if(ori.seat >= 0)
					m_room.seat_user[ ori.seat ] = (int)target;

				tar.SetNetwork( ori.net.guid, (int)target );

				// tmpを書き出す
				if(SetPersonal(
					origin,
					tmp.name,
					tmp.level,
					tmp.hp,
					tmp.hp_max,
					tmp.seat,
					false,
					tmp.net.rand_seed,
					true)
				)
				{
					// Points the old target's seat at the origin index, completing the swap.
					if(tmp.seat >= 0)
						m_room.seat_user[ tmp.seat ] = (int)origin;
					
					// origin's record now carries the old target's guid under the origin index.
					ori.SetNetwork( tmp.net.guid, (int)origin );
				}

				return true;
			}
		}
		return false;
	}

	/** 席にいるユーザ指定 */
	public static bool	SetSeatUser(
		int			num,
		string		name,
		int			level,
		int			hp,
		int			hp_max,
		int			seat,
		bool		net_enable,
		int			rand,
		bool		force_set
	)
	{
		// A negative num becomes a huge unsigned value and is refused.
		bool result = SetPersonal( (uint)num, name, level, hp, hp_max, seat, net_enable, rand, force_set );

		if( result ) {
			// seat must lie in 0 to SEAT_LIMIT - 1.
			m_room.seat_user[seat] = num;

			// Filling the reserved seat makes it the local player's and ends the reservation.
			if( seat == m_room.seat_reserve ) {
				m_mine.seat = seat;
				m_room.seat_reserve = -1;
				m_room.reset_update  = false;
			}
			else
				m_room.reset_update = force_set;

			m_room.seat_update    = true;
			m_room.reserve_update = true;
		}

		return result;
	}

	/** 席を離れる */
	public static bool	LeaveSeatUser( int seat )
	{
		// The record's seat field and network info are kept; clearing exist frees the slot for
		// SetPersonal.
		int user = m_room.seat_user[ seat ];
		if(user >= 0) {
			m_personal[ user ].exist = false;
			if( m_mine.seat == seat ) {
				// HP is saved while m_mine.seat still points at this seat.
				SetPersonalToMain();
				m_mine.seat = -1;
			}
			m_room.seat_user[ seat ] = -1;
			m_room.seat_update = true;
			m_room.reset_update = false;
			return true;
		}
		return false;
	}
	
	/** AIで指定した値を人数にセットする */
	public static void	FillSeatAi(int level, int param)
	{
		for(int s=0; s<SEAT_LIMIT; ++s) {
			if(m_room.seat_user[s] < 0) {
				// The first user index with no existing record and no connection takes the seat.
				// If none is free, the seat stays empty.
				for( int i=0; i<USER_LIMIT; ++i ) {
					// Connected slots are skipped; SetPersonal also refuses slots that already
					// exist.
					if( m_personal[i].net.enable ) continue;
					// Level 5 gives 150 HP.
					int hp = 100+level*10;
					if(SetPersonal(
						(uint)i,
						"AI "+i,
						level,
						hp,
						hp,
						s,
						false,
						0) )
					{
						m_room.seat_user[s] = i;
						break;
					}
				}
			}
		}
	}

	/** 席をリセット */
	public static int ResetSeat( bool check_dis )
	{

		// With check_dis false every seat is cleared; with true, seats held by disconnected users
		// stay.
		if( check_dis == false ) {
			m_room.ResetSeat();
			foreach( PersonalData pd in m_personal ) {
				pd.seat        = -1;
			}
		}
		else {
			for( int i=0; i<USER_LIMIT; ++i ) {
				if(m_room.seat_user[i] >= 0) {
					PersonalData pd = m_personal[ m_room.seat_user[i] ];
					if(pd.net.disconnect == false) {
						m_room.seat_user[i] = -1;
						pd.seat        = -1;
					}
				}
			}
		}
		// Returns the local seat from before the reset, or -1.
		int num = m_mine.seat;
		m_mine.seat    = -1;
		return num;
	}

	/** 部屋処理を行うユーザ番号を取得する */
	public static int	GetRepresentUser()
	{
		// Picks the lowest index that exists, is connected and not disconnected; falls back to 0
		// when none qualifies.
		for( int i=0; i<USER_LIMIT; ++i ) {
			PersonalData pd = m_personal[i];
			if( pd.exist == false || pd.net.enable == false || pd.net.disconnect == true )
				continue;
			return i;
		}
		return 0;
	}

	/** 部屋処理を行うユーザなのかを確認する */
	public static bool	IsRepresentUser()
	{
			// Offline, the local player never counts as the representative.
			if( IsNetworkEnable() )
				return m_mine.net.user == GetRepresentUser();
			return false;
	}

	/** 自分自身のネットワークを利用可能かを取得 */
	public static bool IsNetworkEnable()
	{
		return m_mine.net.enable;
	}

	/** 乱数を更新する */
	public static void	UpdateRandSeed()
	{
		// Steps the local seed once; offline, the room seed follows it.
		ss_u.InitRand( m_mine.net.rand_seed );
		m_mine.net.rand_seed = ss_u.Rand();

		if( !m_mine.net.enable ) {
			m_room.rand_seed   = m_mine.net.rand_seed;
		}
	}

	public static void	InitRandUser()
	{
		// Draws after this follow m_room.rand_seed.
		ss_u.InitRand( m_room.rand_seed );
	}

	/* --- data --- */
	public static MainData       m_main = new MainData();		// メインデータ
	public static RoomInfo       m_room = new RoomInfo();		// 部屋状態データ
	public static PersonalData   m_mine = new PersonalData();	// 自分データ
	/// <summary>
	/// Elements start null; Init fills them.
	/// </summary>
	public static PersonalData[] m_personal = new PersonalData[ USER_LIMIT ];	// 全パーソナルデータ
}
