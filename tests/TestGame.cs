using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Purchasing;
using UnityStandIn;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the scene that example/ builds with nothing left from another test: no object, no static
/// of the game's scripts, no PlayerPrefs, and an API server stand-in of its own on a free port.
/// </summary>
public sealed class TestGame : IDisposable
{
    public readonly StringWriter Log = new StringWriter();
    public readonly int Port = FreePort();
    public ApiServer Server;
    private readonly string _prefsPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

    public TestGame(bool inIsServerUp = true, string inMinVer = "1.0.0", bool inIsSettled = true)
    {
        Environment.SetEnvironmentVariable("GAME_API_URL", "http://127.0.0.1:" + Port + "/");
        StandInStore.IsPaid = false;
        if (inIsServerUp) StartServer(inMinVer);
        Restart(inIsSettled);
    }

    public void StartServer(string inMinVer = "1.0.0")
    {
        Server = new ApiServer(Port) { MinVer = inMinVer };
        Server.Start();
    }

    /// <summary>A new start of the game, as after quitting: only PlayerPrefs and the server stay.</summary>
    public void Restart(bool inIsSettled = true)
    {
        Engine.Reset();
        foreach (Type type in typeof(GameData).Assembly.GetTypes())
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            }
        }
        Engine.Output = TextWriter.Null;
        Engine.LogOutput = Log;
        Engine.PlayerPrefsPath = _prefsPath;
        Scene.Build();
        if (inIsSettled) Engine.RunUntilSettled();
    }

    public static string Screen
    {
        get { return Engine.Screen; }
    }

    public static T Find<T>() where T : UnityEngine.Component
    {
        return Engine.FindObjectOfType<T>();
    }

    public static void Type(params string[] inLines)
    {
        foreach (string line in inLines)
        {
            Engine.Type(line);
        }
    }

    /// <summary>Makes a call of the game's API and waits for the answer that it hands its handler.</summary>
    public static JObject Call(Action<NetworkHelper.ResponseHandler> inCall)
    {
        JObject answer = null;
        inCall(delegate (JObject inResponse) { answer = inResponse; });
        Engine.RunUntilSettled();
        return answer;
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        Engine.Reset();
        if (Server != null) Server.Stop();
        File.Delete(_prefsPath);
    }
}
