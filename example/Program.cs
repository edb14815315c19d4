// The example host: does Unity's part for the game in src/ and reads commands from standard input.
//   dotnet run --project example [-- --level N] [--data DIR] < example/walkthrough.txt
// Each command is echoed as "> command"; lines starting with '#' are echoed as comments.
using System;
using System.Globalization;

public static class Program
{
    public static int Main(string[] args)
    {
        int level = 0;
        string data = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--level" && i + 1 < args.Length)
                level = int.Parse(args[++i], CultureInfo.InvariantCulture);
            else if (args[i] == "--data" && i + 1 < args.Length)
                data = args[++i];
            else
            {
                Console.Error.WriteLine("usage: example [--level N] [--data DIR] < commands");
                return 2;
            }
        }

        Game.Setup(data);
        Game.Start(level);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0)
                continue;
            Console.WriteLine(line.StartsWith("#") ? line : "> " + line);
            try
            {
                Console.Write(Game.Run(line));
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }

        Game.End();
        if (UnityEngine.Host.exceptions.Count > 0)
            Console.Error.WriteLine(UnityEngine.Host.exceptions.Count + " exception(s) in the game's scripts, logged above");
        return 0;
    }
}
