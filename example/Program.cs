// The player's start: `Player SCREEN` builds that screen and runs frames while it reads typed commands,
// one a line, from standard input; the end of the input quits.
using System;
using System.Collections.Concurrent;
using System.Threading;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.WriteLine("Usage: Player SCREEN (People, Disallow, Domdetailerdetails, Neverbouncedetails, Zerobouncedetails, Zerobouncetest, Voilanorberttest, PleaseW, TestScraping)");
            return 2;
        }
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.Add("quit");
        }) { IsBackground = true }.Start();

        Stage stage = Stage.Load(args[0]);
        while (true)
        {
            stage.Frame();
            if (lines.TryTake(out string command, 20))
            {
                Console.WriteLine("> " + command);
                try
                {
                    if (!stage.Execute(command, out stage))
                    {
                        return 0;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Command failed: " + e.Message);
                }
            }
        }
    }
}
