// Starts the game as the start does, in a fresh data folder, and drives it with the start's commands.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play : IDisposable
{
    public readonly string Folder;
    public Driver Driver;

    /// <summary>Starts the game on a new data folder holding the given saved ints ("key=value").</summary>
    public Play(params string[] savedInts)
    {
        Folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        File.WriteAllLines(Path.Combine(Folder, "PlayerPrefs.txt"), savedInts.Select(p => "i\t" + p.Replace("=", "\t")));
        Start();
    }

    /// <summary>A player who has played before: the main menu shows at start.</summary>
    public static Play Returning(params string[] savedInts) { return new Play(savedInts.Concat(new[] { "isMustShowFirstSessionAnim=0" }).ToArray()); }

    /// <summary>Starts (or restarts) the game on this data folder, as a new process would.</summary>
    public void Start()
    {
        ResetStatics();
        Debug.Errors.Clear();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Driver = Driver.Start(Folder);
        Host.Wait(3);
    }

    /// <summary>Quits (the game saves) and starts again on the same folder.</summary>
    public void Restart()
    {
        Driver.Quit();
        Start();
    }

    static System.Collections.Generic.Dictionary<FieldInfo, object> initial;

    // A new process starts with every static at its initial value: the values are read once, before
    // the game first runs, and put back (collections as fresh copies) before each start.
    static void ResetStatics()
    {
        if (initial == null)
        {
            initial = new System.Collections.Generic.Dictionary<FieldInfo, object>();
            foreach (Assembly a in new[] { typeof(RuntimeGDK).Assembly, typeof(UILabel).Assembly, typeof(PlayerPrefsX).Assembly })
                foreach (Type t in a.GetTypes())
                    if (!t.IsGenericTypeDefinition)
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (!f.IsLiteral && !f.IsInitOnly) initial[f] = Copy(f.GetValue(null));
        }
        foreach (var pair in initial) pair.Key.SetValue(null, Copy(pair.Value));
    }

    static object Copy(object v)
    {
        if (v is Array) return ((Array)v).Clone();
        if (v is System.Collections.IList || v is System.Collections.IDictionary)
        {
            object c = Activator.CreateInstance(v.GetType());
            if (v is System.Collections.IList) foreach (object o in (System.Collections.IList)v) ((System.Collections.IList)c).Add(o);
            else foreach (System.Collections.DictionaryEntry e in (System.Collections.IDictionary)v) ((System.Collections.IDictionary)c).Add(e.Key, e.Value);
            return c;
        }
        return v;
    }

    public string Run(params string[] commands) { return string.Concat(commands.Select(Driver.Run)); }
    public string Show() { return Driver.Show(); }
    public static GameObject Find(string name) { return Driver.Find(name); }
    public static T Get<T>(string name) where T : Component { return Driver.Find(name).GetComponent<T>(); }

    /// <summary>Errors and exceptions the game logged.</summary>
    public static string Errors { get { return string.Join("\n", Debug.Errors); } }

    public void Dispose()
    {
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}
