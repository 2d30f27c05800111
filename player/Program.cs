// The start: does what Unity does for a player. It sets the data folder, loads scene 0, runs frames
// and turns typed commands (from stdin, or a file) into input, printing what the player sees.
using System;
using System.IO;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: player <data folder> [--offline] [commands file]");
            return 2;
        }
        string file = null;
        foreach (string a in args[1..])
        {
            if (a == "--offline") Application.internetReachability = NetworkReachability.NotReachable;
            else file = a;
        }
        if (Array.IndexOf(args, "--offline") < 0) Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        TextReader input = file == null ? Console.In : new StreamReader(file);
        Driver driver = Driver.Start(args[0]);
        Host.Wait(3);
        int urls = 0;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                Console.Write(driver.Run(line));
            }
            catch (ArgumentException e)
            {
                Console.WriteLine(e.Message);
            }
            for (; urls < Application.OpenedURLs.Count; urls++) Console.WriteLine("[open] " + Application.OpenedURLs[urls]);
            if (line.Trim() == "quit") return 0;
            if (Host.QuitRequested)
            {
                Console.WriteLine("[the game quit]");
                Host.Quit();
                return 0;
            }
        }
        return 0;
    }
}
