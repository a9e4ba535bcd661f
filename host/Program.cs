// The start: runs the game as the phone would and reads the player's commands from standard input,
// printing what the screen shows after each one.
//   click NAME[#N] | back | swipe X1 Y1 X2 Y2 ... | wait SECONDS | quit
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Host
{
    static class Program
    {
        static int Main()
        {
            // The local web server starts ahead of the game only when StubSettings.On reports
            // STUB_WEB_SERVER_RUN on.
            if (StubSettings.On("STUB_WEB_SERVER_RUN", true)) LocalWebServer.Start();
            Game.Start();
            Console.Write(Game.Screen());
            string line;
            // Reading stops at end of input, where ReadLine gives null, and Main then returns 0
            // just as quit does.
            while ((line = Console.ReadLine()) != null)
            {
                // Empty entries are removed, so a blank or all-space line yields no words and is
                // skipped with no echo and no screen.
                string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                Console.WriteLine("> " + line.Trim());
                switch (words[0])
                {
                    case "quit":
                        return 0;
                    case "click":
                        // Substring(6) drops the six characters of "click " from the trimmed line,
                        // so the rest reaches Game.Click whole, inner spaces and any #N suffix
                        // included.
                        if (!Game.Click(line.Trim().Substring(6).Trim())) Console.WriteLine("no such button");
                        break;
                    case "back":
                        Game.Back();
                        break;
                    case "wait":
                        Game.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                        break;
                    case "swipe":
                        List<Vector2> points = new List<Vector2>();
                        // Numbers are taken in pairs from words[1] on, and an odd one left at the
                        // end is dropped: "swipe 0 0 5 5 9" gives two points.
                        for (int i = 1; i + 1 < words.Length; i += 2)
                            points.Add(new Vector2(float.Parse(words[i], CultureInfo.InvariantCulture), float.Parse(words[i + 1], CultureInfo.InvariantCulture)));
                        if (points.Count >= 2) Game.Swipe(points);
                        else Console.WriteLine("swipe needs two points or more");
                        break;
                    default:
                        Console.WriteLine("commands: click NAME[#N], back, swipe X1 Y1 X2 Y2 ..., wait SECONDS, quit");
                        // The continue skips the screen print below, so an unknown command shows
                        // only this help line.
                        continue;
                }
                Console.Write(Game.Screen());
            }
            return 0;
        }
    }
}
