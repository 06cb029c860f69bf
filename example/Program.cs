using System;

namespace WhoIs.Example
{
    /// <summary>
    /// Starts the game and plays the input events read from standard input, one a line:
    /// click NAME, type NAME TEXT, select NAME INDEX, key NAME, wait SECONDS, show, quit.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var game = new Game();
            game.Start();
            string line;
            while ((line = Console.ReadLine()) != null && game.Run(line))
            {
            }
            if (game.quit)
                Console.WriteLine("(the game quit)");
        }
    }
}
