// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices Guide: the Xbox 360 system UI.
// There is nothing to draw here: what the Guide would show is written to the console and it closes at once.
// The game is unpaid: the marketplace never buys, so IsTrialMode stays true; only the tests may switch
// the full version on, through the internal FullVersionForTests.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

[assembly: InternalsVisibleTo("AvatarParty.Tests")]
[assembly: InternalsVisibleTo("CustomAvatarAnimation")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        internal static bool FullVersionForTests;

        public static bool SimulateTrialMode { get; set; }

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode || !FullVersionForTests; }
        }

        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Console.WriteLine("Guide: sign in (" + paneCount + " pane" + (onlineOnly ? ", online profiles only" : "") + "): no profile can sign in here");
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Guide: marketplace for " + player + ": nothing is bought here");
        }

        public static void ShowGameInvite(PlayerIndex player, IEnumerable<Gamer> recipients)
        {
            Console.WriteLine("Guide: game invite from " + player + ": no friends to invite here");
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton,
            MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine("Guide: " + icon + " message box \"" + title + "\": " + text + " [" + string.Join(", ", buttons) + "]");
            Task<int?> result = Task.FromResult<int?>(focusButton);
            callback?.Invoke(result);
            return result;
        }
    }

    public enum MessageBoxIcon { None, Error }

    public class GuideAlreadyVisibleException : Exception
    {
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
