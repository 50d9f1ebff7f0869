/*
 * Static decoration that stretches the finish tinsel sprite over its 539 by 289 bounds with no
 * tint; Update does nothing.
 */
using AvatarParty.World;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarParty.Game
{
    public class WorldMapFinishTinsel : WorldMapObject
    {
        public WorldMapFinishTinsel(WorldMapLayer layer, int X, int Y) : base(layer, new Rectangle(X, Y, 539, 289))
        {
        }

        public override void Update(GameTime gameTime)
        {
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            sb.Draw(WorldSpriteHashtable.GetSprite("finishtinsel"), drawBounds, Color.White);
        }
    }
}
