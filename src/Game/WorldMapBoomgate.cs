/*
 * Animates a boom gate whose arm eases between level (rotation 0) and raised (rotation −1.4
 * radians) over 60 Update calls. startRaising or startLowering picks the direction and resets
 * frame. Update then writes gateRotation each frame until the state returns to IDLE. Draw uses
 * that angle both for the arm and for its shortening shadow.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;
using AvatarParty.Misc;

namespace AvatarParty.Game
{
    public class WorldMapBoomgate : WorldMapObject
    {
        enum State
        {
            IDLE,
            RAISING,
            LOWERING
        }

        State currentState;
        float gateRotation;
        int frame;

        public WorldMapBoomgate(WorldMapLayer layer, int X, int Y) : base(layer, new Rectangle(X, Y, 346, 112))
        {
            gateRotation = 0;
            frame = 0;
            currentState = State.IDLE;
        }

        public override WorldMapObjectType getObjectType()
        {
            return WorldMapObjectType.BOOMGATE;
        }

        public override void Update(GameTime gameTime)
        {
            switch (currentState)
            {
                case State.RAISING:
                    frame ++;
                    // Reaching −1.4 at frame 60 turns the arm counter-clockwise on screen, because
                    // XNA treats positive rotation as clockwise.
                    gateRotation = StaticUtilities.smoothStep(frame, 60) * -1.4f;

                    if (frame >= 60)
                    {
                        currentState = State.IDLE;
                    }
                    break;

                case State.LOWERING:
                    frame ++;
                    // Mirrors raising: the angle starts at −1.4 and eases back to 0 by frame 60.
                    gateRotation = -1.4f + (StaticUtilities.smoothStep(frame, 60) * 1.4f);

                    if (frame >= 60)
                    {
                        currentState = State.IDLE;
                    }
                    break;
            }
        }

        public void startRaising()
        {
            // Frame restarts at 0 even mid-movement, so calling this during lowering makes the
            // next Update start from the level angle rather than from the arm's current angle.
            frame = 0;
            currentState = State.RAISING;
        }

        public void startLowering()
        {
            // Likewise, the next Update starts from the fully raised angle, whatever the arm's
            // current angle.
            frame = 0;
            currentState = State.LOWERING;
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            sb.Draw(WorldSpriteHashtable.GetSprite("avatarshadow"), new Rectangle(drawBounds.X - 10, drawBounds.Y + 85, 120, 40), Color.Black);

            // The arm's ground shadow shrinks with the cosine of its angle: 300 px when level,
            // about 51 px at −1.4 radians.
            int shadowLength = (int)(300.0f * Math.Cos(gateRotation));

            sb.Draw(WorldSpriteHashtable.GetSprite("avatarshadow"), new Rectangle(drawBounds.X + 30, drawBounds.Y + 95, shadowLength + 30, 20), Color.Black);
            // The destination offset of 58,15 matches the origin, so the arm pivots about that
            // point of its sprite while staying aligned with the bounds.
            sb.Draw(WorldSpriteHashtable.GetSprite("boomgate1"), new Rectangle(drawBounds.X + 58, drawBounds.Y + 15, 341, 44), null, Color.White, gateRotation, new Vector2(58, 15), SpriteEffects.None, 0);
            // The post is drawn after the arm so that it sits on top of it.
            sb.Draw(WorldSpriteHashtable.GetSprite("boomgate2"), new Rectangle(drawBounds.X + 58, drawBounds.Y + 15, 55, 102), null, Color.White, 0, new Vector2(28, 9), SpriteEffects.None, 0);
        }
    }
}
