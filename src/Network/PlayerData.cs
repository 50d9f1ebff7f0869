/*
 * Implements IPlayerData for local and CPU players. A local player takes its ID, name, buttons and
 * avatar from a controller slot or a local network gamer. A signed-in gamer's avatar is fetched on
 * a background thread and stays null until that finishes. Guests and CPU players get a random
 * avatar at once. CPU players have no buttons and take IDs from a counter shared by all CPU
 * instances.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using AvatarParty.Game;
using AvatarParty.World;
using AvatarParty.Avatars;
using System.Threading;

namespace AvatarParty.Network
{
    public class LocalPlayerData : IPlayerData
    {
        private byte playerId;
        private ButtonHandler buttons;
        private string gamertag;
        private bool isGuest;
        private AvatarWrapper avWrapper;

        public LocalPlayerData(PlayerIndex index)
        {
            isGuest = true;
            switch (index)
            {
                // Controller slots One to Four give IDs 1 to 4 and placeholder names; a signed-in
                // gamer's tag replaces the name below.
                case PlayerIndex.One: gamertag = "Player 1"; playerId = 1; break;
                case PlayerIndex.Two: gamertag = "Player 2"; playerId = 2; break;
                case PlayerIndex.Three: gamertag = "Player 3"; playerId = 3; break;
                case PlayerIndex.Four: gamertag = "Player 4"; playerId = 4; break;
            }
            buttons = new ButtonHandler(index);
            SignedInGamer gamer = SignedInGamer.SignedInGamers[index];
            if (gamer != null)
            {
                // This part is slow(-ish) and interferes with how smoothly the game scrolls around the board
                isGuest = false;
                gamertag = gamer.Gamertag;

                // The thread receives the SignedInGamer, which downloadAvatar casts to its Gamer
                // base; as a background thread it does not keep the process alive.
                Thread downloadThread = new Thread(downloadAvatar);
                downloadThread.IsBackground = true;
                downloadThread.Start(gamer);
            }
            else
            {
                AvatarDescription description = AvatarDescription.CreateRandom();
                avWrapper = new AvatarWrapper(new AvatarRenderer(description), description.BodyType);
            }
        }

        public LocalPlayerData(LocalNetworkGamer gamer)
        {
            isGuest = false;
            // Uses the session's gamer ID rather than the 1 to 4 controller numbering.
            playerId = gamer.Id;
            gamertag = gamer.Gamertag;
            buttons = new ButtonHandler(gamer.SignedInGamer.PlayerIndex);

            Thread downloadThread = new Thread(downloadAvatar);
            downloadThread.IsBackground = true;
            downloadThread.Start(gamer);
        }

        public override byte getID()
        {
            return playerId;
        }

        public override ButtonHandler getButtons()
        {
            return buttons;
        }

        public override PlayerType getPlayerType()
        {
            return PlayerType.LOCAL;
        }

        public override string getGamertag()
        {
            if(isGuest)
            {
                // A guest who signs in later is picked up on the next call; the name changes, but
                // the random avatar from the constructor is kept.
                SignedInGamer gamer = SignedInGamer.SignedInGamers[buttons.getIndex()];
                if(gamer != null)
                {
                    gamertag = gamer.Gamertag;
                    isGuest = false;
                }
            }

            return gamertag;
        }

        private void downloadAvatar(object data)
        {
            try
            {
                Gamer gamer = (Gamer)data;

                // This is an async call for downloading the avatar
                IAsyncResult async = AvatarDescription.BeginGetFromGamer(gamer, null, null);

                // Poll until the download completes.
                while (!async.IsCompleted)
                {
                    // Polls every 10 ms, blocking only this background thread.
                    Thread.Sleep(10);
                }

                // Download done!
                AvatarDescription description = AvatarDescription.EndGetFromGamer(async);
                AvatarRenderer renderer = new AvatarRenderer(description);
                // Assigned on the download thread and read by getAvatar on the caller's thread;
                // until then, or if any step throws and the catch swallows it, getAvatar returns
                // null.
                avWrapper = new AvatarWrapper(renderer, description.BodyType);
            }
            catch (Exception)
            {
            }
        }

        public override AvatarWrapper getAvatar()
        {
            return avWrapper;
        }
    }

    public class CPUPlayerData : IPlayerData
    {
        private static int assignPlayerId = 0;

        private byte playerId;
        private AvatarWrapper avWrapper;

        public CPUPlayerData()
        {
            // The counter runs from 1 to 199 and then wraps to 0, so IDs go 11, 12 up to 209, then
            // 10, 11 and so on.
            assignPlayerId = (assignPlayerId + 1) % 200;
            playerId = (byte)(10 + assignPlayerId);
            AvatarDescription description = AvatarDescription.CreateRandom();
            avWrapper = new AvatarWrapper(new AvatarRenderer(description), description.BodyType);
        }
        public override byte getID()
        {
            return playerId;
        }

        public override ButtonHandler getButtons()
        {
            // CPU players have no controller, so callers must check getPlayerType before using the
            // buttons, as UIDialogBox does.
            return null;
        }

        public override PlayerType getPlayerType()
        {
            return PlayerType.CPU;
        }

        public override string getGamertag()
        {
            return "Computer";
        }

        public override AvatarWrapper getAvatar()
        {
            return avWrapper;
        }
    }
}
