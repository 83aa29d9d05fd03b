// The start: loads the scene, runs its frames and turns typed commands into the player's taps,
// printing what the screen shows after each.
using System;
using System.Globalization;
using System.Linq;
using Example;

Scene scene = Scene.Load();
scene.Run(0.02f);
Console.WriteLine(scene.Screen());
string line;
while ((line = Console.ReadLine()) != null) {
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    float seconds = 0;
    bool timed = words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0;
    string said = "";
    switch (words.FirstOrDefault()) {
        case "fire" when timed:
            scene.Fire(seconds);
            break;
        case "wait" when timed:
            scene.Run(seconds);
            break;
        case "thunder" or "restart" or "next":
            said = scene.Press(words[0]) ? "" : words[0] + " is not shown | ";
            break;
        default:
            Console.WriteLine("commands: fire S (hold fire S seconds), wait S, thunder, restart, next");
            continue;
    }
    Console.WriteLine(said + scene.Screen());
}
