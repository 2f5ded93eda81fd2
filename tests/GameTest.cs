using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the player in this process. Each Start is a new run of the program on one device: the
/// static state of the game and the engine is set back as a new process has it, while
/// GAME_DATA_DIR (the devices' prefs, the cloud, the Facebook accounts) lives on for the whole
/// test.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Directory.CreateTempSubdirectory("game-test").FullName;
    protected Commands Player;
    protected StringWriter Output = new StringWriter();

    static void ResetStatics(Assembly assembly)
    {
        foreach (var type in assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
        {
            var fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsLiteral && !f.IsInitOnly).ToList();
            if (fields.Count == 0)
                continue;
            foreach (var f in fields)
                f.SetValue(null, null);
            type.TypeInitializer?.Invoke(null, null);
        }
    }

    protected void Start(string device = "device-1", string facebook = null, bool toGame = true)
    {
        ResetStatics(typeof(Engine).Assembly);
        ResetStatics(typeof(GameManager).Assembly);
        UnityEngine.Random.InitState(1);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Environment.SetEnvironmentVariable("DEVICE_ID", device);
        Environment.SetEnvironmentVariable("FACEBOOK_ID", facebook);
        Player = new Commands(Output);
        if (toGame)
            Run("wait 3.5");
    }

    protected string Run(params string[] lines)
    {
        var before = Output.ToString().Length;
        foreach (var line in lines)
            Player.Run(line);
        return Output.ToString().Substring(before);
    }

    protected static GameObject Find(string name) => Commands.Find(name);

    protected static T Find<T>(string name) => Commands.Find(name).GetComponent<T>();

    protected static object Field(object target, string name)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
                return f.GetValue(target);
        throw new MissingFieldException(name);
    }

    protected static GameManager Game => Find<GameManager>("GameManager");

    /// <summary>Plays from the menu and throws with a drag of the given length in pixels.</summary>
    protected void Throw(int drag = 400) => Run("down 540 960", "move 540 " + (960 - drag), "up", "wait 0.1");

    public void Dispose()
    {
        Directory.Delete(DataDir, true);
        Assert.Empty(Engine.Errors);
    }
}
