// Starts Program: `dotnet run --project example [-- seed]`, then one command a line: click X Y, press NAME, key NAME.
using System;
using UnityEngine;

// Without an argument the seed is the low 16 bits of the tick count, 0 to 65535; it is printed so
// that a run can be repeated.
int seed = args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount & 0xffff;
var game = new Game(seed);
bool quit = false;
Application.quitting += () => quit = true;
game.Frames();
Console.WriteLine("Program, seed " + seed + ". " + Game.Legend);
Console.Write(game.Screen());
for (string line; !quit && (line = Console.ReadLine()) != null;)
{
    // Splits off only the first word: click 3 4 gives click and 3 4, whose two numbers go to
    // Click; a doubled space yields an empty number and prints the usage line.
    string[] words = line.Trim().Split(' ', 2);
    string[] numbers = words.Length == 2 ? words[1].Split(' ') : new string[0];
    if (words[0] == "click" && numbers.Length == 2 && int.TryParse(numbers[0], out int x) && int.TryParse(numbers[1], out int y))
        game.Click(x, y);
    else if (words[0] == "press" && words.Length == 2)
    {
        if (!game.Press(words[1])) Console.WriteLine("No active button " + words[1]);
    }
    else if (words[0] == "key" && words.Length == 2)
        game.Key(words[1]);
    else
        Console.WriteLine("Commands: click X Y | press NAME | key NAME (key Cancel is Esc)");
    if (!quit) Console.Write(game.Screen());
}
