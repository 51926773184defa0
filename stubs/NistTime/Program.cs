// Stands in for the NIST time server (nist.time.gov's actualtime.cgi) for runs and tests on this
// machine. It listens on 127.0.0.1 only and answers every request, including one sent to it as to
// a proxy (GET http://nist.time.gov/actualtime.cgi?lzbc=siqm9b HTTP/1.1), with 200 and a body
// holding time="N", N being the microseconds from 1970-01-01 UTC to now.
// Run: dotnet run --project stubs/NistTime -- PORT, then point http_proxy at http://127.0.0.1:PORT.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class NistTimeServer {
	//=== ===
	public static void Main( string[] args ) {
		TcpListener listener = Start( args.Length > 0 ? int.Parse( args[0] ) : 8080 );
		Console.WriteLine( "NIST time stand-in listening on http://" + listener.LocalEndpoint + "/" );
		Thread.Sleep( Timeout.Infinite );
	}
	//----
	// Port 0 lets the OS choose one; read it from LocalEndpoint. Stop() on the listener ends it.
	// notFound makes every answer a 404, and a body makes it a 200 with that body in place of the
	// time (for tests of the failure paths).
	public static TcpListener Start( int port, bool notFound = false, string body = null ) {
		var listener = new TcpListener( IPAddress.Loopback, port );
		listener.Start();
		new Thread( () => {
			try {
				while ( true ) {
					using ( TcpClient client = listener.AcceptTcpClient() ) {
						try { Answer( client, notFound, body ); } catch ( IOException ) { }
					}
				}
			} catch ( SocketException ) { } catch ( ObjectDisposedException ) { } catch ( InvalidOperationException ) { } // listener stopped
		} ) { IsBackground = true }.Start();
		return listener;
	}
	//----
	private static void Answer( TcpClient client, bool notFound, string body ) {
		client.ReceiveTimeout = 5000;
		NetworkStream stream = client.GetStream();
		var reader = new StreamReader( stream, Encoding.ASCII );
		while ( !string.IsNullOrEmpty( reader.ReadLine() ) ) { } // request line and headers
		long micros = ( DateTime.UtcNow - DateTime.UnixEpoch ).Ticks / 10;
		body = notFound ? "Not Found" : body ?? "<timestamp time=\"" + micros + "\"/>";
		string head = "HTTP/1.1 " + ( notFound ? "404 Not Found" : "200 OK" ) + "\r\nContent-Type: text/xml\r\n"
			+ "Content-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
		stream.Write( Encoding.ASCII.GetBytes( head + body ) );
	}
}
