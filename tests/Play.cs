using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>Plays the game through the example's host, the way `dotnet run --project example` does.</summary>
public static class Play
{
    public const int EasyX = 229, EasyY = 533, MediumX = 381, MediumY = 622, HardX = 307, HardY = 755;
    public const int ScoreY = 39, TargetY = 44, FormulaY = 164;

    public static Host AtTitle()
    {
        Host host = new Host();
        host.Wait(7);
        return host;
    }

    public static Host Game(int x, int y)
    {
        Host host = AtTitle();
        host.Click(x, y);
        host.Wait(2);
        return host;
    }

    /// <summary>The numbers and operators shown on the grid.</summary>
    public static List<(string Text, int X, int Y)> Cells(Host host)
    {
        return host.Texts().Where(t => t.Y > 250).ToList();
    }

    public static string Text(Host host, int y)
    {
        return host.Texts().Where(t => t.Y == y).Select(t => t.Text).SingleOrDefault();
    }

    /// <summary>What the action writes to the log (Util.Log and Debug.Log print to standard output).</summary>
    public static string Log(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }
}
