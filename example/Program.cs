// The start: builds the scene, lets it load for a moment, then reads one command a line and shows the
// game after each: start (the start button), tap (a tap on the screen), run S (S seconds of game time).
using System;
using System.Globalization;

Scene.Build();
Scene.Run(0.2f);
Console.WriteLine(Scene.Describe());
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words is ["start"]) Scene.ClickStart();
    else if (words is ["tap"]) Scene.Tap();
    else if (words is ["run", var s] && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) && seconds >= 0) Scene.Run(seconds);
    else
    {
        Console.WriteLine($"can't read '{line}': start, tap or run S");
        continue;
    }
    Console.WriteLine(Scene.Describe());
}
