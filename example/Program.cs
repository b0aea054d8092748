using System;

/// <summary>Starts the game and reads the host's commands from standard input until quit.</summary>
public static class Program
{
    public static void Main()
    {
        Host.Start();
        string line;
        while (!Host.Quit && (line = Console.ReadLine()) != null)
        {
            try { Console.Write(Host.Execute(line)); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
    }
}
