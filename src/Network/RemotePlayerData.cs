/*
 * Holds data for a gamer on another machine. The constructor copies the id and gamertag, then
 * starts a thread that fetches the gamer's avatar description and builds a renderer. getAvatar
 * returns null until that thread finishes, and stays null if the fetch fails. Remote players have
 * no buttons, so getButtons returns null.
 */
using System;
using System.Threading;
using AvatarParty.Avatars;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace AvatarParty.Network
{
    public class RemotePlayerData : IPlayerData
    {
        byte playerId;
        string gamertag;
        AvatarWrapper avWrapper;

        public RemotePlayerData(NetworkGamer gamer)
        {
            playerId = gamer.Id;
            gamertag = gamer.Gamertag;

            Thread downloadingThread = new Thread(new ParameterizedThreadStart(downloadAvatar));
            // A background thread does not keep the process running at exit.
            downloadingThread.IsBackground = true;
            downloadingThread.Start(gamer);
        }

        public override byte getID()
        {
            return playerId;
        }

        public override ButtonHandler getButtons()
        {
            return null;
        }

        public override PlayerType getPlayerType()
        {
            return PlayerType.REMOTE;
        }

        public override string getGamertag()
        {
            return gamertag;
        }

        void downloadAvatar(Object data)
        {
            try
            {
                Gamer gamer = (Gamer)data;
                IAsyncResult result = AvatarDescription.BeginGetFromGamer(gamer, null, null);
                // Polls every 10 ms until the async fetch completes; only this worker thread
                // blocks.
                while (!result.IsCompleted)
                    Thread.Sleep(10);
                AvatarDescription newDesc = AvatarDescription.EndGetFromGamer(result);
                AvatarRenderer renderer = new AvatarRenderer(newDesc);
                // The wrapper is set last, after the renderer is built.
                avWrapper = new AvatarWrapper(renderer, newDesc.BodyType);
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
}
