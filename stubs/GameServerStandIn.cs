// A stand-in for the game server, not the game server itself: it plays just enough of the game
// for the client to run against it. It listens on 127.0.0.1 and speaks the client's protocol of
// newline-ended ASCII lines: each tick PLAYERS ... ENDPLAYERS, BOMBS ... ENDBOMBS, X, Y, WIDTH,
// HEIGHT, MAP ... ENDMAP, and DEAD or ENDOFROUND when a round ends.
// Usage: mono GameServerStandIn.exe [port (9000)] [tick interval in ms (300)]
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

class GameServerStandIn
{
    const int WIDTH = 13;
    const int HEIGHT = 11;
    const int MAX_TICKS = 300;

    static readonly Random rand = new Random();
    static char[,] map;
    static Point client;
    static bool clientDead;
    static Dictionary<int, Point> enemies;
    static List<int[]> bombs;   // x, y, state
    static int tick;
    static volatile string command;

    static void Main(string[] args)
    {
        int port = (args.Length > 0) ? int.Parse(args[0]) : 9000;
        int interval = (args.Length > 1) ? int.Parse(args[1]) : 300;
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("Game server stand-in listening on 127.0.0.1:" + port);
        while (true)
        {
            using (TcpClient tcp = listener.AcceptTcpClient())
            {
                Console.WriteLine("Client connected");
                NetworkStream stream = tcp.GetStream();
                StreamWriter writer = new StreamWriter(stream, Encoding.ASCII);
                writer.NewLine = "\n";
                Thread reader = new Thread(() => readCommands(new StreamReader(stream, Encoding.ASCII)));
                reader.IsBackground = true;
                reader.Start();
                newRound();
                try
                {
                    while (reader.IsAlive)
                    {
                        Thread.Sleep(interval);
                        playTick(writer);
                        writer.Flush();
                    }
                }
                catch (IOException)
                {
                }
                Console.WriteLine("Client disconnected");
            }
        }
    }

    static void readCommands(StreamReader reader)
    {
        try
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                Console.WriteLine("command: " + line);
                command = line;
            }
        }
        catch (IOException)
        {
        }
    }

    /// <summary>
    /// A fresh map: a wall border and inner pillars, rock at random, grass in the corners where
    /// the players start.
    /// </summary>
    static void newRound()
    {
        map = new char[WIDTH, HEIGHT];
        for (int x = 0; x < WIDTH; ++x)
            for (int y = 0; y < HEIGHT; ++y)
            {
                bool border = x == 0 || y == 0 || x == WIDTH - 1 || y == HEIGHT - 1;
                bool corner = Math.Min(x, WIDTH - 1 - x) + Math.Min(y, HEIGHT - 1 - y) <= 3;
                if (border || (x % 2 == 0 && y % 2 == 0))
                    map[x, y] = '+';
                else
                    map[x, y] = (!corner && rand.Next(3) == 0) ? '#' : '.';
            }
        client = new Point(1, 1);
        clientDead = false;
        enemies = new Dictionary<int, Point>();
        enemies[1] = new Point(WIDTH - 2, HEIGHT - 2);
        enemies[2] = new Point(WIDTH - 2, 1);
        bombs = new List<int[]>();
        tick = 0;
        command = null;
    }

    static bool free(Point p)
    {
        if (map[p.X, p.Y] != '.' || p == client)
            return false;
        foreach (Point enemy in enemies.Values)
            if (enemy == p) return false;
        foreach (int[] bomb in bombs)
            if (bomb[0] == p.X && bomb[1] == p.Y) return false;
        return true;
    }

    static Point step(Point p, string move)
    {
        switch (move)
        {
            case "UP": return new Point(p.X, p.Y - 1);
            case "DOWN": return new Point(p.X, p.Y + 1);
            case "LEFT": return new Point(p.X - 1, p.Y);
            case "RIGHT": return new Point(p.X + 1, p.Y);
            default: return p;
        }
    }

    static void playTick(StreamWriter writer)
    {
        ++tick;
        string move = command;
        command = null;
        Point next = step(client, move);
        if (next != client && free(next))
            client = next;

        foreach (int id in new List<int>(enemies.Keys))
        {
            Point target = step(enemies[id], new[] { "UP", "DOWN", "LEFT", "RIGHT", "" }[rand.Next(5)]);
            if (free(target))
                enemies[id] = target;
        }

        // A bomb that was sent with state 1 blasts now; the others count down.
        foreach (int[] bomb in bombs.ToArray())
        {
            if (bomb[2] <= 1)
            {
                bombs.Remove(bomb);
                blast(bomb[0], bomb[1]);
            }
            else
                bomb[2]--;
        }
        if (move == "BOMB" && bombs.Count == 0)
            bombs.Add(new int[] { client.X, client.Y, 5 });

        if (clientDead)
        {
            writer.WriteLine("DEAD");
            endRound(writer, "the client was killed");
            return;
        }
        if (enemies.Count == 0 || tick >= MAX_TICKS)
        {
            endRound(writer, (enemies.Count == 0) ? "no enemy left" : "out of time");
            return;
        }

        writer.WriteLine("PLAYERS");
        foreach (KeyValuePair<int, Point> enemy in enemies)
            writer.WriteLine(enemy.Key + " " + enemy.Value.X + "," + enemy.Value.Y);
        writer.WriteLine("ENDPLAYERS");
        writer.WriteLine("BOMBS");
        foreach (int[] bomb in bombs)
            writer.WriteLine(bomb[0] + "," + bomb[1] + "," + bomb[2]);
        writer.WriteLine("ENDBOMBS");
        writer.WriteLine("X " + client.X);
        writer.WriteLine("Y " + client.Y);
        writer.WriteLine("WIDTH " + WIDTH);
        writer.WriteLine("HEIGHT " + HEIGHT);
        writer.WriteLine("MAP");
        for (int y = 0; y < HEIGHT; ++y)
        {
            StringBuilder row = new StringBuilder();
            for (int x = 0; x < WIDTH; ++x)
                row.Append(map[x, y]);
            writer.WriteLine(row.ToString());
        }
        writer.WriteLine("ENDMAP");
    }

    static void endRound(StreamWriter writer, string why)
    {
        writer.WriteLine("ENDOFROUND");
        Console.WriteLine("Round over after " + tick + " ticks: " + why);
        newRound();
    }

    /// <summary>
    /// Two tiles each way from the centre: walls stop the blast, rock turns to grass and stops it.
    /// Kills every player it reaches.
    /// </summary>
    static void blast(int x, int y)
    {
        kill(new Point(x, y));
        int[,] dirs = { { 0, -1 }, { 0, 1 }, { -1, 0 }, { 1, 0 } };
        for (int d = 0; d < 4; ++d)
            for (int r = 1; r <= 2; ++r)
            {
                Point p = new Point(x + dirs[d, 0] * r, y + dirs[d, 1] * r);
                if (map[p.X, p.Y] == '+')
                    break;
                if (map[p.X, p.Y] == '#')
                {
                    map[p.X, p.Y] = '.';
                    break;
                }
                kill(p);
            }
    }

    static void kill(Point p)
    {
        if (p == client)
            clientDead = true;
        foreach (int id in new List<int>(enemies.Keys))
            if (enemies[id] == p)
                enemies.Remove(id);
    }
}
