using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's game as a player does: typed commands, held keys and frames, reading the
/// screen, the printed lines and the scene's objects.
/// </summary>
static class Play
{
    static StringWriter printed;

    public static scr_gameManager Manager
    {
        get { return GameObject.FindWithTag("GameController").GetComponent<scr_gameManager>(); }
    }

    public static scr_audioManager Audio
    {
        get { return GameObject.FindWithTag("GameController").GetComponent<scr_audioManager>(); }
    }

    public static SoupSystem Soups
    {
        get { return GameObject.FindWithTag("soupGen").GetComponent<SoupSystem>(); }
    }

    /// <summary>
    /// Starts a new game, repeatable by its seed; gives what it printed and the screen.
    /// </summary>
    public static string Begin(int seed = 1)
    {
        UnityEngine.Random.InitState(seed);
        ClearSaved();
        printed = new StringWriter();
        Console.SetOut(printed);
        Game.Start();
        return Printed() + Game.Display();
    }

    /// <summary>
    /// Runs the commands; gives the lines printed meanwhile and the screen after them.
    /// </summary>
    public static string Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            string answer = Game.Run(command);
            if (answer != null)
            {
                Console.WriteLine(answer);
            }
        }
        return Printed() + Game.Display();
    }

    public static string[] Lines(string shown)
    {
        return shown.Split(Environment.NewLine);
    }

    /// <summary>
    /// The screen's first line: the view and its camera rect.
    /// </summary>
    public static string View(string shown)
    {
        return Lines(shown).Last(l => l.StartsWith("view "));
    }

    static string Printed()
    {
        string text = printed.ToString();
        printed.GetStringBuilder().Clear();
        return text;
    }

    /// <summary>
    /// From a new game to the start of the round on view 3.
    /// </summary>
    public static string StartRound(int seed = 1)
    {
        Begin(seed);
        return Do("wait 4", "click initSwitchCam 3", "wait 1", "click initTranscoder", "wait 6", "hold UpArrow 0.1", "wait 6");
    }

    /// <summary>
    /// The line's height offset points past the cursor's (before it, where negative).
    /// </summary>
    public static float Height(int offset)
    {
        Transform cursor = GameObject.FindWithTag("Player").transform;
        LineRenderer line = Manager.decoderScript.GetComponent<LineRenderer>();
        int atCursor = Enumerable.Range(0, line.numPositions).First(i => Math.Abs(line.GetPosition(i).x - cursor.localPosition.x) < 0.4f);
        return line.GetPosition(atCursor + offset).y;
    }

    public static void WaitForSpike()
    {
        for (int i = 0; i < 400 && Height(-1) == 0; i++)
        {
            Do("wait 0.05");
        }
    }

    /// <summary>
    /// Holds UpArrow or DownArrow to keep the cursor on the line's height where the line meets
    /// it, frame by frame, until done or 100 s have passed.
    /// </summary>
    public static string Track(Func<bool> done)
    {
        Transform cursor = GameObject.FindWithTag("Player").transform;
        KeyCode held = KeyCode.Escape;
        for (int frame = 0; frame < 6000 && !done(); frame++)
        {
            float target = Height(0) != 0 ? Height(0) : Height(-1);
            KeyCode wanted = target == 0 ? KeyCode.Escape : target > cursor.localPosition.y ? KeyCode.UpArrow : KeyCode.DownArrow;
            if (wanted != held)
            {
                Input.LetGo(held);
                if (wanted != KeyCode.Escape)
                {
                    Input.Hold(wanted);
                }
                held = wanted;
            }
            Engine.RunFrame();
        }
        Input.LetGo(held);
        return Printed() + Game.Display();
    }

    public static string WinRound()
    {
        return Track(() => Manager.isFinished);
    }

    /// <summary>
    /// A won round, then view 4 with the first dish.
    /// </summary>
    public static string WinGame(int seed = 1)
    {
        StartRound(seed);
        WinRound();
        return Do("wait 23", "click initSwitchCam 4", "wait 1");
    }

    /// <summary>
    /// The shown dish's parts, read from the objects under soupRoot: base_, container_, utensil_,
    /// then the ingredients.
    /// </summary>
    public static string[] Dish()
    {
        return Parts().Select(p => p.name.Replace("(Clone)", "")).ToArray();
    }

    public static Transform[] Parts()
    {
        return Soups.soupRoot.transform.Cast<Transform>().ToArray();
    }

    /// <summary>
    /// Judges the 20 dishes one by one as isSoup says; gives what each judgement printed and
    /// the screen after it.
    /// </summary>
    public static List<string> Judge(Func<string[], bool> isSoup)
    {
        List<string> shown = new List<string>();
        for (int i = 0; i < 20; i++)
        {
            shown.Add(Do("click InitSoupClassification " + isSoup(Dish()), "wait 1.3"));
        }
        return shown;
    }

    /// <summary>
    /// A dish's two ingredient slots, Empty where it holds fewer.
    /// </summary>
    public static List<HLP.ingredientProps> Ingredients(string[] dish)
    {
        List<HLP.ingredientProps> slots = dish.Skip(3).Select(p => Enum.Parse<HLP.ingredientProps>(p.Substring(4, p.Length - 6))).ToList();
        while (slots.Count < 2)
        {
            slots.Add(HLP.ingredientProps.Empty);
        }
        return slots;
    }

    /// <summary>
    /// Removes what was saved in Application.dataPath before.
    /// </summary>
    public static void ClearSaved()
    {
        foreach (string file in Directory.GetFiles(Application.dataPath))
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// The one file of that name saved in Application.dataPath, read and removed.
    /// </summary>
    public static string[] TakeSaved(string name)
    {
        string file = Directory.GetFiles(Application.dataPath, "*__" + name).Single();
        string[] lines = File.ReadAllLines(file);
        File.Delete(file);
        return lines;
    }
}
