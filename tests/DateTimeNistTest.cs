using System;
using System.Net;
using System.Net.Sockets;
using Xunit;

// DateTimeNist asks the NistTime stand-in, reached as a proxy on a free loopback port.
public class DateTimeNistTest {
	//=== ===
	private static DateTime RequestFrom( bool notFound, string body = null ) {
		TcpListener server = NistTimeServer.Start( 0, notFound, body );
		IWebProxy saved = WebRequest.DefaultWebProxy;
		try {
			WebRequest.DefaultWebProxy = new WebProxy( "http://127.0.0.1:" + ( (IPEndPoint)server.LocalEndpoint ).Port );
			return DateTimeNist.Request;
		} finally {
			WebRequest.DefaultWebProxy = saved;
			server.Stop();
		}
	}
	//----
	[Fact]
	public void RequestGivesLocalTimeAndNowRunsOnByEngineTime() {
		UnityEngine.Player.Reset();
		DateTime got = RequestFrom( false );
		Assert.True( DateTimeNist.IsReceived );
		Assert.Equal( DateTime.Now, got, TimeSpan.FromSeconds( 5 ) );
		for ( int i = 0; i < 3; i++ ) UnityEngine.Player.Frame( 1f );
		Assert.Equal( got.AddSeconds( 3 ), DateTimeNist.Now, TimeSpan.FromMilliseconds( 1 ) );
	}
	//----
	[Fact]
	public void NotFoundLeavesMinValue() {
		UnityEngine.Player.Reset();
		RequestFrom( false ); // a success first, so the 404 must undo it
		Assert.Equal( DateTime.MinValue, RequestFrom( true ) );
		Assert.False( DateTimeNist.IsReceived );
		Assert.Equal( DateTime.MinValue, RequestFrom( false, "<error/>" ) ); // no time in the reply
		Assert.False( DateTimeNist.IsReceived );
	}
}
