/*
 * Tests TcpNetworkClient against a local ServerEnd. It covers lines reaching eventTextMessage,
 * moves reaching the server, disconnecting, reconnecting to the same endpoint, noticing a close
 * from the server side, and a refused connection.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

public class NetworkTests
{
    [Fact]
    public void LinesReachTheHandlerAndMovesReachTheServer()
    {
        using (ServerEnd server = new ServerEnd())
        using (TcpNetworkClient client = new TcpNetworkClient())
        {
            string received = null;
            // The handler may run on another thread, so the test waits on an event with a
            // five-second limit.
            AutoResetEvent got = new AutoResetEvent(false);
            client.eventTextMessage = (ref TcpClientNest nest, ref string text) => { received = text; got.Set(); };

            Assert.True(client.connectToServer("127.0.0.1", server.Port));
            server.Accept();
            server.Send(new[] { "PLAYERS" });
            Assert.True(got.WaitOne(5000));
            Assert.Equal("PLAYERS", received);
            Assert.True(client.sendMessage("UP"));
            Assert.Equal("UP", server.reader.ReadLine());

            client.disconnectFromServer();
            Assert.False(client.connected);
            // A null ReadLine shows that the server side saw the connection close.
            Assert.Null(server.reader.ReadLine());
            // reConnect takes no arguments and reuses the last address and port.
            Assert.True(client.reConnect());
            server.Accept();
            server.Send(new[] { "BOMBS" });
            Assert.True(got.WaitOne(5000));
            Assert.Equal("BOMBS", received);

            // The server closes the connection: the client sees it and can connect again.
            server.peer.Close();
            Game.WaitFor(() => !client.connected);
            Assert.False(client.connected);
            Assert.True(client.reConnect());
            server.Accept();
        }
    }

    [Fact]
    public void RefusedConnectionGivesFalseAndTheReason()
    {
        // Binding port 0 yields a free port. Stopping the probe leaves nothing listening there, so
        // the connection is refused.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using (TcpNetworkClient client = new TcpNetworkClient())
        {
            Assert.False(client.connectToServer("127.0.0.1", port));
            Assert.False(client.connected);
            Assert.Contains("refused", client.getlog.ToLower());
        }
    }
}
