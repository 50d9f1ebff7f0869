/*
 * Loads three sprite fonts into shared static fields and draws outlined text; Initialize must run
 * before bubbleText, since the font fields are null until then.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AvatarParty
{
    public static class FontHandler
    {
        public static SpriteFont smallText, bigText;
        public static SpriteFont numberSpaceFont;
        private static int BUBBLE_OFFSET = 3;

        public static void Initialize(ContentManager contentMan) {
            smallText = contentMan.Load<SpriteFont>("KomikaSmall");
            bigText = contentMan.Load<SpriteFont>("KomikaBig");
            numberSpaceFont = contentMan.Load<SpriteFont>("Insolent");
        }

        public static void bubbleText(SpriteBatch sb, string text, Vector2 position, Color colour) {
            // With an offset of 3, i and j each take only -3 and 3, so four near-white copies are
            // drawn at the diagonal corners before the coloured text is drawn on top.
            for (int i = -BUBBLE_OFFSET; i <= BUBBLE_OFFSET; i += 2 * BUBBLE_OFFSET)
                for (int j = -BUBBLE_OFFSET; j <= BUBBLE_OFFSET; j += 2 * BUBBLE_OFFSET)
                    sb.DrawString(FontHandler.bigText, text, new Vector2(position.X + i, position.Y + j), new Color(245, 245, 245));
            sb.DrawString(FontHandler.bigText, text, position, colour);
        }
    }
}
