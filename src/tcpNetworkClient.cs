/*
 * Connects to one server over TCP, starts a background thread that runs the inherited receive loop
 * on that connection, and sends newline-terminated text to it. The ip and port given to
 * connectToServer are kept, so reConnect can retry while not connected. Disconnecting aborts the
 * receive thread and then waits for the socket to close; Dispose and the finalizer both go through
 * this disconnect path.
 */
using System;
using System.Net.Sockets;

public class TcpNetworkClient : tcp_Core, IDisposable
{
    protected string ip;
    protected int port;
    
    private TcpClientNest client;
    private System.Threading.Thread clientThread;

    public TcpNetworkClient()
    {
        p_log   = "";       // connection status
        this.port = 0;
        this.ip = "";
        // With verbose off, the receive loop stays quiet about socket errors, aborts and unhandled
        // lines.
        this.verbose = false;
    }
    ~TcpNetworkClient()
    { 
        this.Dispose(false);
    }
    public void Dispose()
    { 
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
    public bool connected
    {
        get { return this.p_connected; }
    }
    public bool Authenticated
    {
        get { return client.authenticated; }
    }
	protected bool connectToServer()
    {
        client = new TcpClientNest();

        try
        {
            client.tcpClient.Connect( this.ip, this.port);
        }
        catch(Exception ex) 
        {
            // No receive thread will dispose this client, so its socket is closed here. The
            // TcpClient itself stays, because disconnectFromServer and sendMessage still read it.
            client.tcpClient.Client.Close();
            this.p_log = ex.Message;
            this.p_connected = false;
            return false;
        }
        this.p_connected = true;
        // Each fresh connection starts unauthenticated; the receive thread gets this nest as its
        // argument and disposes it when its loop ends.
        client.authenticated = false;
		clientThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(handleClientComm));
		clientThread.Start(client);

		log.write("Connected to: "+this.ip+" port: "+this.port, log.DefaultTextColor, log.DefaultBackground);
        return true;
    }
    public bool connectToServer(string ip, int port)
    {
        this.ip = ip;
        this.port = port;
        return connectToServer();
    }
    public void EnableNologinMode()
    {
        this.verbose = true;
    }
    public bool reConnect()
    {
        bool res = false;
        // Retries only when no connection is open and an earlier call left an ip longer than three
        // characters and a nonzero port.
        if(this.p_connected == false && (this.ip.Length > 3) && (this.port != 0) )
            res = this.connectToServer();
        return res;
    }
    public bool sendMessage(string message)
    {
        if(this.client == null) return false;
        return this.sendMessage(this.client, message);
    }

    public void disconnectFromServer()
    {
        this.verbose = false;
        try
        {
            if(clientThread != null)
                clientThread.Abort();
                
            int wait = 0;
            // Polls every 10 ms until the socket reports closed; after 100 polls, about one
            // second, it disposes the nest to force the close and starts counting again. If client
            // is null, the access throws and the general handler logs it.
            while (true)
            {
                System.Threading.Thread.Sleep(10);
                if (client.tcpClient.Connected == false) break;
                wait++;
                if (wait == 100)
                {
                    TcpClientNest n = client;
                    if (n != null)
                        ((IDisposable)n).Dispose();
                    wait = 0;
                }
            }
        }
        catch (System.Threading.ThreadAbortException ex)
        {
            log.write("~TcpNetworkClient: " + ex.Message, System.Drawing.Color.Red);
        }
        catch (Exception ex)
        {
            log.write("~TcpNetworkClient(sys): " + ex.Message, System.Drawing.Color.Red);
        }
        this.p_connected = false;
    }

    protected delegate void WriteEvent(ref string textbox);

    protected virtual void Dispose(bool disposing)
    {
        this.disconnectFromServer();
    }
}
