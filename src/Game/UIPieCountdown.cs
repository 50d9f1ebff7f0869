/*
 * Draws a circular countdown pie. Initialize must run first: it makes a 70×70 render target and
 * loads an effect that masks a square texture to a circle. changePieAngle stores the angle and
 * marks it dirty. preDraw redraws the pie into the target only when it is dirty; it switches
 * render targets and begins its own batch. Draw then copies the target through the effect into the
 * given rectangle, ending and restarting the caller's batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace AvatarParty.Game
{
    public static class UIPieCountdown
    {
        static int timerWidth = 70, timerHeight = 70;
        static RenderTarget2D timerRenderTarget;
        static Effect circleCutoutEffect;
        static Color[] pieData;

        /// <summary>
        /// Starts at 10 with the dirty flag set, so the first preDraw paints the pie.
        /// </summary>
        static int pieAngle = 10;
        static bool pieAngleChanged = true;
        public static void Initialize(GraphicsDevice graphics,ContentManager contentMan)
        {
            timerRenderTarget = new RenderTarget2D(graphics, timerWidth, timerHeight);
            pieData = new Color[timerWidth * timerHeight];
            circleCutoutEffect = contentMan.Load<Effect>("CircleCutout");
            // Centre and radii are in texture coordinates, so the circle fills 0.45 of the 70 px
            // side around the middle.
            circleCutoutEffect.Parameters["circleCentrePoint"].SetValue(new Vector2(0.5f, 0.5f));
            circleCutoutEffect.Parameters["pixelSize"].SetValue(1f / timerWidth);
            circleCutoutEffect.Parameters["innerCircleRadius"].SetValue(0f);
            circleCutoutEffect.Parameters["outerCircleRadius"].SetValue(0.45f);
        }
        public static void changePieAngle(int angle)
        {
            pieAngle = angle;
            pieAngleChanged = true;
        }
        public static void preDraw(SpriteBatch sb)
        {
            if (!pieAngleChanged)
                return;
            // Its top-left corner is the target's centre (35, 35) and it is 35×35. Rotating about
            // that corner (origin zero) swings the square around the pie's centre.
            Rectangle dRect = new Rectangle(timerWidth / 2, timerHeight / 2, timerWidth / 2, timerHeight / 2);
            Color baseColour = new Color(80, 80, 90);
            Color pieColor = new Color(210, 210, 210);
            sb.GraphicsDevice.SetRenderTarget(timerRenderTarget);
            sb.GraphicsDevice.Clear(baseColour);
            sb.Begin();
            int angle = pieAngle;
            // Each pass draws a light square rotated by -90 minus the smaller of the angle and
            // that quarter's end. For 120: pass 0 rotates -180°, then a base-colour square is
            // drawn at -90°; pass 1 rotates -210°; pass 2 stops because 120 <= 180. An angle of 0
            // or less leaves only the base colour.
            for (int i = 0; i <= 3; i++)
            {
                int divAngle = 90 * i;
                if (angle <= divAngle)
                    break;
                drawSquare(sb, dRect, pieColor, MathHelper.ToRadians(-90 - Math.Min(angle, divAngle + 90)));
                if (i == 0)
                    drawSquare(sb, dRect, baseColour, MathHelper.ToRadians(-90));
            }
            sb.End();
            sb.GraphicsDevice.SetRenderTarget(null);
            // Later frames reuse the target until changePieAngle marks it dirty again.
            pieAngleChanged = false;
        }
        static void drawSquare(SpriteBatch sb,Rectangle squareRect,Color tint,float rotation)
        {
            sb.Draw(WorldSpriteHashtable.GetSprite("whitepixel"),squareRect,null,tint,rotation,Vector2.Zero,SpriteEffects.None,0);
        }
        public static void Draw(SpriteBatch sb,Rectangle drawRect)
        {
            sb.End();
            // The effect is passed to Begin so its shader masks the whole target to a circle.
            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, circleCutoutEffect);
            sb.Draw(timerRenderTarget, drawRect, Color.White);
            sb.End();
            sb.Begin();
        }
    }
}
