// The start: Unity's part on a console, one command a line from standard input.
using System;
using Example;

Host.Start();
string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line.Length == 0 || line.StartsWith("#")) continue;
    if (Console.IsInputRedirected) Console.WriteLine("> " + line);
    string shown = Host.Run(line);
    if (shown.Length > 0) Console.WriteLine(shown);
    if (line == "quit") break;
}
Host.Stop();
