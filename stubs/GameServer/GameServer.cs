// Stand-in for the game server and the match server: it listens on loopback, sends its
// scenario's opening messages when the client connects, and answers each command it receives
// with the messages its scenario lists for that command. It keeps no game rules of its own.
// Scenario: { "opening": [ message, ... ], "answers": { "command": [ message, ... ] } }
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LitJson;

public class GameServer : IDisposable
{
    readonly JsonData mScenario;
    readonly TcpListener mListener;
    /// <summary>The commands received, as their JSON lines, in order.</summary>
    public readonly List<string> Received = new List<string>();

    /// <summary>Listens on the port of the program's ServerSettings file (Resources).</summary>
    public GameServer(string scenarioJson)
    {
        mScenario = JsonMapper.ToObject(scenarioJson);
        var settings = JsonMapper.ToObject(File.ReadAllText(Path.Combine(UnityEngine.Resources.Root, "ServerSettings.json")));
        mListener = new TcpListener(IPAddress.Loopback, (int)settings["port"]);
        mListener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        mListener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    void Serve()
    {
        try
        {
            while (true)
            {
                var client = mListener.AcceptTcpClient();
                new Thread(() => Talk(client)) { IsBackground = true }.Start();
            }
        }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
        // Stopped before the thread reached Accept.
        catch (InvalidOperationException) { }
    }

    void Talk(TcpClient client)
    {
        try
        {
            using (client)
            {
                var stream = client.GetStream();
                var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
                var reader = new StreamReader(stream);
                Send(writer, mScenario.ContainsKey("opening") ? mScenario["opening"] : null);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lock (Received) Received.Add(line);
                    string command = (string)JsonMapper.ToObject(line)["cmd"];
                    var answers = mScenario.ContainsKey("answers") ? mScenario["answers"] : null;
                    if (answers != null && answers.ContainsKey(command)) Send(writer, answers[command]);
                }
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
    }

    static void Send(StreamWriter writer, JsonData messages)
    {
        for (int i = 0; messages != null && i < messages.Count; i++) writer.WriteLine(messages[i].ToJson());
    }

    /// <summary>The commands received so far whose name is the one given.</summary>
    public List<string> ReceivedCommands(string command)
    {
        lock (Received) return Received.FindAll(l => (string)JsonMapper.ToObject(l)["cmd"] == command);
    }

    public void Dispose() { mListener.Stop(); }
}
