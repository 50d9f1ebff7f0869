// The start of the game with the controller stand-in: as Program.Main, with the virtual controllers added.
namespace AvatarParty.Controllers
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (Game1 game = new Game1())
            {
                game.Components.Add(new VirtualControllers(game));
                game.Run();
            }
        }
    }
}
