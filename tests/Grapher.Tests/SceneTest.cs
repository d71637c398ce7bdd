/*
 * Base for scene tests: each instance owns a unique temporary data folder, builds the scene on it,
 * runs the host for a set time and deletes the folder on Dispose. The helpers turn scene paths
 * into objects, components, visibility, panel names and formula items, send text commands and
 * capture console output. Parallel runs are turned off for the assembly because the tests share
 * static state such as UIController.instance, PlayerPrefs and Console.Out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the example's scene on a data folder of its own and drives it with the example's commands.
/// </summary>
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// A new Guid per instance keeps each test's saved files apart.
    /// </summary>
    protected readonly string data = Path.Combine(Path.GetTempPath(), "grapher-" + Guid.NewGuid());

    public void Dispose()
    {
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }

    /// <summary>
    /// Scene.Build must come before Host.Run, so the host runs the scene that was just built.
    /// </summary>
    protected void Start(float seconds = 8)
    {
        Scene.Build(data);
        Host.Run(seconds);
    }

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands) Program.Command(command);
    }

    protected static GameObject Find(string path)
    {
        return Program.Find(path);
    }

    protected static T Get<T>(string path)
    {
        return Find(path).GetComponent<T>();
    }

    protected static bool Shown(string path)
    {
        return Find(path).activeInHierarchy;
    }

    protected static string Panel(int index = 1)
    {
        // Returns the name of the panel at position #index under Formulas, which Item and
        // DelOffset use as the panel's key.
        return Find("Canvas/Formulas/#" + index).name;
    }

    protected static FormulaItem Item(int index = 1)
    {
        return UIController.instance.formulaItem(Panel(index));
    }

    /// <summary>
    /// The points of the drawn lines of a panel's formula, as (x, y, value).
    /// </summary>
    protected static List<Vector3> Points(string panel)
    {
        List<Vector3> points = new List<Vector3>();
        Transform lines = Find("Plot/Lines/" + panel + "_lines").transform;
        for (int i = 0; i < lines.childCount; i++)
        {
            LineRenderer line = lines.GetChild(i).GetComponent<LineRenderer>();
            // Children with no LineRenderer add no points, and each point's y is stored with its
            // sign flipped.
            for (int p = 0; line != null && p < line.positionCount; p++)
                points.Add(new Vector3(line.GetPosition(p).x, -line.GetPosition(p).y, line.GetPosition(p).z));
        }
        return points;
    }

    protected static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        // The finally block restores the console even if the action throws.
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    protected void AcceptNotices()
    {
        // Taps Ok three times to get past up to three stacked warnings.
        Do("tap Canvas/Warning/Ok", "tap Canvas/Warning/Ok", "tap Canvas/Warning/Ok");
    }
}
