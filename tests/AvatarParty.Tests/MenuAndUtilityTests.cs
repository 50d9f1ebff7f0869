using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using AvatarParty.MainMenu;
using AvatarParty.Misc;
using Xunit;

namespace AvatarParty.Tests
{
    public class MenuAndUtilityTests
    {
        readonly GameHost host = GameHost.instance;

        [Fact]
        public void menuWrapsAroundAndSelectsTheHighlightedItem()
        {
            host.toTitle();
            try
            {
                host.press(Buttons.Start);
                // The menu object is fetched once, and its getSelected is then called on the
                // game's thread after each press.
                MenuObject menu = host.read(() => TitleScreen.menus[TitleScreen.MENUMain]);
                Assert.True(host.waitFor(() => GameHost.menuReady(menu), 200));
                Assert.Equal("play", host.read(menu.getSelected));
                host.press(Buttons.DPadUp);
                // Up from the first item wraps to the last, and Down from the last wraps back.
                Assert.Equal("exit", host.read(menu.getSelected));
                host.press(Buttons.DPadDown);
                Assert.Equal("play", host.read(menu.getSelected));
                host.press(Buttons.DPadUp);
                host.press(Buttons.A);
                // A on "exit" opens the quit ad.
                Assert.Equal("QUIT_AD", GameHost.state(typeof(TitleScreen)));
            }
            finally
            {
                host.toTitle();
            }
        }

        // Buy Now's checks for a signed in gamer: each failed check is reported; past them the marketplace opens and buys nothing.
        [Theory]
        [InlineData(false, false, "You are not connected to Xbox LIVE.")]
        [InlineData(true, false, "Your gamertag is not allowed to purchase content.")]
        [InlineData(true, true, "Guide: marketplace for One")]
        public void buyNowChecksTheGamerBeforeTheMarketplace(bool signedInToLive, bool allowPurchase, string shown)
        {
            TextWriter console = Console.Out;
            StringWriter guide = new StringWriter();
            try
            {
                Console.SetOut(guide);
                host.run(() =>
                {
                    // Signs controller one in with the case's LIVE and purchase rights and gives
                    // it a fresh button handler before the purchaser starts over.
                    SignedInGamer.SignIn(PlayerIndex.One, "Buyer", signedInToLive, true, allowPurchase);
                    ControllerHandler.players[0] = new ButtonHandler(PlayerIndex.One);
                    TrialPurchaser.Reset();
                    // Up to ten updates, stopping as soon as the purchaser reports done.
                    for (int i = 0; i < 10 && !TrialPurchaser.isDone(); i++)
                        TrialPurchaser.Update();
                });
            }
            finally
            {
                Console.SetOut(console);
                // Sign-out runs even when the purchase throws, so later tests do not see this
                // gamer.
                host.run(() => SignedInGamer.SignOut(PlayerIndex.One));
            }
            Assert.Contains(shown, guide.ToString());
            // In every case the purchaser finishes and the game stays in trial.
            Assert.True(host.read(() => TrialPurchaser.isDone() && GameFlowHandler.inTrial()));
        }

        [Theory]
        [InlineData(1, "1st")]
        [InlineData(2, "2nd")]
        [InlineData(3, "3rd")]
        [InlineData(4, "4th")]
        [InlineData(11, "11th")]
        [InlineData(13, "13th")]
        [InlineData(22, "22nd")]
        [InlineData(111, "111th")]
        public void ordinalsTakeTheirEnglishSuffix(int number, string ordinal)
        {
            // 11 and 13 take "th" although they end in 1 and 3, 111 keeps that rule past a
            // hundred, and 22 takes "nd".
            Assert.Equal(ordinal, StaticUtilities.numberToOrdinal(number));
        }

        [Fact]
        public void shuffleMovesEveryValueToEveryPlace()
        {
            // seen[value, place] records that a value ended up in that place.
            bool[,] seen = new bool[4, 4];
            host.run(() =>
            {
                // If each value were equally likely in each place, a given cell would stay false
                // after 400 shuffles with chance (3/4)^400.
                for (int i = 0; i < 400; i++)
                {
                    int[] values = { 0, 1, 2, 3 };
                    StaticUtilities.fisherYatesShuffle(ref values);
                    // Each result must still hold 0 to 3 once each.
                    Assert.Equal(new[] { 0, 1, 2, 3 }, values.OrderBy(v => v));
                    for (int place = 0; place < 4; place++)
                        seen[values[place], place] = true;
                }
            });
            // All 16 cells must be true; an assertion failing inside run comes back through read
            // as an exception.
            Assert.All(seen.Cast<bool>(), Assert.True);
        }

        [Fact]
        public void colourInterpolationBlendsEachChannel()
        {
            Color from = new Color(10, 200, 0, 255), to = new Color(30, 100, 255, 0);
            Assert.Equal(from, StaticUtilities.colourInterpolation(from, to, 0f));
            Assert.Equal(to, StaticUtilities.colourInterpolation(from, to, 1f));
            // At 0.25: red 10 + 0.25 × 20 = 15, green 200 − 25 = 175, blue 0 + 63.75 rounds to 64,
            // alpha 255 − 63.75 = 191.25 rounds to 191.
            Assert.Equal(new Color(15, 175, 64, 191), StaticUtilities.colourInterpolation(from, to, 0.25f));
        }
    }
}
