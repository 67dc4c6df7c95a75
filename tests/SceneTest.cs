using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using TMPro;
using TorbeLor;
using UnityEngine;

// The game as example/ plays it: the scene built from GameScene.txt, commands through Program.Execute, and the
// server stand-in started once for the run in this process. Each test logs in as a new guest, so the server's
// state for that user is its own.
public abstract class SceneTest : WorldTest, IDisposable
{
    /// <summary>
    /// Lazy starts the server once per process, on first use by StartGame or ServerSave.
    /// </summary>
    static readonly Lazy<Type> server = new Lazy<Type>(StartServer);
    static int iPort;

    protected SceneTest()
    {
        CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
    }

    // a save still in flight finishes, so the next test's saves are not held back
    public new void Dispose()
    {
        // Waits at most 2 s of game time, which is 60 frames.
        Until(() => SvConnectManager.DataSavingCount <= 0, 2f);
        base.Dispose();
    }

    // a port nothing listens on
    protected static int FreePort()
    {
        // Port 0 lets the system pick a free port. The listener is stopped so the server can bind
        // that port.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int iport = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        return iport;
    }

    static Type StartServer()
    {
        iPort = FreePort();
        Assembly asm = Assembly.Load("GameServer");
        // The server runs on a background thread so its entry point cannot keep the test process
        // alive. Its only argument is the port.
        new Thread(() => asm.EntryPoint.Invoke(null, new object[] { new[] { iPort.ToString() } })) { IsBackground = true }.Start();
        // Makes up to 300 tries 50 ms apart, about 15 s, until a connection is accepted.
        for (int i = 0; i < 300; i++)
        {
            try { new TcpClient("localhost", iPort).Dispose(); break; }
            catch (SocketException) { Thread.Sleep(50); }
        }
        return asm.GetType("GameServer");
    }

    // the scene started (one second of play, as example/commands.txt begins), logged in as a new guest or as struser
    protected static void StartGame(Action beforeplay = null, string struser = null)
    {
        // Starting the server first sets iPort, which the URL below needs.
        _ = server.Value;
        PlayerPrefs.SetString("serverurl", "http://localhost:" + iPort + "/");
        SingleMgr.Instance.ResetAll();
        Scene.Build(Path.Combine(AppContext.BaseDirectory, "GameScene.txt"));
        Do("wait 0.034");
        beforeplay?.Invoke();
        Do("wait 1");
        // Each call uses a fresh user name unless struser is given, so a test finds no state left
        // by an earlier one.
        SingleMgr.AuthResult(SingleMgr.eLoginType.AUTH_GUEST, SingleMgr.eLoginType.LOGIN_SUCC, "token", struser ?? "test-" + Guid.NewGuid());
    }

    // play data as a previous session left it
    protected static void SavePlay(Action change)
    {
        DataHandler.InitLocalData();
        change();
        DataHandler.SaveData();
    }

    protected static void Do(params string[] lines)
    {
        foreach (string line in lines) Program.Execute(line);
    }

    // frames of 1/30 s until the condition holds, at most fsec seconds of game time
    protected static bool Until(Func<bool> bdone, float fsec = 60f)
    {
        // With fsec 60 this allows 1800 frames. The condition is checked once more after the loop,
        // so a timeout returns false.
        for (int i = 0; i < fsec * 30f && !bdone(); i++) PlayerLoop.Frame(1f / 30f);
        return bdone();
    }

    protected static Transform Obj(string path)
    {
        // Only the first '/' splits the path. "GameUIMgr/Main/bottom" finds root GameUIMgr, then
        // "Main/bottom" below it. The r test skips destroyed roots.
        string[] parts = path.Split('/', 2);
        Transform root = Scene.Roots.First(r => r && r.name == parts[0]).transform;
        return parts.Length > 1 ? root.Find(parts[1]) : root;
    }

    protected static string Text(string path) { return Obj(path).GetComponent<TextMeshProUGUI>().text; }

    protected static bool Active(string path) { return Obj(path).gameObject.activeInHierarchy; }

    protected static bool Shown(string path) { return Obj(path).GetComponent<Canvas>().enabled; }

    // what the server keeps for the user logged in: the last save it was sent
    protected static nSaveData ServerSave()
    {
        IDictionary users = (IDictionary)server.Value.GetField("dicUsers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        // The IDictionary indexer yields null for a user not in the table.
        object user = users[SingleMgr.UserID];
        return user == null ? null : (nSaveData)user.GetType().GetField("save").GetValue(user);
    }
}
