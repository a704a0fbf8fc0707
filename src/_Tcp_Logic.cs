using System;
using System.Drawing;
using System.Windows.Forms;
using TeltaNiaNet;

/// <summary>
/// 
/// Contains the logic behind the GUI
/// 
/// </summary>
public class _Tcp_Logic
{
    protected _GUIlog log;

    protected TcpNetworkClient tcpConnect;

    protected ServerState serverState = ServerState.waiting4Command;

    /// <summary>
    /// Min values start at double.MaxValue, so the first measurement replaces them.
    /// </summary>
    protected double maxMove = 0;
    protected double minMove = double.MaxValue;
    protected double totalMoveTime = 0;
    protected double averageMove = 0;
    /// <summary>
    /// Counts every decoded map. It divides the AI time, and one less divides the round time,
    /// because the first map only records a timestamp.
    /// </summary>
    protected double roundCounter = 0;

    protected double maxRound = 0;
    protected double minRound = double.MaxValue;
    protected double averageRound = 0;
    protected double totalRoundTime = 0;

    /// <summary>
    /// Used for memory of where bombs are placed
    /// </summary>
    public bomb_class bombs1 = null;

    /// <summary>
    /// Object containing methods for parsing and storing server map data of other players and the powerups that spawn
    /// </summary>
    public map_class map1 = null;

    /// <summary>
    /// Holds our player
    /// </summary>
    public player_class player1 = null;

    /// <summary>
    /// Contains players on our team
    /// </summary>
    public enemies_class enemys1 = null;

    /// <summary>
    /// this class does all the calculations to detemine what we should do based off what we see in the map_class
    /// </summary>
    public ai_class ai = null;

    /// <summary>
    /// Method of keeping track of how many seconds each round takes
    /// </summary>
    public DateTime lastTime = DateTime.MinValue;

    /// <summary>
    /// Class that renders our map_class
    /// </summary>
    public render_class renderer = null;


    /// <summary>
    /// Check Box to turn on and off debug information
    /// </summary>
    public CheckBox ShowDebug = null;

    /// <summary>
    /// Check Box to turn on and off the rendering of the server's map
    /// </summary>
    public CheckBox RenderServerMap = null;

    /// <summary>
    /// Check Box to turn on and off the scoring for ai assist in decision making
    /// </summary>
    public CheckBox renderTileScore = null;

    public Label aiTime = null;
    public Label roundTime = null;

    /// <summary>
    /// Resets state for a new round
    /// </summary>
    public void resetState()
    {
        GameRoundTick = 0;
        map1.resetMap();
        bombs1.bombList.Clear();
        ai.currentPlacedBomb = null;
    }

    /// <summary>
    /// Keeps track of number of connection request
    /// </summary>
    public int GameRoundTick = 0;

    public _Tcp_Logic()
    {
        log = _GUIlog.getInstance();
    }

    /// <summary>
    /// map1 (gameMap, or a new map when it is null) and player1 are created before enemys1 and ai
    /// because those constructors take them as references.
    /// </summary>
    public void init(map_class gameMap)
    {
        this.map1 = (gameMap != null) ? gameMap : new map_class();

        this.bombs1 = new bomb_class();

        this.player1 = new player_class();

        this.enemys1 = new enemies_class(this.map1, player1);

        this.ai = new ai_class(this.player1, this.map1, this.enemys1, this.bombs1);

        // The renderer is a shared singleton, so whichever instance calls init last decides what
        // it draws.
        this.renderer = render_class.getInstance();

        //initialize renderer with references of needed variables
        this.renderer.map = this.map1;
        this.renderer.player1 = this.player1;
        this.renderer.bombs1 = this.bombs1;
        this.renderer.ai = this.ai;
        this.renderer.enemies = this.enemys1;
    }

    public void dropHandles()
    {
    }

    /// <summary>
    /// this method gets attached to the TCP Connection called delegate on sys
    /// </summary>
    public void AddHandler(ref TcpNetworkClient tcpConnect)
    {
        this.tcpConnect = tcpConnect;

        //adds custom method to process text
        tcpConnect.eventTextMessage = this.TCPTextHandler;
    }

