// Console entry point: starts the host, then plays one command per line of standard input.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Host.Start(Array.IndexOf(args, "--editor") >= 0);
        string line;
        while (!Host.Done && !Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            Console.Write(Host.Run(line));
        }
    }
}
