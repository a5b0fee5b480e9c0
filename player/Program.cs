/*
 * The start: runs the player on the commands read from standard input (one a line).
 * Usage: dotnet run --project player [-- DATA_FOLDER]; the data folder is Application.persistentDataPath.
 */
using System;
using System.IO;

public static class Program
{
    public static void Main(string[] args)
    {
        string dataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "arviewer-data");
        new Player(Console.Out, Path.GetFullPath(dataPath)).Run(Console.In);
    }
}
