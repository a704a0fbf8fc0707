using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

// The log and the renderer are singletons shared by every test.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the client's logic as the window does and feeds it the server's lines.
/// </summary>
static class Game
{
    /// <summary>
    /// Rock at (3,1) and (1,5), pillars on even tiles.
    /// </summary>
    public static readonly string[] Map = {
        "+++++++",
        "+..#..+",
        "+.+.+.+",
        "+.....+",
        "+.+.+.+",
        "+#....+",
        "+++++++" };

    public static _Tcp_Logic NewLogic(out TcpNetworkClient client)
    {
        _GUIlog.getInstance().logBox = null;
        _Tcp_Logic logic = new _Tcp_Logic();
        logic.init(null);
        logic.ShowDebug = new CheckBox();
        logic.ai.ShowDebug = logic.ShowDebug;
        logic.RenderServerMap = new CheckBox();
        logic.renderTileScore = new CheckBox();
        logic.aiTime = new Label();
        logic.roundTime = new Label();
        client = new TcpNetworkClient();
        // Never connected: its finalizer has nothing to disconnect.
        GC.SuppressFinalize(client);
        logic.AddHandler(ref client);
        return logic;
    }

    /// <summary>
    /// One tick of the server's lines: players, bombs, our position, the size and the map.
    /// </summary>
    public static List<string> Tick(string[] players, string[] bombs, int x, int y, string[] map)
    {
        List<string> lines = new List<string> { "PLAYERS" };
        lines.AddRange(players);
        lines.Add("ENDPLAYERS");
        lines.Add("BOMBS");
        lines.AddRange(bombs);
        lines.AddRange(new[] { "ENDBOMBS", "X " + x, "Y " + y, "WIDTH " + map[0].Length, "HEIGHT " + map.Length, "MAP" });
        lines.AddRange(map);
        lines.Add("ENDMAP");
        return lines;
    }

    /// <summary>
    /// Hands each line to the client's handler, as its receive thread does.
    /// </summary>
    public static void Feed(TcpNetworkClient client, IEnumerable<string> lines)
    {
        TcpClientNest nest = null;
        foreach (string line in lines)
        {
            string text = line;
            client.eventTextMessage(ref nest, ref text);
        }
    }

    public static void WaitFor(Func<bool> condition)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(10);
        while (!condition() && DateTime.UtcNow < end)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(10);
        }
    }

    /// <summary>
    /// A log box whose handle is made on this thread, so lines written here land at once.
    /// </summary>
    public static RichTextBox NewLogBox()
    {
        RichTextBox box = new RichTextBox();
        box.CreateControl();
        _GUIlog.getInstance().logBox = box;
        return box;
    }

    public static Color ColorOf(RichTextBox box, string text)
    {
        int at = box.Find(text);
        if (at < 0)
            return Color.Empty;
        box.Select(at, text.Length);
        return box.SelectionColor;
    }
}

/// <summary>
/// The game server's side of one connection, on 127.0.0.1.
/// </summary>
class ServerEnd : IDisposable
{
    public readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    public TcpClient peer;
    public StreamReader reader;
    public StreamWriter writer;

    public ServerEnd()
    {
        listener.Start();
    }

    public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

    public void Accept()
    {
        peer = listener.AcceptTcpClient();
        peer.ReceiveTimeout = 10000;
        reader = new StreamReader(peer.GetStream(), Encoding.ASCII);
        writer = new StreamWriter(peer.GetStream(), Encoding.ASCII);
        writer.NewLine = "\n";
        writer.AutoFlush = true;
    }

    public void Send(IEnumerable<string> lines)
    {
        foreach (string line in lines)
            writer.WriteLine(line);
    }

    public void Dispose()
    {
        if (peer != null)
            peer.Close();
        listener.Stop();
    }
}
