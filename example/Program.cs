using System;
using System.IO;
using Example;
using UnityEngine;

// The example host: does the engine's part for the game's scripts. It loads the scenes, runs the
// stand-in's frame loop and passes on the typed commands, a line each, until the input ends or
// the game quits.
var map = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "level.txt");
var host = new Host(File.ReadAllLines(map));
string line;
while (!Application.QuitCalled && (line = Console.ReadLine()) != null)
{
    Console.Write(host.Run(line));
}
