using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

// The base of the tests that play through the scene: each starts as a new run of the start would (fresh engine,
// fresh game statics, empty saved progress, the scene built and its first frames run) and keeps what was logged.
public abstract class SceneTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter log = new StringWriter();

    protected SceneTest() : this(null) { }

    // prefs: saved progress to start from, e.g. ("levelCount", 3) to have stages 1-3 open.
    protected SceneTest(params (string key, int value)[] prefs)
    {
        Console.SetOut(log);
        Restart(null, prefs ?? new (string, int)[0]);
    }

    // A second start of the program, as `--prefs FILE` begins it: fresh engine and game statics, the saved progress
    // read from FILE (then the given prefs set), the scene built and its first frames run.
    protected void Restart(string prefsFile, params (string key, int value)[] prefs)
    {
        Host.Reset();
        ResetGameStatics();
        PlayerPrefs.FilePath = prefsFile;
        foreach (var (key, value) in prefs)
            PlayerPrefs.SetInt(key, value);
        Scene.Build();
        Program.Frames(10);
    }

    // Runs the start's commands, one a line, and returns what `show` prints after them.
    protected string Play(params string[] commands)
    {
        foreach (string command in commands)
            Program.Execute(command);
        return Program.Show();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        if (Host.Exceptions.Count > 0)
            throw new Exception("the game threw:\n" + log, Host.Exceptions[0]);
    }

    static void ResetGameStatics()
    {
        if (initialStatics == null)
            initialStatics = ReadInitialStatics();
        // The ad plugin's video is one per process too.
        typeof(GoogleMobileAds.Api.RewardBasedVideoAd).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, null);
        foreach (var (field, initial) in initialStatics)
        {
            object value;
            if (initial == null || initial is string || field.FieldType.IsValueType)
                value = initial;
            else if (initial is Array array)
            {
                var lengths = new int[array.Rank];
                for (int d = 0; d < array.Rank; d++)
                    lengths[d] = array.GetLength(d);
                value = Array.CreateInstance(field.FieldType.GetElementType(), lengths);
            }
            else
                value = Activator.CreateInstance(field.FieldType);
            field.SetValue(null, value);
        }
    }

    static List<(FieldInfo, object)> initialStatics;

    /// <summary>The initial values of the game's static fields, read from a fresh copy of the game assembly (its
    /// own static initialisers run there; the engine stand-in is shared, so value types are the same).</summary>
    static List<(FieldInfo, object)> ReadInitialStatics()
    {
        const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic |
                                     BindingFlags.DeclaredOnly;
        var game = typeof(GameManager).Assembly;
        var context = new System.Runtime.Loader.AssemblyLoadContext("fresh game statics", true);
        var result = new List<(FieldInfo, object)>();
        try
        {
            var fresh = context.LoadFromAssemblyPath(game.Location);
            foreach (var type in game.GetTypes())
            {
                if (type.IsGenericTypeDefinition || type.IsEnum || type.Name.StartsWith("<") ||
                    type.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
                    continue;
                var freshType = fresh.GetType(type.FullName);
                foreach (var field in type.GetFields(statics))
                {
                    if (field.IsLiteral || field.IsInitOnly)
                        continue;
                    var freshField = freshType?.GetField(field.Name, statics);
                    object initial = freshField?.GetValue(null);
                    if (initial != null && field.FieldType.IsValueType && initial.GetType() != field.FieldType)
                        initial = Activator.CreateInstance(field.FieldType);
                    result.Add((field, initial));
                }
            }
        }
        finally
        {
            context.Unload();
        }
        return result;
    }
}
