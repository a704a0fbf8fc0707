/*
 * Shared TCP logic for a line-based text protocol: a receive loop that reads newline-terminated
 * ASCII lines from a connection and passes each one to eventTextMessage, plus helpers to read a
 * fixed byte count, send a line and probe whether a connection is disposed. The receive loop runs
 * on its own thread and owns the TcpClientNest it is given, disposing it when it exits.
 * p_connected and p_log are shared state: the loop clears p_connected on a disconnect or an error,
 * and send and probe failures store the exception message in p_log for the getlog property.
 */
using System;
using System.Net.Sockets;

public class tcp_Core
{
    private const System.Int32 BUFFER_SIZE = 1024;
    public delegate void DelEventCommand(ref TcpClientNest tcpClient, byte command, ref byte[] argument);
    public delegate void DelEventTextMessage(ref TcpClientNest tcpClient, ref string text);
    public delegate void DelEventData(ref TcpClientNest tcpClient, ref byte[] message);
    protected _GUIlog log;

    protected string p_log = "";
    protected System.Text.ASCIIEncoding encoder;
    protected bool p_connected = false;

    protected int MaxMessageSize = 0;
    protected bool verbose = true;

    public DelEventCommand eventRequest;
    public DelEventTextMessage eventTextMessage;
    public DelEventTextMessage eventFileReceived;
    public DelEventCommand eventResponse;
    public DelEventData eventData;
    public DelEventCommand eventAuthenticate;

    public tcp_Core()
    {
        log = _GUIlog.getInstance();
        encoder = new System.Text.ASCIIEncoding();
        p_connected = false;
    }

    public string getlog { get { return p_log; } }

    /// <summary>
    /// Runs until the socket reports disconnected, a read returns -1 or an exception occurs. A
    /// thread abort caught inside the loop is raised again at the end of its catch, so the outer
    /// handler logs it too, and finally always disposes the nest.
    /// </summary>
    public void handleClientComm(System.Object clientObj)
    {
        TcpClientNest client = null;
        System.Int32 nRead;
        try
        {
            client = (TcpClientNest)clientObj;
            NetworkStream clientStream = client.tcpClient.GetStream();

            byte[] tcpdata = new byte[BUFFER_SIZE];

            while (true)
            {
                try
                {
                    System.GC.Collect();
                    if (client.tcpClient.Connected == false) break;//when disconnected exits the loop so the garbage collector can handle the cliant instance Nest
                    // An empty line returns 0 and is skipped. A closed connection returns -1.
                    nRead = this.readTcpString(ref clientStream, ref tcpdata);
                    // A negative value means closed, overflowed or unreadable; the disconnect
                    // message here is logged whatever verbose is.
                    if (nRead < 0)
                    {
                        p_connected = false;
                        log.write("This client has been disconnected from the server.", System.Drawing.Color.Red);
                        break;
                    }	// client disconnected
                }
                catch (System.Threading.ThreadAbortException ex)
                {
                    if (verbose == true) log.write("TCP Aborting: " + ex.Message, System.Drawing.Color.Blue);
                    break;
                }
                catch (System.Exception ex)
                {
                    p_connected = false;
                    if (verbose == true) log.write("TCP socket error: " + ex.Message, System.Drawing.Color.Red);
                    break;
                }

                // This point is reached only after a successful read, since every catch breaks; a
                // zero-length line, such as a bare newline, is skipped.
                if (nRead > 0)
                {
                    // Bytes above 127 decode as '?' with ASCII.
                    string data = encoder.GetString(tcpdata, 0, nRead);

                    DelEventTextMessage delegat = eventTextMessage;
                    if (delegat != null)
                    {
                        delegat(ref client, ref data);
                    }	// notify event handler
                    else
                    {
                        if (verbose == true) log.write("debug(TCP): " + data, System.Drawing.Color.Blue);
                    }
                }
            }

        }
        catch (System.Threading.ThreadAbortException ex)
        {
            log.write("TCP: Thread disconnect: " + ex.Message, System.Drawing.Color.Blue);
        }
        finally
        {
            if(client != null) 
                ((IDisposable)client).Dispose();
            System.GC.Collect();
        }
    }
    /// <summary>
    /// Blocks on ReadByte until the next byte arrives.
    /// Returns the line length without the newline, or -1 on overflow, a closed connection or an
    /// unreadable stream. A '\r' before the newline stays in the data.
    /// </summary>
    public int readTcpString(ref NetworkStream clientStream, ref byte[] tcpdata)
    {
        int i = 0;
        if (clientStream.CanRead == true)
        {
            do
            {
                int edata = clientStream.ReadByte();
                // -1 means the server has closed the connection.
                if (edata == -1)
                    return -1;
                if (edata == 10)
                {
                    // The 0 after the data is always in range, since i is kept below
                    // tcpdata.Length; with the 1024-byte buffer the longest accepted line is 1023
                    // bytes, and "hi\r\n" returns 3 with the bytes h, i and \r.
                    tcpdata[i] = 0;
                    return i;
                }

                tcpdata[i] = (byte)edata;
                i++;
                if (i >= tcpdata.Length)// data error
                {
                    log.write("TCP client(message): Error incoming data buffer overrun.", log.DefaultTextColor, log.DefaultBackground);
                    return -1;
                }
            } while (clientStream.CanRead == true);
        }
        log.write("TCP client(message): Can't read TCP stream, closing", log.DefaultTextColor, log.DefaultBackground);
        return -1;
    }

