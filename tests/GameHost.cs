using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Starts the host as the README does, with both mod folders loaded through its own loader,
/// types the lines as a player would, and returns what it printed.
/// </summary>
static class Game
{
    static readonly string Root = FindRoot(AppContext.BaseDirectory);

    static string FindRoot(string dir) =>
        File.Exists(Path.Combine(dir, "DamageNumbersMods.slnx")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));

    public static string Play(params string[] lines)
    {
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            UseShellExecute = false, WorkingDirectory = Root,
        };
        foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "001_DamageNumbersMod", "002_part" })
            start.ArgumentList.Add(arg);
        using var process = Process.Start(start);
        var errors = process.StandardError.ReadToEndAsync();
        foreach (var line in lines) process.StandardInput.WriteLine(line);
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.Equal("", errors.Result);
        return output;
    }

    /// <summary>What the last `screen` printed.</summary>
    public static string LastScreen(string output) => output.Substring(output.LastIndexOf("--- screen ---", StringComparison.Ordinal));

    /// <summary>The HUD lines of the last `screen`, without their rich-text tags; empty when the HUD is hidden.</summary>
    public static string[] Hud(string output) => LastScreen(output).Split('\n')
        .SkipWhile(l => !l.StartsWith("HUD at")).Skip(1).TakeWhile(l => l.StartsWith("  "))
        .Select(l => Regex.Replace(l, "<[^>]+>", "").Trim()).ToArray();
}
