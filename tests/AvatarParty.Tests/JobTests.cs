using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AvatarParty.MainMenu;
using Xunit;

namespace AvatarParty.Tests
{
    public class JobTests
    {
        readonly GameHost host = GameHost.instance;

        [Fact]
        public void startShowsTheTitleScreen()
        {
            host.toTitle();
            Assert.Equal(1280, host.read(() => Game1.screenWidth));
        }

        [Fact]
        public void startOpensTheMainMenu()
        {
            host.toTitle();
            host.press(Buttons.Start);
            Assert.True(host.waitFor(() => GameHost.field<object>(typeof(TitleScreen), "currentState").ToString() == "MENU", 60));
        }
    }
}
