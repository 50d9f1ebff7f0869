/*
 * Draws a translucent box and a 3-pixel border using only the stretched whitepixel sprite. The
 * shorter overload derives the border colour from the fill.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarParty.Game
{
    public static class UITextBox
    {
        public static void Draw(SpriteBatch sb, Rectangle drawRect, Color colour)
        {
            // Half-intensity, fully opaque border: a fill of (200,100,50,255) gives a border of
            // (100,50,25,255).
            Color lineColour = colour * 0.5f;
            lineColour.A = 255;
            Draw(sb,drawRect,colour,lineColour);
        }
        public static void Draw(SpriteBatch sb,Rectangle drawRect,Color colour,Color lineColour)
        {
            sb.Draw(WorldSpriteHashtable.GetSprite("whitepixel"), drawRect, (colour * 0.7f));
            // Each bar is 3 px thick, set 2 px before its edge. The left and top bars sit mostly
            // outside the box and the right and bottom ones mostly inside. The side bars are
            // Height+3 tall to cover the corners.
            sb.Draw(WorldSpriteHashtable.GetSprite("whitepixel"), new Rectangle(drawRect.X - 2, drawRect.Y - 2, 3, drawRect.Height + 3), lineColour);
            sb.Draw(WorldSpriteHashtable.GetSprite("whitepixel"), new Rectangle(drawRect.X + drawRect.Width - 2, drawRect.Y - 2, 3, drawRect.Height + 3), lineColour);
            sb.Draw(WorldSpriteHashtable.GetSprite("whitepixel"), new Rectangle(drawRect.X, drawRect.Y - 2, drawRect.Width, 3), lineColour);
            sb.Draw(WorldSpriteHashtable.GetSprite("whitepixel"), new Rectangle(drawRect.X, drawRect.Y + drawRect.Height - 2, drawRect.Width, 3), lineColour);
        }
    }
}
