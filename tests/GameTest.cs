using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.Json;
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
    protected StringWriter Log = new StringWriter();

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
            if (type.TypeInitializer == null)
                continue;
            // Reflection runs a type initializer once only; a direct call runs it again.
            var rerun = new DynamicMethod("rerun", null, Type.EmptyTypes, type.Module, true);
            var il = rerun.GetILGenerator();
            il.Emit(OpCodes.Call, type.TypeInitializer);
            il.Emit(OpCodes.Ret);
            rerun.Invoke(null, null);
        }
    }

    protected void Start(string device = "device-1", string facebook = null, Action setup = null)
    {
        Assert.Empty(Engine.Errors);
        ResetStatics(typeof(Engine).Assembly);
        ResetStatics(typeof(GameManager).Assembly);
        UnityEngine.Random.InitState(1);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Environment.SetEnvironmentVariable("DEVICE_ID", device);
        Environment.SetEnvironmentVariable("FACEBOOK_ID", facebook);
        Environment.SetEnvironmentVariable("SCREEN", null);
        Console.SetError(Log);
        setup?.Invoke();
        Player = new Commands(Output);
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

    static FieldInfo FieldOf(object target, string name)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
                return f;
        throw new MissingFieldException(name);
    }

    protected static object Field(object target, string name) => FieldOf(target, name).GetValue(target);

    protected static void SetField(object target, string name, object value) => FieldOf(target, name).SetValue(target, value);

    protected JsonElement Cloud => JsonDocument.Parse(File.ReadAllText(Path.Combine(DataDir, "cloud.json"))).RootElement;

    /// <summary>The saved data of the cloud user with this username.</summary>
    protected UserData CloudData(string username)
    {
        var id = Cloud.GetProperty("Users").EnumerateArray().First(u => u.GetProperty("Username").GetString() == username).GetProperty("Id").GetString();
        var data = Cloud.GetProperty("Buckets").GetProperty("users/" + id + "/my_data")[0].GetProperty("Value").GetProperty("data").GetString();
        return JsonSerializer.Deserialize<UserData>(data, new JsonSerializerOptions { IncludeFields = true });
    }

    protected int Stars => Find<StarLord>("StarLord").StarsCount;

    /// <summary>Plays a round of some catches, loses, closes the ad offer and goes back to the
    /// menu.</summary>
    protected void PlayRound(int catches)
    {
        Run("click Play");
        for (int i = 0; i < catches; i++)
            Catch();
        Throw();
        Run("enter GameOver", "click WatchAdsMenu/Close", "click GameOverMenu/Menu", "wait 0.1");
    }

    protected static GameManager Game => Find<GameManager>("GameManager");

    /// <summary>A drag down from the screen's centre and a release.</summary>
    protected void Throw(int dx = 0) => Run("down 540 960", "move " + (540 + dx) + " 560", "up", "wait 0.1");

    /// <summary>A throw caught in the upper basket, through the perfection trigger for a normal
    /// catch, after a wall for a bounce.</summary>
    protected void Catch(bool perfect = true, bool bounce = false)
    {
        Throw();
        var upper = (Basket)Field(Game, "_secondBasket");
        if (bounce)
            Run("hit \"Left Wall\"");
        if (!perfect)
            Run("enter \"" + upper.name + "/Perfection\"");
        Run("hit \"" + upper.name + "/Net\"", "wait 0.3");
    }

    protected void WriteFacebookAccounts() => File.WriteAllText(Path.Combine(DataDir, "facebook.json"),
        "[{\"id\": \"1001\", \"name\": \"Ann\", \"friends\": [\"1002\"]}, {\"id\": \"1002\", \"name\": \"Bob\", \"friends\": [\"1001\"]}, {\"id\": \"1003\", \"name\": \"Cy\"}]");

    public void Dispose()
    {
        Directory.Delete(DataDir, true);
        Assert.Empty(Engine.Errors);
    }
}
