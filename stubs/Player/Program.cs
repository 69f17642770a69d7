// Stand-in for the Unity player executable: points the game at a server and a data folder, registers the
// build's scenes, loads scene 0 and runs 30 frames a second, running the commands typed on standard input
// between frames (see Commands). Ends on "quit" or at the end of input.
using System.Collections.Concurrent;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--server") GameConstants.SERVER_URL = args[++i];
            else if (args[i] == "--data") EngineHost.DataPath = Path.GetFullPath(args[++i]);
        }
        Directory.CreateDirectory(EngineHost.DataPath);
        Scenes.Register();
        var input = new BlockingCollection<string>();
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) input.Add(line);
            input.CompleteAdding();
        }) { IsBackground = true }.Start();
        SceneManager.LoadScene(0);
        while (true)
        {
            Commands.Frame();
            while (input.TryTake(out var line))
            {
                if (line.Trim() == "quit") return;
                string output = Commands.Execute(line);
                if (output != "") Console.WriteLine(output);
            }
            if (input.IsCompleted) return;
        }
    }
}
