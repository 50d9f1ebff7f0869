using Microsoft.Xna.Framework;

namespace AvatarParty.Network
{
    //standard data representing the game that gets sent around
    public struct GameData
    {
        /// <summary>
        /// A default instance has a zero point, zero count and null string.
        /// </summary>
        public Point spaceGridPt;
        public int spacesToGo;
        public string spacesToGoString;
    }
}
