// The program's start: builds the scene, then runs one typed command a line until the input ends.
using System;

public static class Program
{
    public static void Main()
    {
        Scene scene = new Scene();
        Console.WriteLine("commands: host, join, seat N, hold KEY, release KEY, press KEY, click N, move X Y, look X Y, jump V, frames N, show");
        string line;
        while ((line = Console.ReadLine()) != null)
            scene.Run(line);
    }
}