    //event that fires when our tcp connection receives text commands from the server
    private void TCPTextHandler(ref TcpClientNest tcpClient, ref string text)
    {
        try
        {
            if (ShowDebug.Checked)
            {
                log.write("server: " + text, System.Drawing.Color.Black);
            }

            //check server state to see what we are parsing
            if (serverState == ServerState.waiting4Command)
            {

                //check for commands that affect state
                if (text.Equals("PLAYERS"))
                {
                    this.serverState = ServerState.PLAYERS;
                    // Runs once per PLAYERS block, before any of its player lines reach
                    // serverUpdate.
                    this.enemys1.setDead();
                    return;
                }

                if (text.Equals("BOMBS"))
                {
                    this.serverState = ServerState.BOMBS;
                    // Paired with removeExploded at ENDBOMBS, with the bomb lines in between going
                    // to update, so these three calls must keep this order.
                    this.bombs1.markForExplode();
                    return;
                }

                //if we won we get this response
                if (text.Equals("ENDOFROUND"))
                {
                    //reset state
                    log.write("SCORE! Sudden Death(" + ai.suddenDeath + ")", System.Drawing.Color.Green);
                    resetState();
                    return;
                }

                //if we lost we get this response
                if (text.Equals("DEAD"))
                {

                    log.write("GAME OVER! Sudden Death(" + ai.suddenDeath + ")", System.Drawing.Color.Red);

                    //set game over. wait for ENDOFROUND
                    serverState = ServerState.gameover;

                    //reset state
                    resetState();
                    return;
                }
            }

            //waiting for ENDOFROUND after dead
            if (serverState == ServerState.gameover)
            {
                // Runs for every line received while dead.
                GameRoundTick = 0;//dont process more if we are dead

                if (text.Equals("ENDOFROUND"))
                {
                    log.write("Damn we lost!");
                    serverState = ServerState.waiting4Command;
                    resetState();
                    return;
                }
                if (text.Equals("DEAD"))
                {

                    log.write("Still dead....", System.Drawing.Color.Red);
                    return;
                }

                // The line is not re-read as a command. No later block matches waiting4Command, so
                // it is also logged as unhandled, and a PLAYERS or BOMBS line arriving here does
                // not open its block.
                log.write("WTF? ENDOFROUND not received.");
                serverState = ServerState.waiting4Command;
            }

            //set true if end of line text command is received PLAYERS
            if (serverState == ServerState.PLAYERS)
            {
                if (text.Equals("ENDPLAYERS"))
                {
                    if (ShowDebug.Checked)
                    {
                        log.write("Done receiving players.");
                    }
                    serverState = ServerState.waiting4Command;
                    return;
                }

                this.enemys1.serverUpdate(text);
                return;
            }

            //set true if end of line text command is received BOMBS
            if(serverState == ServerState.BOMBS)
            {
                if (text.Equals("ENDBOMBS"))
                {
                    this.bombs1.removeExploded();
                    if (ShowDebug.Checked)
                    {
                        log.write("Done receiving bombs.");
                    }
                    // Goes to gameData rather than waiting4Command, so position and map lines are
                    // expected next. Any other line falls to the unhandled log and the state stays
                    // gameData.
                    serverState = ServerState.gameData;
                    return;
                }

                this.bombs1.update(text);
                return;
            }

            //set true if end of line text command is received GAMEDATA
            if(serverState == ServerState.gameData)
            {
                if (text.StartsWith("X "))
                {
                    this.player1.setX(text);
                    return;
                }
                if (text.StartsWith("Y "))
                {
                    this.player1.setY(text);
                    return;
                }
                // HEIGHT and WIDTH both go to setSize, which tells them apart from the text.
                if (text.StartsWith("HEIGHT "))
                {
                    //server sends height of map to set client
                    this.map1.setSize(text);
                    return;
                }
                if (text.StartsWith("WIDTH "))
                {
                    //server sends width of map to set client
                    this.map1.setSize(text);
                    return;
                }

                if (text.Equals("MAP"))
                {
                    if (ShowDebug.Checked)
                    {
                        log.write("Incoming server MAP!", System.Drawing.Color.Blue);
                    }

                    //clear temp map that will be replaced with new data
                    map1.clearTextLines();
                    this.serverState = ServerState.mapData;
                    return;
                }
            }

            if (serverState == ServerState.mapData)
            {
                //set true if end of line text command is received MAP
                if (text.Equals("ENDMAP"))
                {
                    if (ShowDebug.Checked)
                    {
                        log.write("Map received!", System.Drawing.Color.Blue);
                    }
                    // The state is reset before decoding, so a decode failure or an exception
                    // still leaves the parser ready for the next command.
                    serverState = ServerState.waiting4Command;

                    //parses map_class data to all the different objects
                    if (map1.decode())
                    {
                        if (ShowDebug.Checked)
                        {
                            log.write("Map decoding success", System.Drawing.Color.Green);
                        }
                    }
                    else
                    {
                        log.write("Map decoding Failed", System.Drawing.Color.Red);
                    }

                    //make an ai decision
                    System.DateTime serverTime = System.DateTime.UtcNow;

                    ai.render(AiRenderMode.blastingsBomber);

                    //tell the renderer what to render based on checkboxs ticks
                    if (RenderServerMap.Checked)
                    {
                        this.renderer.showScore = this.renderTileScore.Checked;
                        this.renderer.render();
                    }

                    //count moves
                    roundCounter++;

                    //grab what to tell the server
                    String decision = ai.getAction();

                    //get server end time
                    System.DateTime serverTimeFinish = System.DateTime.UtcNow;

                    // An empty decision sends nothing, yet it still counts in the timings and
                    // roundCounter.
                    if (decision.Length > 0)
                        tcpConnect.sendMessage(decision);

                    //calculate server time
                    double aiMilliSec = (serverTimeFinish - serverTime).TotalMilliseconds;
                    this.totalMoveTime += aiMilliSec;
                    if (aiMilliSec < minMove)
                        minMove = aiMilliSec;
                    if (aiMilliSec > maxMove)
                        maxMove = aiMilliSec;
                    // roundCounter is at least 1 here. For example, AI times of 10, 20 and 30 ms
                    // give an average of 20.
                    averageMove = this.totalMoveTime / roundCounter;
                    this.setAiTime("Ai Time: " + "Current(" + aiMilliSec + ") Min(" + minMove + ") Max(" + maxMove + ") Avg(" + averageMove + ")");

                    // The first map only records a timestamp. Later intervals run from one ENDMAP
                    // to the next, and resetState does not clear lastTime, so a new round's first
                    // interval includes the gap since the previous round.
                    if (this.lastTime != System.DateTime.MinValue)
                    {
                        //calculate round time
                        System.DateTime currentTime = System.DateTime.UtcNow;
                        double roundMilliSec = (currentTime - this.lastTime).TotalMilliseconds;
                        this.totalRoundTime += roundMilliSec;
                        if (roundMilliSec < minRound)
                            minRound = roundMilliSec;
                        if (roundMilliSec > maxRound)
                            maxRound = roundMilliSec;
                        averageRound = this.totalRoundTime / (roundCounter - 1);
                        this.setRoundTime("Round Time: " + "Current(" + roundMilliSec + ") Min(" + minRound + ") Max(" + maxRound + ") Avg(" + averageRound + ")");

                        //save timestamp
                        this.lastTime = currentTime;
                    }
                    //initialize timestamp
                    else
                    {
                        lastTime = DateTime.UtcNow;
                    }

                    return;
                }

                //else it is a line of text of the map data
                map1.addLine(text);
                return;
            }

            //if we are here then something is not working may need to clear out lines coming from server
            log.write("Unhandled server response: " + text, System.Drawing.Color.Red);
            }
            
            catch (Exception e)
            {
                if (ShowDebug.Checked)
                {
                    log.write("Exception caught: " + e.Message);
                }
            }
    }

    protected delegate void TextEvent(String text);

    /// <summary>
    /// Off the UI thread, BeginInvoke queues this same method on the UI thread, where
    /// InvokeRequired is false and the else branch sets the text. The caller does not wait for
    /// that.
    /// </summary>
    private void setAiTime(String text)
    {
        if (this.aiTime != null && this.aiTime.InvokeRequired)
        {
            this.aiTime.BeginInvoke(new TextEvent(setAiTime), text);
        }
        else
        {
            this.aiTime.Text = text;
        }
    }
    private void setRoundTime(String text)
    {
        if (this.roundTime != null && this.roundTime.InvokeRequired)
        {
            this.roundTime.BeginInvoke(new TextEvent(setRoundTime), text);
        }
        else
        {
            this.roundTime.Text = text;
        }
    }
}
