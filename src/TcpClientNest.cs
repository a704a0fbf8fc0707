using System;
using System.Net.Sockets;

/// <summary>
/// Holds one TCP connection for tcp_Core and TcpNetworkClient.
/// </summary>
public class TcpClientNest : IDisposable
{
    public TcpClient tcpClient;
    public bool authenticated;

    public TcpClientNest()
    {
        this.tcpClient = new TcpClient();
        this.authenticated = false;
    }

    /// <summary>
    /// Closes the stream and the client.
    /// </summary>
    void IDisposable.Dispose()
    {
        if (this.tcpClient.Connected)
            this.tcpClient.GetStream().Close();
        this.tcpClient.Close();
    }
}
