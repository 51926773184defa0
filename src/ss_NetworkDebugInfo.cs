/*
 * Each frame while connected, shows this peer's GUID and, on the server only, every connected
 * player's GUID in the attached TextMesh, or in a GUIText when no TextMesh exists.
 */
using UnityEngine;

public class ss_NetworkDebugInfo : MonoBehaviour {
	public ss_NetworkDebugInfo()
	{
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if( Network.peerType == NetworkPeerType.Disconnected )
		{
			return;
		}

		string str;
		str = "self : " + Network.player.guid + "\n";
		if( Network.isServer )
		{
			foreach( NetworkPlayer player in Network.connections )
			{
				str += player.guid + "\n";
			}
		}

		TextMesh text = GetComponent<TextMesh>();
		if( text ){
			text.text = str;
		}else{
			GUIText guiText = GetComponent<GUIText>();
			guiText.text = str;
		}
	}
}
