/*
 * Animates a world-map arrow post that swings its arrow a quarter turn and blends the arrow's tint
 * between two entries of arrowBaseColours each time changeArrow is called. changeArrow only
 * chooses the direction and the starting frame. Update then advances frame once per call until
 * animationLength, passing an eased position to setRotationAndColour. Draw paints whatever
 * rotation and colour were last stored. Subclasses fix the starting angle and the turning
 * direction.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;
using AvatarParty.Misc;

/*
 * Note that the "red/blue" thing is completely inaccurate now and only redundant names remain.
 * The original colours were red and blue, but now they can be blue/green/red/yellow.
 */

namespace AvatarParty.Game
{
    public class WorldMapArrowStick : WorldMapObject
    {
        /// <summary>
        /// The RED names mean the arrow's starting pose and colour, and the BLUE names mean the
        /// pose a quarter turn away. The two TO states are the animations between those poses.
        /// </summary>
        enum State
        {
            IDLE_RED,
            IDLE_BLUE,
            RED_TO_BLUE,
            BLUE_TO_RED
        }
        
        /// <summary>
        /// Frames per swing; Update advances one frame per call, so a full swing takes 50 updates.
        /// </summary>
        const int animationLength = 50;
        /// <summary>
        /// Indexed by arrowColoursIndex and by that index plus or minus one, so a subclass's angle
        /// and direction must keep both inside these five entries.
        /// </summary>
        static Color[] arrowBaseColours = { new Color(240, 50, 50), new Color(60, 60, 250), new Color(50, 240, 60), new Color(240, 210, 50), new Color(240, 50, 50) };

        State currentState;
        float arrowRotation;
        Color arrowColour;
        int frame;
        float baseRotation;
        bool anticlockwise;
        int arrowColoursIndex;

        /// <summary>
        /// Starts idle at the base angle with frame 0; the 110 by 228 rectangle is the post's
        /// bounds on the layer.
        /// </summary>
        public WorldMapArrowStick(WorldMapLayer layer, int X, int Y, float baseRotation, bool anticlockwise) : base(layer, new Rectangle(X, Y, 110, 228))
        {
            this.arrowRotation = baseRotation;
            this.baseRotation = baseRotation;
            frame = 0;
            currentState = State.IDLE_RED;
            this.anticlockwise = anticlockwise;
            
            //Which of the 4 changes we're closest to. 0 = red, 1 = blue, etc.
            arrowColoursIndex = (int)(baseRotation / 1.5697963f);

            // The truncating cast above gives index 0, 1 and 3 for base rotations of 0, π/2 and
            // 1.5π, the angles the three subclasses pass.
            arrowColour = arrowBaseColours[arrowColoursIndex];
        }

        public override WorldMapObjectType getObjectType()
        {
            return WorldMapObjectType.ARROWSTICK;
        }

        public override void Update(GameTime gameTime)
        {
            // Idle states are not handled here, so rotation and colour change only while an
            // animation is running.
            switch (currentState)
            {
                case State.RED_TO_BLUE:
                    frame ++;
                    // When the eased position reaches 1, the arrow sits a quarter turn from
                    // baseRotation in the chosen direction and has the neighbouring colour.
                    setRotationAndColour(StaticUtilities.smoothStep(frame, animationLength));
                    
                    if (frame >= animationLength)
                    {
                        currentState = State.IDLE_BLUE;
                    }
                    break;
                
                case State.BLUE_TO_RED:
                    frame ++;
                    // The same easing runs backwards, so the arrow returns to baseRotation and its
                    // base colour as the position falls to 0.
                    setRotationAndColour(1.0f - StaticUtilities.smoothStep(frame, animationLength));
                    
                    if (frame >= animationLength)
                    {
                        currentState = State.IDLE_RED;
                    }
                    break;
            }
        }

        public bool changeArrow()
        {
            // Reversing mid-swing mirrors the frame rather than restarting it: 20 frames into one
            // swing becomes frame 30 of the opposite swing, so the new swing resumes partway
            // instead of from its far end.
            frame = (currentState == State.RED_TO_BLUE || currentState == State.BLUE_TO_RED) ? animationLength - frame : 0;
            
            // Returns true when the arrow is now heading toward the quarter-turn pose and false
            // when it is heading back to its base pose.
            switch (currentState)
            {
                case State.IDLE_RED:
                case State.BLUE_TO_RED:
                    currentState = State.RED_TO_BLUE;
                    return true;
                
                case State.IDLE_BLUE:
                case State.RED_TO_BLUE:
                    currentState = State.BLUE_TO_RED;
                    return false;
            }
            
            return false;
        }

        private void setRotationAndColour(float animPosition)
        {
            // Example: with baseRotation 1.5π, anticlockwise, and position 0.5, the result is 1.5π
            // − π/4 = 1.25π.
            arrowRotation = baseRotation + (anticlockwise ? -(animPosition * (float)(Math.PI / 2.0)) : (animPosition * (float)(Math.PI / 2.0)));
            // Blends from the base colour toward the next entry when turning clockwise, or toward
            // the previous entry when turning anticlockwise.
            arrowColour = StaticUtilities.colourInterpolation(arrowBaseColours[arrowColoursIndex], arrowBaseColours[arrowColoursIndex + (anticlockwise ? -1 : 1)], animPosition);
        }

        public override void Draw(SpriteBatch sb, Rectangle drawBounds)
        {
            // Shifting by the same 56,70 that is used as the rotation origin below keeps the
            // sprites' top-left on the object's bounds while letting the arrow pivot about that
            // point.
            drawBounds.X += 56;
            drawBounds.Y += 70;

            sb.Draw(WorldSpriteHashtable.GetSprite("avatarshadow"), new Rectangle(drawBounds.X - 85, drawBounds.Y + 120, 160, 55), Color.Black);
            sb.Draw(WorldSpriteHashtable.GetSprite("arrowstick1"), drawBounds, null, Color.White, 0, new Vector2(56, 70), SpriteEffects.None, 0);
            // Only the middle layer rotates and takes the tint; it is drawn between the two
            // unrotated sprites, so the third sprite overlays the arrow.
            sb.Draw(WorldSpriteHashtable.GetSprite("arrowstick2"), drawBounds, null, arrowColour, arrowRotation, new Vector2(56, 70), SpriteEffects.None, 0);
            sb.Draw(WorldSpriteHashtable.GetSprite("arrowstick3"), drawBounds, null, Color.White, 0, new Vector2(56, 70), SpriteEffects.None, 0);
        }
    }
}
