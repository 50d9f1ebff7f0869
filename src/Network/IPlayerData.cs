/*
 * Common interface for local and remote players: id, type, buttons, gamertag and avatar, plus a
 * public gameData field.
 */
using AvatarParty.Avatars;

namespace AvatarParty.Network
{
    public abstract class IPlayerData
    {
        public GameData gameData;
        public abstract byte getID();
        public abstract PlayerType getPlayerType();
        public abstract ButtonHandler getButtons();
        public abstract string getGamertag();
        public abstract AvatarWrapper getAvatar();
    }
}
