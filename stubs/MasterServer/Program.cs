// Stand-in for Unity's master server: keeps the games that hosts register and lists them by game type.
// Protocol (UTF-8 lines over TCP, tab-separated fields, \\ \t \n \r escaped in strings):
//   REGISTER type name comment port players limit   (repeat on the same connection to update)
//   UNREGISTER
//   LIST type  ->  GAMES n, then n lines: GAME type name comment ip port players limit
// A connection's game is dropped on UNREGISTER or when the connection closes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Commands arrive as tab-separated text lines, unlike Unity's master server, which is built on
/// RakNet and speaks its binary messages.
/// </summary>
class Game
{
    public string Type, Name, Comment, Ip;
    public int Port, Players, Limit;
}

static class Program
{
    static readonly object Lock = new object();
    static readonly List<Game> Games = new List<Game>();

    static int Main(string[] args)
    {
        string host = "127.0.0.1";
        int port = 23466;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
            else if (args[i] == "--host" && i + 1 < args.Length) host = args[++i];
            else { Console.Error.WriteLine("usage: MasterServer [--host ADDRESS] [--port PORT]"); return 2; }
        }
        var listener = new TcpListener(IPAddress.Parse(host), port);
        listener.Start();
        Console.WriteLine("master server listening on " + host + ":" + port);
        Console.Out.Flush();
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        IPAddress remote = ((IPEndPoint)client.Client.RemoteEndPoint).Address;
        if (remote.IsIPv4MappedToIPv6) remote = remote.MapToIPv4();
        Game game = null;
        try
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, new UTF8Encoding(false)))
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n" })
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] f = line.Split('\t');
                    if (f[0] == "REGISTER" && f.Length == 7
                        && int.TryParse(f[4], out int gamePort) && int.TryParse(f[5], out int players) && int.TryParse(f[6], out int limit))
                    {
                        string type = Wire.Unescape(f[1]), name = Wire.Unescape(f[2]), comment = Wire.Unescape(f[3]);
                        lock (Lock)
                        {
                            if (game != null && (game.Type != type || game.Name != name || game.Port != gamePort)) { Drop(game); game = null; }
                            bool isNew = game == null;
                            if (isNew) game = new Game { Type = type, Name = name, Port = gamePort, Ip = remote.ToString() };
                            bool changed = !isNew && (game.Players != players || game.Limit != limit);
                            game.Comment = comment;
                            game.Players = players;
                            game.Limit = limit;
                            if (isNew)
                            {
                                Games.Add(game);
                                Console.WriteLine("registered: " + Wire.Escape(name) + " (" + Wire.Escape(type) + ") at " + game.Ip + ":" + gamePort + " players " + players + "/" + limit);
                            }
                            else if (changed) Console.WriteLine("updated: " + Wire.Escape(name) + " (" + Wire.Escape(type) + ") players " + players + "/" + limit);
                        }
                    }
                    else if (f[0] == "UNREGISTER")
                    {
                        lock (Lock) { if (game != null) Drop(game); game = null; }
                    }
                    else if (f[0] == "LIST" && f.Length == 2)
                    {
                        string type = Wire.Unescape(f[1]);
                        var sb = new StringBuilder();
                        int n = 0;
                        lock (Lock)
                        {
                            foreach (Game g in Games)
                            {
                                if (g.Type != type) continue;
                                n++;
                                sb.Append("GAME\t").Append(Wire.Escape(g.Type)).Append('\t').Append(Wire.Escape(g.Name)).Append('\t').Append(Wire.Escape(g.Comment))
                                  .Append('\t').Append(g.Ip).Append('\t').Append(g.Port).Append('\t').Append(g.Players).Append('\t').Append(g.Limit).Append('\n');
                            }
                        }
                        writer.Write("GAMES\t" + n + "\n" + sb);
                        writer.Flush();
                    }
                    else Console.WriteLine("bad command from " + remote + ": " + line);
                }
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
        finally
        {
            lock (Lock) { if (game != null) Drop(game); }
        }
    }

    static void Drop(Game g)
    {
        if (Games.Remove(g)) Console.WriteLine("unregistered: " + Wire.Escape(g.Name) + " (" + Wire.Escape(g.Type) + ") at " + g.Ip + ":" + g.Port);
    }
}
