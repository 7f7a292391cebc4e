// The start: starts the server stand-in at the address that SECTOR_SERVER names, loads the scene, and
// reads commands from standard input, one a line, printing what the screen shows after each.
using System;
using UnityEngine;

string server = Environment.GetEnvironmentVariable("SECTOR_SERVER");
if (!string.IsNullOrEmpty(server))
{
	StubServer.Start(server);
}
using Scene scene = new Scene();
scene.Settle();
Console.WriteLine(scene.Screen());
string line;
while (!Application.quit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
{
	try
	{
		scene.Run(line);
	}
	catch (Exception e)
	{
		Console.WriteLine(e.Message);
	}
	Console.WriteLine(scene.Screen());
}