    /// <summary>
    /// Reads exactly size bytes into tcpdata starting at index 0, so tcpdata must hold at least
    /// size bytes; for size 10, a first Read of 4 leaves remaining at 6 and the next Read fills
    /// offsets 4 to 9. Returns size on success, or -1 when a Read returns 0 or the stream stops
    /// being readable.
    /// </summary>
    public int readTcp(ref NetworkStream clientStream, int size, ref byte[] tcpdata)
    {
        int remaining = size;
        while (clientStream.CanRead == true)
        {
            // read the size as requested by the communication scheame/protocol
            int read = clientStream.Read(tcpdata, size - remaining, remaining);
            remaining -= read;
            if (read == 0)	// data error
            {
                log.write("TCP client(message): Abort data empty.", log.DefaultTextColor, log.DefaultBackground);
                return -1;
            }
            if (remaining <= 0)	// the stream has succeeded to send us all data
            {
                return size - remaining;
            }
        }
        // if you got here then clientStream is not readable or an not so healthy communication
        log.write("TCP client(message): Can't read TCP stream, closing", log.DefaultTextColor, log.DefaultBackground);
        return -1;
    }
    public bool sendMessage(TcpClientNest client, string message)
    {
        // The receiver splits on newline, so every message gets one appended unless it already
        // ends with one.
        if (message.EndsWith("\n") == false)
        {
            message = message + "\n";
        }

        byte[] messageBytes = this.encoder.GetBytes(message);
        return this.sendClientCommunication(client, messageBytes);
    }
    /// <summary>
    /// Returns false without throwing when the client is null, not connected or its stream cannot
    /// be written; any exception from GetStream or Write is also turned into false, with its
    /// message in p_log.
    /// </summary>
    public bool sendClientCommunication(TcpClientNest client1, byte[] buffer)
    {
        if (client1 == null) return false;
        if (client1.tcpClient.Connected == false) return false;

        try
        {
            NetworkStream clientStream = client1.tcpClient.GetStream();
            if (clientStream.CanWrite == false)
            {
                this.log.write("TCP: Error can't write header to tcp stream...");
                return false;
            }
            clientStream.Write(buffer, 0, buffer.Length);
            return true;

        }
        catch (System.ObjectDisposedException ex)
        {
            this.p_log = ex.Message;
            return false;
        }
        catch (InvalidOperationException ex)
        {
            this.p_log = ex.Message;
            return false;
        }
        catch (System.Exception ex)
        {
            this.p_log = ex.Message;
            return false;
        }
    }
    /// <summary>
    /// Probes the connection by asking for its stream; any exception, not only
    /// ObjectDisposedException, counts as disposed.
    /// </summary>
    protected bool isDisposed(ref TcpClientNest client1)
    {
        try
        {
            client1.tcpClient.GetStream();
            return false;
        }
        catch (System.ObjectDisposedException ex)
        {
            this.p_log = ex.Message;
            return true;
        }
        catch (InvalidOperationException ex)
        {
            this.p_log = ex.Message;
            return true;
        }
        catch (System.Exception ex)
        {
            this.p_log = ex.Message;
            return true;
        }
    }

}
