// The start: does Unity's part for one screen and prints what it shows.
// dotnet run --project example -- <screen> <input.json>
using System;
using System.IO;
using LitJson;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: <screen> <input.json> (the screens are listed in the README)");
            return 2;
        }
        string path = args[1];
        switch (args[0])
        {
            case "charge": ChargeExample.Run(JsonMapper.ToObject(File.ReadAllText(path))); break;
            case "android": AndroidExample.Run(path); break;
            case "banner": BannerExample.Run(JsonMapper.ToObject(File.ReadAllText(path))); break;
            case "respawn": RespawnExample.Run(JsonMapper.ToObject(File.ReadAllText(path))); break;
            case "personal": PersonalExample.Run(JsonMapper.ToObject(File.ReadAllText(path))); break;
            case "lobby": LobbyExample.Run(JsonMapper.ToObject(File.ReadAllText(path))); break;
            case "result": ResultExample.Run(JsonMapper.ToObject(File.ReadAllText(path))); break;
            default: Console.Error.WriteLine("unknown screen " + args[0]); return 2;
        }
        return 0;
    }

    /// <summary>Starts the server stand-in with the input's scenario and the scene's Socket object.</summary>
    public static GameServer StartServer(JsonData input)
    {
        var server = new GameServer(input["scenario"].ToJson());
        new GameObject("Socket").AddComponent<Socket>();
        return server;
    }

    static int mPrinted;

    /// <summary>
    /// Runs the step's seconds in frames, giving the server's answers time to arrive as a real
    /// frame would; after each frame, prints what changed and what the server received.
    /// </summary>
    public static void Seconds(JsonData seconds, GameServer server, Action afterFrame)
    {
        double s = seconds.IsDouble ? (double)seconds : (int)seconds;
        for (int f = Mathf.CeilToInt((float)s / Engine.DeltaTime - 1e-3f); f > 0; f--)
        {
            Engine.Frame();
            System.Threading.Thread.Sleep(5);
            afterFrame();
            lock (server.Received)
                for (; mPrinted < server.Received.Count; mPrinted++) Console.WriteLine("t={0:F2}s server received {1}", Time.time, server.Received[mPrinted]);
        }
    }
}
