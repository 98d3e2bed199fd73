/*
 * Loads the scene and runs one frame so Start and Update have run, then prints the screen. It then
 * reads commands from standard input, printing the screen after each, until quit or the end of
 * input.
 */
using System;

// Starts the game: loads the zombie scene, then plays one typed command a line.
public static class Program
{
    public static void Main()
    {
        ZombieScene.Load();
        UnityEngine.Engine.Frame();
        Console.WriteLine(Player.Describe());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
            {
                continue;
            }
            if (!Player.Run(line))
            {
                // Any line Run rejects prints this usage, and the loop goes on.
                Console.WriteLine("commands: tap X Y | slash X1 Y1 X2 Y2 | pinch X Y FROM TO | shake | wait SECONDS | pause | resume | quit");
                continue;
            }
            if (line.Trim() == "quit")
            {
                return;
            }
            Console.WriteLine(Player.Describe());
        }
        // At end of input the scripts still receive OnApplicationQuit.
        Player.Run("quit");
    }
}
