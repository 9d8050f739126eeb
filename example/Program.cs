using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// The host: builds the scene, runs frames at about 60 a second until Application.Quit, reads one
/// user action a line from standard input and prints the status line when it changes.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Application.persistentDataPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Visualizer");
        Directory.CreateDirectory(Application.persistentDataPath);

        ExampleScene scene = ExampleScene.Build();
        scene.Activate();

        // Lines are read on their own thread so frames keep running; the end of input is `exit`.
        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Enqueue(line);
            lines.Enqueue("exit");
        });
        reader.IsBackground = true;
        reader.Start();

        const double frameTime = 1.0 / 60;
        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        string status = "";
        while (true)
        {
            // A drag or a wheel turn plays out before the next line is taken.
            string next;
            while (!scene.Busy && lines.TryDequeue(out next))
            {
                string output = scene.Handle(next);
                if (!string.IsNullOrEmpty(output))
                    Console.WriteLine(output);
            }

            double now = clock.Elapsed.TotalSeconds;
            scene.Frame((float)(now - last));
            last = now;
            if (!Host.Running)
                break;

            string text = scene.GameManager.StatusText;
            if (!string.IsNullOrEmpty(text) && text != status)
                Console.WriteLine(status = text);

            double wait = last + frameTime - clock.Elapsed.TotalSeconds;
            if (wait > 0)
                Thread.Sleep(TimeSpan.FromSeconds(wait));
        }
    }
}
