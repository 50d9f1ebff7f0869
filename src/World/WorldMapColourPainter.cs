/*
 * Fills its draw bounds with one solid colour by stretching the sprite named "whitepixel" and
 * tinting it; nothing changes from frame to frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace AvatarParty.World
{
    public class WorldMapColourPainter : WorldMapObject
    {
        Color colour;

        public WorldMapColourPainter(WorldMapLayer layer, Rectangle rect, Color colour)
            : base(layer, rect)
        {
            this.colour = colour;
        }

        public override void Update(GameTime gameTime)
        {
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            sb.Draw(WorldSpriteHashtable.GetSprite("whitepixel"), drawBounds, colour);
        }
    }
}
