/*
 * Abstract base for board spaces: placed at the inset cell rectangle of its grid point, with
 * subclasses reacting when walked over or landed on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;

namespace AvatarParty.BoardSpace
{
    public abstract class WorldMapBoardSpace : WorldMapObject
    {
        public Direction forwardDirection;
        public Direction backDirection;

        public WorldMapBoardSpace(WorldMapLayer layer, Point gridPt) :
            base(layer, BoardSpaceWorldTypes.gridPtToWorldRect(gridPt)) { }

        public override void Update(GameTime gameTime) { }
        public abstract BoardSpaceAction onWalkOver(bool isReverse);
        public abstract void onLand();
    }
}
