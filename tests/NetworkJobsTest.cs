/*
 * Drives the networking components through whole scenes on the engine stub and checks the shared
 * user data, the sent network traffic, the drawn GUI and the loaded level after each step. Begin
 * rebuilds the entrance scene and the static data, and Entrance adds the object that starts the
 * connection GUI from s_prefab. Serve and Client are builders for the larger tests: they click
 * through the GUI and run frames until a server is in the hall or a client is entered. Each test
 * starts with one of these, because the engine and the user data are static and persist between
 * tests.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using UD = ss_NetworkUserData;

/// <summary>
/// The jobs: the connection GUI, the level load over the network, entry, seats and
/// migration, game sync, room data and the network debug text; then the rules they rest on.
/// </summary>
public class NetworkJobsTest
{
	/// <summary>
	/// The inactive ConnectGUI object that Entrance hands over as connectionGUI; Begin rebuilds it
	/// for each test.
	/// </summary>
	static GameObject s_prefab;
	/// <summary>
	/// The TextMesh under the latest Entrance object, whose text the tests compare with the
	/// expected debug line.
	/// </summary>
	static TextMesh s_debug;

	// A fresh entrance scene: the static state cleared, the managers kept across loads as a game
	// keeps them, the prefabs (assets) built, and the scene's ss_NetworkMakeMasterServer.
	static void Begin(bool auto = false)
	{
		// Resets the player loop and adds the four managers; everything below relies on that empty
		// scene.
		Host.Begin();
		ss_SyncBase.m_disconnect = true;	// ends a migration an earlier test left
		// A throwaway root object that is not kept, so the LoadLevel below destroys it along with
		// anything else left at the root.
		new GameObject().AddComponent<ss_SyncGame>().ReadyMigration();
		ss_SyncBase.DestroySyncAll();
		ss_SyncBase.m_disconnect = false;
		ss_SyncBase.Reset();
		ss_ConnectGuiMasterServer.m_auto_mode = auto;
		UD.SetEventObject(null);
		UD.Init();
		// Kept by DontDestroyOnLoad, so every level load in a test, including the one just below,
		// leaves the managers alive.
		foreach (Component c in new Component[] { Host.Fps, Host.Pad, Host.Fade, Host.Sound }) { Object.DontDestroyOnLoad(c); }
		// Besides clearing unkept roots, this sets loadedLevelName, which later asserts compare
		// with the entrance and hall names.
		Application.LoadLevel(ss_NetworkLevelLoad.ENTRANCE_LEVEL);

		// Inactive before its components are added, so like an asset it never wakes; it is only a
		// source for the instantiate the tests see as "Instantiate(SyncObj)".
		var sync = new GameObject("SyncObj");
		sync.SetActive(false);
		sync.AddComponent<NetworkView>();
		sync.AddComponent<ss_SyncGame>();
		s_prefab = new GameObject("ConnectGUI");
		s_prefab.SetActive(false);
		s_prefab.AddComponent<ss_ConnectGuiMasterServer>();
		s_prefab.AddComponent<ss_NetworkLevelLoad>().m_sync_obj = sync;
		// The child named "Info" that the stage test reads back through FindChild on the level
		// load object.
		new GameObject("Info").AddComponent<TextMesh>().transform.parent = s_prefab.transform;
		Object.DontDestroyOnLoad(sync);
		Object.DontDestroyOnLoad(s_prefab);
	}

	/// <summary>
	/// Host.Add sets connectionGUI while the object is inactive, so the field is in place before
	/// Awake, as a scene would hold it.
	/// </summary>
	static ss_NetworkMakeMasterServer Entrance()
	{
		var go = new GameObject("Entrance");
		s_debug = new GameObject("Text").AddComponent<TextMesh>();
		s_debug.transform.parent = go.transform;
		return Host.Add<ss_NetworkMakeMasterServer>(go, m => m.connectionGUI = s_prefab);
	}

	/// <summary>
	/// Throws if no object has OBJECT_NAME; callers use it only where the level load object is
	/// expected to exist.
	/// </summary>
	static ss_NetworkLevelLoad Load() { return GameObject.Find(ss_NetworkLevelLoad.OBJECT_NAME).GetComponent<ss_NetworkLevelLoad>(); }
	static HostData Listed(string guid, string comment = "")
	{
		// Only hosts with this game type are listed by the GUI; the comment carries
		// MIG_SERVER_GROUP for migration hosts.
		var h = new HostData { gameType = ss_ConnectGuiMasterServer.GAME_TYPE_NAME, gameName = "Room", comment = comment, guid = guid };
		MasterServer.hosts.Add(h);
		return h;
	}
	/// <summary>
	/// Texts of the items the last OnGUI pass drew, in drawing order; image labels give null.
	/// </summary>
	static string[] Shown() { return GUI.shown.Select(i => i.text).ToArray(); }
	static NetworkPlayer P(string guid) { return new NetworkPlayer(guid); }

	// A server: "Start Server", its entry, then "Go to Stage" switches everyone to the hall.
	static ss_SyncBase Serve()
	{
		// One frame runs Start and the first OnGUI pass; a click only acts on the next pass, so
		// two more frames let the server start and show its button.
		Begin();
		Entrance();
		Host.Frames(1);
		GUI.Click("Start Server");
		Host.Frames(2);
		GUI.Click("Go to Stage");
		// Forty frames of 1/60 s give the switch to the hall about 0.67 s of engine time to
		// complete.
		Host.Frames(40);
		return Load().GetSync();
	}

	[Fact]
	public void ConnectionGui_ClientJoinsListedHost()
	{
		Begin();
		Listed("near");
		Listed("far");
		// The nulls and the level of 5 are there to be overwritten: the asserts below show that
		// the first wake refilled the slots and reset the level to 1.
		System.Array.Clear(UD.m_personal, 0, UD.USER_LIMIT);
		UD.m_main.level = 5;
		// A second entrance in the same scene must not make a second GUI, which the Single assert
		// checks.
		Entrance();
		Entrance();
		Host.Frames(2);
		// The first wake makes the slots; one GUI only.
		Assert.DoesNotContain(null, UD.m_personal);
		Assert.Equal(1, UD.m_main.level);
		Assert.Single(Object.FindObjectsOfType(typeof(ss_ConnectGuiMasterServer)));
		Assert.Equal(new[] { "Start Server", "Room ", "Connect", "Room ", "Connect" }, Shown());
		Assert.Equal("Connect:False Retry:0 Host:\nPeer:Disconnected LevelSelect:False", s_debug.text);

		// The second listed host's button.
		GUI.Click("Connect", 1);
		Host.Frames(2);
		Assert.Equal("far", Network.connections.Single().guid);
		Assert.Equal(new[] { "AllBuffered Instantiate(SyncObj)" }, Network.sent);
		Assert.Equal(ss_NetworkLevelLoad.SYNC_NAME_SELF, Load().GetSync().name);
		Assert.Empty(Shown());
		Assert.EndsWith("Peer:Client LevelSelect:False", s_debug.text);

		// The expected result is that the level load object disappears, so the Find returns null.
		ss_NetworkMakeMasterServer.DestroyMasterServer();
		Assert.Null(GameObject.Find(ss_NetworkLevelLoad.OBJECT_NAME));
	}

	[Fact]
	public void AutoMode()
	{
		// In auto mode no GUI is drawn; the migration host is passed over and the ordinary host
		// "far" is joined.
		Begin(true);
		Listed("mig", ss_SyncBase.MIG_SERVER_GROUP);
		Listed("far");
		Entrance();
		Host.Frames(3);
		Assert.Empty(Shown());
		Assert.Equal("far", Network.connections.Single().guid);
		Assert.StartsWith("Connect:True Retry:1 Host:far\nPeer:Client", s_debug.text);

		// Only a migration host listed: this peer serves and goes to the hall by itself.
		Begin(true);
		Listed("mig", ss_SyncBase.MIG_SERVER_GROUP);
		Entrance();
		// With only a migration host listed, six frames are enough for this peer to start serving
		// under an empty comment.
		Host.Frames(6);
		Assert.True(Network.isServer);
		Assert.Equal("", MasterServer.hosts.Last().comment);
		Host.Frames(40);
		Assert.Equal(ss_NetworkLevelLoad.CONNECTED_LEVEL, Application.loadedLevelName);
	}

	[Fact]
	public void LevelLoad_ServerGoesToStage()
	{
		Begin();
		Entrance();
		// Kept across loads so its counter shows that the network level load sent
		// OnNetworkLoadedLevel exactly once.
		var loaded = Host.Add<Loaded>(new GameObject("Keep"));
		Object.DontDestroyOnLoad(loaded);
		Host.Frames(1);
		GUI.Click("Start Server");
		Host.Frames(1);
		Assert.Equal(Network.player.guid, MasterServer.hosts.Single().guid);
		Host.Frames(1);
		Assert.Equal(new[] { "Go to Stage" }, Shown());

		// Set before the click, so the server enters c1 in slot 1, right after its own slot 0.
		Network.connections = new[] { P("c1") };
		GUI.Click("Go to Stage");
		Host.Frames(4);
		Assert.Equal(Network.player.guid, UD.m_personal[0].net.guid);
		Assert.Equal("c1", UD.m_personal[1].net.guid);
		Assert.Equal("", Load().transform.FindChild("Info").GetComponent<TextMesh>().text);
		Assert.EndsWith("Peer:Server LevelSelect:True", s_debug.text);
		Assert.Equal(new[] { "AllBuffered Instantiate(SyncObj)", "AllBuffered SendPersonalGuid(" + Network.player.guid + ", 0, NetworkEntrance)",
			"AllBuffered SendPersonalGuid(c1, 1, NetworkEntrance)" }, Network.sent.Take(3));
		string load = Network.sent.Last();
		Assert.True(Host.Fade.IsBusy());
		Assert.Equal(ss_NetworkLevelLoad.ENTRANCE_LEVEL, Application.loadedLevelName);

		Host.Frames(40);
		Assert.Equal(ss_NetworkLevelLoad.CONNECTED_LEVEL, Application.loadedLevelName);
		Assert.Equal("All LoadLevel(NetworkHall, " + Network.levelPrefix + ")", load);
		Assert.Equal(1, loaded.count);
		Assert.Null(GameObject.Find("Entrance"));
		Assert.NotNull(GameObject.Find(ss_NetworkLevelLoad.SYNC_NAME_SELF));

		// Later players are entered and sent the level alone; leavers are marked.
		Network.connections = new[] { P("c1"), P("c2") };
		// A single frame carrying 1.1 s of scaled time, which also runs about 55 FixedUpdate steps
		// at the default 0.02 s.
		Player.Frame(1.1f);
		Assert.Equal("c2", UD.m_personal[2].net.guid);
		Assert.Contains("c2 LoadLevel(NetworkHall, " + Network.levelPrefix + ")", Network.sent);
		Network.connections = new[] { P("c2") };
		Player.Frame(1.1f);
		Assert.False(UD.m_personal[1].net.enable);
		Assert.Equal("AllBuffered SendPersonalDis(1)", Network.sent.Last());
		Network.connections = new[] { P("c2"), P("c3") };
		Player.Frame(1.1f);
		// c1 was not seated, so its slot was wiped and the next newcomer reuses slot 1.
		Assert.Equal("c3", UD.m_personal[1].net.guid);
	}

	class Loaded : MonoBehaviour
	{
		public int count;
		void OnNetworkLoadedLevel() { count++; }
	}

	[Fact]
	public void DisconnectBackToEntrance()
	{
		ss_SyncBase sync = Serve();
		// 150 exp at level 1: 100 are needed for level 2, which leaves 50, the values checked
		// after the later visit.
		UD.AddExp(150);
		sync.ReserveSeat(2, 0);
		ss_SyncBase.Disconnect();
		Assert.Equal(ss_NetworkLevelLoad.ENTRANCE_LEVEL, Application.loadedLevelName);
		Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
		Assert.Empty(MasterServer.hosts);
		Assert.Null(GameObject.Find(ss_NetworkLevelLoad.OBJECT_NAME));
		// The destroyed component tests false through the engine object's bool conversion.
		Assert.False(sync);
		Assert.False(UD.m_personal[0].net.enable);

		// A later visit keeps the player's level and exp.
		Entrance();
		Host.Frames(2);
		Assert.Equal(new[] { "Start Server" }, Shown());
		Assert.Equal(2, UD.m_main.level);
		Assert.Equal(50, UD.m_main.exp);

		// A second room where the player does not sit: a seat reset gives no seat back, and
		// leaving again goes back to the entrance.
		GUI.Click("Start Server");
		Host.Frames(2);
		GUI.Click("Go to Stage");
		Host.Frames(40);
		// No seat was reserved in this room, so after the reset the player should have no seat to
		// take back.
		Load().GetSync().CallSendResetSeat(1);
		Host.Frames(1);
		Assert.Equal(-1, UD.m_mine.seat);
		Assert.All(UD.m_room.seat_user, u => Assert.Equal(-1, u));
		ss_SyncBase.Disconnect();
		Assert.Equal(ss_NetworkLevelLoad.ENTRANCE_LEVEL, Application.loadedLevelName);
		Assert.Null(GameObject.Find(ss_NetworkLevelLoad.OBJECT_NAME));
	}

	[Fact]
	public void Seats()
	{
		ss_SyncBase sync = Serve();
		Network.sent.Clear();
		// Seat 2 is reserved for user 0, and the next call announces it as the "SendTakeSeat(0,
		// User 0, ..., 2, ...)" seen first.
		sync.ReserveSeat(2, 0);
		sync.CallSendPersonalMine();
		Assert.StartsWith("AllBuffered SendTakeSeat(0, User 0, 1, 100, 100, 2, ", Network.sent[0]);
		Assert.StartsWith("AllBuffered SendPersonalData(0, User 0, ", Network.sent[1]);
		// Another machine takes seat 3.
		sync.GetComponent<NetworkView>().RPC("SendTakeSeat", Network.player, 1, "c1", 4, 80, 120, 3, 7, false);
		Assert.Equal(new[] { -1, -1, 0, 1, -1, -1, -1, -1 }, UD.m_room.seat_user);
		Assert.Equal(2, UD.m_mine.seat);
		Assert.Equal("User 0", UD.m_personal[0].name);
		Assert.Equal(80, UD.m_personal[1].hp);

		// A reset frees the seats and this peer takes its own back the next frame.
		sync.CallSendResetSeat(3);
		Assert.Equal(3, UD.m_room.phase);
		Assert.All(UD.m_room.seat_user, u => Assert.Equal(-1, u));
		Host.Frames(1);
		// The retake sent a frame after the reset ends in True, unlike the first take.
		Assert.StartsWith("AllBuffered SendTakeSeat(0, User 0, 1, 100, 100, 2, ", Network.sent.Last());
		Assert.EndsWith(", True)", Network.sent.Last());
		Assert.Equal(0, UD.m_room.seat_user[2]);
		Assert.Equal(2, UD.m_mine.seat);

		// Standing up brings the seat's hp back into the main data.
		UD.m_personal[0].hp = 40;
		sync.CallSendStandUp(2);
		Assert.Equal(40, UD.m_main.hp);
		Assert.Equal(-1, UD.m_room.seat_user[2]);
		Assert.Equal(-1, UD.m_mine.seat);
		Assert.False(UD.m_personal[0].exist);
	}

	// A client of "host" with the entries 0 host, 1 mine (or c1), 2 c2 ...
	static ss_SyncBase Client(params string[] guids)
	{
		// Entries are sent as RPCs to this peer; a null in guids stands for this peer's own guid,
		// so Client("host", null, "c2") makes this peer user 1.
		Begin();
		Listed("host");
		new GameObject("DebugText").AddComponent<TextMesh>();
		Entrance();
		Host.Frames(1);
		GUI.Click("Connect");
		Host.Frames(2);
		ss_SyncBase sync = Load().GetSync();
		for (int i = 0; i < guids.Length; i++) {
			sync.GetComponent<NetworkView>().RPC("SendPersonalGuid", Network.player, guids[i] ?? Network.player.guid, i, "NetworkHall");
		}
		return sync;
	}

	[Fact]
	public void MigrationToNewHost()
	{
		Client("host", null, "c2");
		var debug = GameObject.Find("DebugText").GetComponent<TextMesh>();
		string me = Network.player.guid;
		Assert.Equal(1, UD.m_mine.net.user);

		// The server's departure moves the lowest remaining user, this peer, into slot 0 and turns
		// slot 1 off.
		Network.Disconnect();	// the server leaves
		Assert.True(ss_SyncBase.IsGameStop());
		Assert.Equal(me, UD.m_personal[0].net.guid);
		Assert.Equal(0, UD.m_mine.net.user);
		Assert.False(UD.m_personal[1].net.enable);
		Assert.Equal("Migration host = 1\n mine:True\n GUID:" + me + "\n befo:host", debug.text);

		Host.Frames(1);
		Assert.True(Network.isServer);
		Assert.Equal(ss_SyncBase.MIG_SERVER_GROUP, MasterServer.hosts.Last().comment);
		Host.Frames(1);
		Assert.True(ss_SyncBase.IsMigration());
		// When c2 connects to the new host, the following frame ends the migration and sends
		// EndMigration to all.
		Network.connections = new[] { P("c2") };
		Host.Frames(1);
		Assert.False(ss_SyncBase.IsMigration());
		Assert.Equal("AllBuffered EndMigration()", Network.sent.Last());
		Assert.NotNull(GameObject.Find(ss_NetworkLevelLoad.OBJECT_NAME));
	}

	class Ev : MonoBehaviour
	{
		public int count;
		void UpdateEventAction() { count++; }
	}

	[Fact]
	public void GameSync()
	{
		var sync = (ss_SyncGame)Serve();
		var ev = Host.Add<Ev>(new GameObject("Ev"));
		UD.SetEventObject(ev.gameObject);
		Network.sent.Clear();
		// Each call is both sent and applied here, so the sent list and the room data can be
		// checked together.
		sync.CallSendGamePhase(2, 3, 4);
		sync.CallSendGameActionSelf(5, 6, new Vector3(1, 2, 3));
		sync.CallSendTime(12.5f);
		sync.CallSendMessage(1, "hi");
		sync.CallSendMessageAll(2, "yo");
		sync.CallSendGameAction(9, 1, 1, Vector3.zero);
		Assert.Equal(new[] { "AllBuffered SendGamePhase(2, 3, 4)", "AllBuffered SendGameAction(0, 5, 6, (1.0, 2.0, 3.0))",
			"All SendTime(12.5)", "OthersBuffered SendMessage(1, hi)", "AllBuffered SendMessage(2, yo)" }, Network.sent.Take(5));
		Assert.Same(sync, sync.GetComponent<NetworkView>().observed);
		Assert.Equal(new[] { 2, 3, 4 }, new[] { UD.m_room.phase, UD.m_room.param, UD.m_room.rand_seed });
		Assert.Equal(12.5f, UD.m_room.time);
		Assert.Equal(1, ev.count);
		Assert.Equal(new Vector3(1, 2, 3), UD.m_personal[0].pos);
		// TakeAction hands back the action once and then returns 0.
		Assert.Equal(5, UD.m_personal[0].TakeAction());
		Assert.Equal(0, UD.m_personal[0].TakeAction());
		Assert.Null(UD.m_personal[1].TakeMessage());
		Assert.Equal("yo", UD.m_personal[2].TakeMessage());
		Assert.Null(UD.m_personal[2].TakeMessage());
	}

	[Fact]
	public void RoomData()
	{
		Begin();
		UD.m_mine.SetNetwork("g0", 0);
		UD.m_personal[0].SetNetwork("g0", 0);
		UD.SetSeatUser(0, "P0", 2, 100, 100, 0, true, 0, false);
		// Fills every free seat from seat 1 on with AI entries, making eight entries with one
		// connected user.
		UD.FillSeatAi(3, 0);
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }, UD.m_room.seat_user);
		Assert.Equal("AI 7", UD.m_personal[7].name);
		Assert.Equal(130, UD.m_personal[7].hp);
		Assert.Equal(8, UD.GetPersonalEntryAmo());
		Assert.Equal(1, UD.GetConnectedAmo());
		Assert.True(UD.IsRepresentUser());
		UD.m_personal[3].SetNetwork("g3", 3);
		UD.m_personal[0].net.disconnect = true;
		// Slot 0 is marked disconnected, so slot 3, the only other connected entry, represents the
		// room.
		Assert.Equal(3, UD.GetRepresentUser());
		Assert.False(UD.IsRepresentUser());

		UD.m_personal[4].SetAction(1, 2);
		UD.ResetPersonalAction();
		Assert.Equal(0, UD.m_personal[4].TakeAction());

		// Offline the room seed follows the mine's; one room seed gives one sequence everywhere.
		UD.m_mine.net.enable = false;
		UD.UpdateRandSeed();
		Assert.Equal(UD.m_mine.net.rand_seed, UD.m_room.rand_seed);
		// Called twice with the same room seed, the sequence restarts and the first draw matches.
		UD.InitRandUser();
		int a = ss_u.Rand();
		UD.InitRandUser();
		Assert.Equal(a, ss_u.Rand());
	}

	[Fact]
	public void NetworkDebugText()
	{
		Begin();
		var text = Host.Add<TextMesh>(new GameObject("Dbg"));
		Host.Add<ss_NetworkDebugInfo>(text.gameObject);
		text.text = "-";
		Host.Frames(1);
		Assert.Equal("-", text.text);
		ss_ConnectGuiMasterServer.CreateServer("");
		Network.connections = new[] { P("c1"), P("c2") };
		Host.Frames(1);
		Assert.Equal("self : " + Network.player.guid + "\nc1\nc2\n", text.text);

		ss_ConnectGuiMasterServer.DisconnectServer();
		Network.Connect(Listed("far"));
		var gui = Host.Add<GUIText>(new GameObject("Gui"));
		Host.Add<ss_NetworkDebugInfo>(gui.gameObject);
		Host.Frames(1);
		Assert.Equal("self : " + Network.player.guid + "\n", gui.text);
	}

	[Fact]
	public void Rules_Entry()
	{
		Begin();
		UD.m_personal[0].SetNetwork("a", 0);
		UD.SetPersonal(1, "b", 1, 1, 1, -1, false, 0);
		int i = -1;
		// Slot 0 has a network entry and slot 1 exists, so the first empty slot is 2; its index
		// comes back through the ref.
		Assert.Same(UD.m_personal[2], UD.GetPersonalEmpty(ref i));
		Assert.Equal(2, i);
		Assert.Same(UD.m_personal[0], UD.GetPersonal("a"));
		UD.m_personal[1].net.guid = "b";
		// A guid set directly, without SetNetwork, does not make the slot findable.
		Assert.Null(UD.GetPersonal("b"));
		Assert.Null(UD.GetPersonal(null));

		// A seated leaver keeps its guid and is only marked; an unseated one is wiped.
		UD.m_personal[0].seat = 1;
		UD.m_personal[0].DisconnectNetwork();
		Assert.True(UD.m_personal[0].net.disconnect);
		Assert.Same(UD.m_personal[0], UD.GetPersonal("a"));
		UD.m_personal[3].SetNetwork("c", 3);
		UD.m_personal[3].DisconnectNetwork();
		Assert.Null(UD.GetPersonal("c"));

		// The mine learns its index and the shared seed; a bad index or guid is dropped.
		var sync = Host.Add<ss_SyncGame>(Host.Add<NetworkView>(new GameObject("S")).gameObject);
		ss_ConnectGuiMasterServer.CreateServer("");
		var view = sync.GetComponent<NetworkView>();
		view.RPC("SendPersonalGuid", RPCMode.All, Network.player.guid, 4, "");
		// Index 8 lies outside the eight slots and a null guid is dropped; only the valid first
		// call changes the mine.
		view.RPC("SendPersonalGuid", RPCMode.All, "z", 8, "");
		view.RPC("SendPersonalGuid", RPCMode.All, null, 5, "");
		Assert.Equal(4, UD.m_mine.net.user);
		Assert.Equal(UD.m_personal[4].net.rand_seed, UD.m_mine.net.rand_seed);
		Assert.False(UD.m_personal[5].net.enable);

		// A full room enters nobody.
		for (int n = 0; n < UD.USER_LIMIT; n++) { UD.m_personal[n].exist = true; }
		Network.connections = new[] { P("d") };
		bool entry = false;
		Assert.False(sync.CheckConnectionsLoad(ref entry));
		Assert.False(entry);
		Assert.Null(UD.GetPersonal("d"));
	}

	[Fact]
	public void Rules_Seats()
	{
		Begin();
		// The reservation is consumed when the mine sits down, and it drops back to -1.
		UD.m_room.seat_reserve = 1;
		Assert.True(UD.SetSeatUser(0, "a", 1, 10, 10, 1, true, 0, false));
		Assert.Equal(1, UD.m_mine.seat);
		Assert.Equal(-1, UD.m_room.seat_reserve);
		Assert.False(UD.SetSeatUser(0, "x", 1, 10, 10, 2, true, 0, false));
		Assert.Equal(-1, UD.m_room.seat_user[2]);
		// The last argument set to true also raises reset_update.
		Assert.True(UD.SetSeatUser(2, "c", 1, 10, 10, 3, true, 0, true));
		Assert.True(UD.m_room.reset_update);
		UD.m_personal[2].net.disconnect = true;

		// Leaving keeps the net data, so the slot is not handed out.
		UD.m_personal[0].SetNetwork("a", 0);
		Assert.True(UD.LeaveSeatUser(1));
		Assert.False(UD.LeaveSeatUser(1));
		Assert.Equal(-1, UD.m_mine.seat);
		int i = -1;
		UD.GetPersonalEmpty(ref i);
		Assert.Equal(1, i);

		// A reset keeps the disconnected seated and returns the mine's seat.
		UD.SetSeatUser(1, "b", 1, 10, 10, 4, true, 0, false);
		UD.m_mine.seat = 4;
		// Disconnected user 2 stays in seat 3 and the mine's seat 4 comes back; the call with
		// false clears every seat.
		Assert.Equal(4, UD.ResetSeat(true));
		Assert.Equal(new[] { -1, -1, -1, 2, -1, -1, -1, -1 }, UD.m_room.seat_user);
		Assert.Equal(-1, UD.ResetSeat(false));
		Assert.All(UD.m_room.seat_user, u => Assert.Equal(-1, u));

		// AI seats skip a connected player who is not seated; no free slot leaves them empty.
		UD.FillSeatAi(1, 0);
		Assert.Equal(3, UD.m_room.seat_user[0]);
		Assert.True(UD.m_personal[0].net.enable);
		UD.ResetSeat(false);
		for (int n = 0; n < UD.USER_LIMIT; n++) { UD.m_personal[n].exist = true; }
		UD.FillSeatAi(1, 0);
		Assert.All(UD.m_room.seat_user, u => Assert.Equal(-1, u));
	}

	[Fact]
	public void Rules_ExpAndLevelUp()
	{
		Begin();
		Assert.Equal(new[] { 100, 160, 240 }, new[] { UD.GetNextExp(1), UD.GetNextExp(2), UD.GetNextExp(3) });
		Assert.Equal(0, UD.AddExp(99));
		Assert.Equal(99, UD.m_main.exp);
		// 201 more makes 300: 100 to reach level 2 and 160 to reach 3 leave 40 and two level-ups,
		// and hp and hp_max become 140.
		Assert.Equal(2, UD.AddExp(201));
		Assert.Equal(new[] { 3, 40, 140, 140 }, new[] { UD.m_main.level, UD.m_main.exp, UD.m_main.hp, UD.m_main.hp_max });
		Assert.Equal(3, UD.m_mine.level);
		Assert.Equal(140, UD.m_mine.hp);

		// Leaving the room brings the seat's hp back into the main data.
		UD.SetSeatUser(2, "a", 3, 55, 140, 5, true, 0, false);
		UD.m_mine.seat = 5;
		UD.ResetRoomLeave();
		Assert.Equal(55, UD.m_main.hp);
		Assert.Equal(-1, UD.m_room.seat_user[5]);
	}

	[Fact]
	public void Rules_CopyAndChangePersonal()
	{
		Begin();
		UD.SetSeatUser(1, "a", 2, 20, 30, 0, true, 11, false);
		UD.m_personal[1].SetNetwork("ga", 1);
		// The entry moves from slot 1 to slot 4, seat 0 follows it, and the source is cleared;
		// slot 8 is out of range and refused.
		Assert.True(UD.CopyPersonal(1, 4));
		Assert.Equal(4, UD.m_room.seat_user[0]);
		Assert.Equal(new object[] { "a", 2, 20, 30, 0, "ga", 4 }, new object[] { UD.m_personal[4].name, UD.m_personal[4].level,
			UD.m_personal[4].hp, UD.m_personal[4].hp_max, UD.m_personal[4].seat, UD.m_personal[4].net.guid, UD.m_personal[4].net.user });
		Assert.False(UD.m_personal[1].exist);
		Assert.False(UD.CopyPersonal(1, 8));

		UD.SetSeatUser(0, "h", 5, 50, 50, 3, true, 0, false);
		UD.m_personal[0].SetNetwork("gh", 0);
		// The two slots swap their data, while net.user stays with the slot, so seat 0 now points
		// to slot 0 and seat 3 to slot 4.
		Assert.True(UD.ChangePersonal(4, 0));
		Assert.Equal(new[] { "a", "ga", "h", "gh" }, new[] { UD.m_personal[0].name, UD.m_personal[0].net.guid, UD.m_personal[4].name, UD.m_personal[4].net.guid });
		Assert.Equal(new[] { 0, 4 }, new[] { UD.m_personal[0].net.user, UD.m_personal[4].net.user });
		Assert.Equal(0, UD.m_room.seat_user[0]);
		Assert.Equal(4, UD.m_room.seat_user[3]);
		Assert.False(UD.ChangePersonal(9, 0));
	}

	[Fact]
	public void Rules_Migration()
	{
		// A client whose host leaves joins the migration host of the lowest user.
		Client("host", "c1", null);
		Listed("c9", ss_SyncBase.MIG_SERVER_GROUP);
		Listed("c1", ss_SyncBase.MIG_SERVER_GROUP);
		Network.Disconnect();
		Host.Frames(1);
		Assert.Equal("c1", Network.connections.Single().guid);
		Assert.True(ss_SyncBase.IsMigration());
		Assert.Equal("c1", UD.m_personal[0].net.guid);

		// With one user left the room is given up: back to the entrance.
		Client("host", null);
		UD.AddExp(100);
		// Only this peer is left, so the room is given up; the level reached from the 100 exp is
		// still there afterwards.
		Network.Disconnect();
		Assert.False(ss_SyncBase.IsMigration());
		Assert.Equal(ss_NetworkLevelLoad.ENTRANCE_LEVEL, Application.loadedLevelName);
		Assert.Null(GameObject.Find(ss_NetworkLevelLoad.OBJECT_NAME));
		Assert.False(UD.m_personal[1].net.enable);
		Assert.Equal(2, UD.m_main.level);

		// A new host that nobody joins in 20 s gives up too.
		Client("host", null, "c2");
		Network.Disconnect();
		Host.Frames(1);
		Assert.True(Network.isServer);
		// A single frame of 20 s with no client joining; the new host stops serving and its
		// listing goes, leaving only "host".
		Player.Frame(20f);
		Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
		Assert.Equal("host", MasterServer.hosts.Single().guid);
		Assert.Equal(ss_NetworkLevelLoad.ENTRANCE_LEVEL, Application.loadedLevelName);
		Assert.False(ss_SyncBase.IsMigration());
	}
}
