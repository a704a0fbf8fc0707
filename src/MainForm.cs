/*
 * Builds the client window by hand with fixed pixel bounds, then hands its controls to the logic,
 * the log and the renderer so those objects can write into them. The log and renderer come from
 * getInstance and keep the controls in their own fields, so they outlive the window until
 * something clears them. Connect checks the address and port, disposes any earlier client, makes a
 * new TcpNetworkClient, lets the logic attach its handler, and only then connects. Disconnect and
 * closing act only when a client exists.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The main window. Hands its log box, map, move boxes, check boxes and timing labels to _GUIlog,
/// _Tcp_Logic and render_class, and connects to the game server.
/// </summary>
public class MainForm : Form
{
    /// <summary>
    /// The port the game server's stand-in listens on by default.
    /// </summary>
    public static int DEFAULT_PORT = 9000;

    public TextBox serverAddress;
    public TextBox serverPort;
    public Button connectButton;
    public Button disconnectButton;
    public RichTextBox logBox;
    public PictureBox mapBox;
    public CheckBox showDebug;
    public CheckBox renderServerMap;
    public CheckBox renderTileScore;
    public Label aiTime;
    public Label roundTime;

    /// <summary>
    /// Created once per window: every connection reuses this logic, and only the client below is
    /// replaced.
    /// </summary>
    public _Tcp_Logic logic;
    /// <summary>
    /// Null until the first valid Connect click; after that it is replaced on each click, with the
    /// old one disposed first.
    /// </summary>
    protected TcpNetworkClient client = null;
    protected _GUIlog log;

    public MainForm()
    {
        this.Text = "Bomber client";
        // The size fits the fixed bounds below: the log box ends at 500 + 390 = 890 across and 85
        // + 465 = 550 down.
        this.ClientSize = new Size(900, 560);

        this.add(new Label(), 10, 13, 50, 20, "Server");
        this.serverAddress = this.add(new TextBox(), 60, 10, 120, 20, "127.0.0.1");
        this.add(new Label(), 190, 13, 35, 20, "Port");
        this.serverPort = this.add(new TextBox(), 225, 10, 60, 20, DEFAULT_PORT.ToString());
        this.connectButton = this.add(new Button(), 295, 8, 90, 24, "Connect");
        this.disconnectButton = this.add(new Button(), 390, 8, 90, 24, "Disconnect");
        this.showDebug = this.add(new CheckBox(), 500, 10, 100, 20, "Show debug");
        this.renderServerMap = this.add(new CheckBox(), 600, 10, 140, 20, "Render server map");
        // Rendering the server map starts on, and WindowTests asserts this.
        this.renderServerMap.Checked = true;
        this.renderTileScore = this.add(new CheckBox(), 745, 10, 140, 20, "Render tile score");
        this.aiTime = this.add(new Label(), 10, 40, 880, 20, "Ai Time:");
        this.roundTime = this.add(new Label(), 10, 60, 880, 20, "Round Time:");
        this.mapBox = this.add(new PictureBox(), 10, 85, 480, 416, "");
        // Zoom scales whatever image is rendered to fit 480 x 416 and keeps its aspect ratio.
        this.mapBox.SizeMode = PictureBoxSizeMode.Zoom;
        this.logBox = this.add(new RichTextBox(), 500, 85, 390, 465, "");
        // Five 32-pixel boxes along the bottom, 40 pixels apart: box i starts at x = 10 + 40 * i,
        // so the last one spans 170 to 202. They are reached only through the renderer fields set
        // below.
        PictureBox[] aiMoves = new PictureBox[5];
        for (int i = 0; i < aiMoves.Length; ++i)
            aiMoves[i] = this.add(new PictureBox(), 10 + 40 * i, 515, 32, 32, "");

        this.log = _GUIlog.getInstance();
        this.log.logBox = this.logBox;

        this.logic = new _Tcp_Logic();
        this.logic.init(null);
        this.logic.ShowDebug = this.showDebug;
        // The ai has its own ShowDebug field, so it is pointed at the same check box separately.
        this.logic.ai.ShowDebug = this.showDebug;
        this.logic.RenderServerMap = this.renderServerMap;
        this.logic.renderTileScore = this.renderTileScore;
        this.logic.aiTime = this.aiTime;
        this.logic.roundTime = this.roundTime;

        render_class renderer = render_class.getInstance();
        renderer.canvas = this.mapBox;
        renderer.aiMove1 = aiMoves[0];
        renderer.aiMove2 = aiMoves[1];
        renderer.aiMove3 = aiMoves[2];
        renderer.aiMove4 = aiMoves[3];
        renderer.aiMove5 = aiMoves[4];

        this.connectButton.Click += this.connectButton_Click;
        this.disconnectButton.Click += this.disconnectButton_Click;
        this.FormClosed += this.MainForm_FormClosed;
    }

    /// <summary>
    /// Sets the bounds and text, adds the control to the form and returns it as its own type T, so
    /// a caller can store it in a typed field in one expression. Labels are added the same way and
    /// the result is simply dropped.
    /// </summary>
    protected T add<T>(T control, int x, int y, int width, int height, string text) where T : Control
    {
        control.SetBounds(x, y, width, height);
        control.Text = text;
        this.Controls.Add(control);
        return control;
    }

    private void connectButton_Click(object sender, EventArgs e)
    {
        int port;
        // An empty address or a port text that is not an integer stops here, before any existing
        // client is touched. WindowTests checks that nothing then reaches the listener.
        if (this.serverAddress.Text.Length == 0 || !int.TryParse(this.serverPort.Text, out port))
        {
            this.log.write("Enter a server address and a port number.", Color.Red);
            return;
        }
        // The earlier client, connected or not, is disposed so that only one connection is live.
        if (this.client != null)
            this.client.Dispose();
        this.client = new TcpNetworkClient();
        // The handler is attached before connecting, so it is already in place when the connection
        // opens.
        this.logic.AddHandler(ref this.client);
        // On failure the reason comes from getlog. For a closed port it contains "refused", as
        // NetworkTests checks.
        if (!this.client.connectToServer(this.serverAddress.Text, port))
            this.log.write(this.client.getlog, Color.Red);
    }

    private void disconnectButton_Click(object sender, EventArgs e)
    {
        // The client is kept after a disconnect, so the next Connect click disposes it.
        if (this.client != null)
            this.client.disconnectFromServer();
    }

    private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
    {
        if (this.client != null)
            this.client.Dispose();
    }
}
