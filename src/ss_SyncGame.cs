/*
 * Sends game-phase, action, time and message updates to all peers as RPCs and stores what arrives
 * in the shared user data. It also inherits the entry, seat and migration handling of its base.
 * Start makes every NetworkView on the object observe this component.
 */
using UnityEngine;


/*
・同期取りの確認

*/

public class ss_SyncGame : ss_SyncBase
{


	// Use this for initialization
	void Start()
	{
		// 初期化する
		NetworkView[] views = GetComponents<NetworkView>();
		foreach(NetworkView view in views)
		{
			// OnSerializeNetworkView below is empty, so observed serialization sends nothing.
			view.observed = this;
		}
	}

	void OnSerializeNetworkView( BitStream stream, NetworkMessageInfo info)
	{

	}


	public void CallSendGamePhase(int phase)
	{
		// These overloads set a missing param and seed to 0.
		CallSendGamePhase(phase, 0, 0);
	}

	public void CallSendGamePhase(int phase, int param)
	{
		CallSendGamePhase(phase, param, 0);
	}

	public void CallSendGamePhase(int phase, int param, int seed)
	{
		NetworkView view = GetComponent<NetworkView>();
		view.RPC( "SendGamePhase", RPCMode.AllBuffered, phase, param, seed );
	}
	[RPC]
	void SendGamePhase(int phase, int param, int seed)
	{
		ss_NetworkUserData.m_room.phase      = phase;
		ss_NetworkUserData.m_room.param      = param;
		ss_NetworkUserData.m_room.rand_seed  = seed;

	}



	// 行動確定を送る
	public void CallSendGameActionSelf(int action, int param)
	{
		CallSendGameActionSelf(action, param, Vector3.zero);
	}

	public void CallSendGameActionSelf(int action, int param, Vector3 pos)
	{
		// Sends the action under this peer's own user number.
		CallSendGameAction( ss_NetworkUserData.m_mine.net.user, action, param, pos );
	}
	public void CallSendGameAction(int num, int action, int param, Vector3 pos)
	{
		NetworkView view = GetComponent<NetworkView>();
		view.RPC( "SendGameAction", RPCMode.AllBuffered, num, action, param , pos );
	}
	[RPC]
	void SendGameAction(int num, int action, int param, Vector3 pos)
	{
		if(IsUserNum(num) == false) return;

		// 行動設定
		ss_NetworkUserData.m_personal[num].SetAction(action, param, pos);
	}


	// ゲーム時間を送る
	public void CallSendTime(float time)
	{
		NetworkView view = GetComponent<NetworkView>();
		// This one is not buffered, so players who join later do not replay old times.
		view.RPC( "SendTime", RPCMode.All, time );
	}
	[RPC]
	void SendTime(float time)
	{
		// ゲーム時間設定
		ss_NetworkUserData.m_room.SetTime(time);
	}

	public void CallSendMessage(int num, string msg)
	{
		NetworkView view = GetComponent<NetworkView>();
		// OthersBuffered leaves the sender's own slot unchanged; CallSendMessageAll also applies
		// the message locally.
		view.RPC( "SendMessage", RPCMode.OthersBuffered, num, msg );
	}

	public void CallSendMessageAll(int num, string msg)
	{
		NetworkView view = GetComponent<NetworkView>();
		view.RPC( "SendMessage", RPCMode.AllBuffered, num, msg );
	}

	[RPC]
	void SendMessage(int num, string msg)
	{
		// Numbers outside 0 to USER_LIMIT - 1 are dropped.
		if(IsUserNum(num) == false) return;

		// recv_msg flags that the slot holds a newly arrived message.
		ss_NetworkUserData.m_personal[num].net.msg = msg;
		ss_NetworkUserData.m_personal[num].net.recv_msg = true;
	}

	// ユーザー番号の範囲確認
	private static bool IsUserNum(int num)
	{
		return (num >= 0 && num < ss_NetworkUserData.USER_LIMIT);
	}


}
