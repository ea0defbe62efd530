/*
 * Entry point that creates the game, runs its loop and disposes it on exit.
 */
namespace BefuddledBears
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (BefuddledBearsGame game = new BefuddledBearsGame())
            {
                game.Run();
            }
        }
    }
}
