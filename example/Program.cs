// The start's entry point: `dotnet run --project example` reads commands from standard input,
// `dotnet run --project example -- FILE` from a file; prints the first screen, then what each
// command changed. `quit` (or the game quitting) ends it. Not part of the game.
using System;
using System.IO;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        // Echo the commands when they don't come from a terminal, so the output reads as a session.
        bool echo = args.Length > 0 || Console.IsInputRedirected;
        Host.Start();
        Console.Write(Host.Show());
        Console.Write(Host.Started());
        while (!StandIn.QuitCalled)
        {
            if (!echo)
                Console.Write("> ");
            string line = input.ReadLine();
            if (line == null)
                break;
            if (echo)
                Console.WriteLine("> " + line);
            if (line.Trim() == "quit")
                break;
            Console.Write(Host.Run(line));
        }
    }
}
