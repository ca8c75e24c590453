using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using LitJson;
using UnityEngine;

/// <summary>
/// The link to the game server, on the object named "Socket". It connects at Start to the address
/// in the ServerSettings file in Resources, sends each command as one JSON line, and hands each
/// line it receives to Client on the main thread, in Update.
/// </summary>
public class Socket : MonoBehaviour
{
    private const string SETTINGS_PATH = "ServerSettings";

    private static Socket mInstance;
    private static readonly List<string> mPending = new List<string>();

    private TcpClient mTcp;
    private StreamWriter mWriter;
    private readonly ConcurrentQueue<string> mReceived = new ConcurrentQueue<string>();

    void Awake()
    {
        mInstance = this;
    }

    void Start()
    {
        JsonData settings = JsonMapper.ToObject(Resources.Load<TextAsset>(SETTINGS_PATH).text);
        try
        {
            mTcp = new TcpClient((string)settings["host"], (int)settings["port"]);
        }
        catch (SocketException e)
        {
            DebugHelper.LogError("Cannot reach the game server: " + e.Message);
            return;
        }
        var stream = mTcp.GetStream();
        mWriter = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
        var reader = new StreamReader(stream);
        new Thread(() =>
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    mReceived.Enqueue(line);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }) { IsBackground = true }.Start();
        foreach (var line in mPending)
        {
            mWriter.WriteLine(line);
        }
        mPending.Clear();
    }

    void Update()
    {
        string line;
        while (mReceived.TryDequeue(out line))
        {
            Client.Instance.Receive(line);
        }
    }

    void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
        }
        if (mTcp != null)
        {
            mTcp.Close();
        }
    }

    /// <summary>
    /// Sends a command with its arguments; before the link is up it waits to be sent at connect.
    /// </summary>
    public static void WriteSocket(string command, params object[] args)
    {
        var writer = new JsonWriter();
        writer.WriteObjectStart();
        writer.WritePropertyName("cmd");
        writer.Write(command);
        writer.WritePropertyName("args");
        writer.WriteArrayStart();
        foreach (var arg in args)
        {
            JsonMapper.ToJson(arg, writer);
        }
        writer.WriteArrayEnd();
        writer.WriteObjectEnd();
        if (mInstance != null && mInstance.mWriter != null)
        {
            mInstance.mWriter.WriteLine(writer.ToString());
        }
        else
        {
            mPending.Add(writer.ToString());
        }
    }
}
