using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using AvatarParty.Misc;

namespace AvatarParty.Avatars
{
    /// <summary>
    /// A class for wrapping the AvatarRenderer class.
    /// Allows getting the gender easily.
    /// </summary>
    public class AvatarWrapper
    {
        private AvatarRenderer renderer;
        private Queue<IAvatarAnimation> animationQueue;
        private AvatarExpression? expressionOverride;
        private AvatarBodyType gender;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="avatar">AvatarRenderer</param>
        /// <param name="gender">AvatarBodyType</param>
        public AvatarWrapper(AvatarRenderer avatar, AvatarBodyType gender)
        {
            this.renderer = avatar;
            this.animationQueue = new Queue<IAvatarAnimation>();
            this.expressionOverride = null;
            this.gender = gender;
            // Seeding the queue here keeps it from ever being empty. Every clear is followed by an
            // enqueue, and Update only dequeues while more than one entry remains, so Peek in Draw
            // always has something to return.
            this.setAnimationStanding();
        }

        public void setWorld(Matrix world)
        {
            // The renderer may be null. In that case the wrapper still keeps its animation queue
            // and gender, and drawing is skipped.
            if (this.renderer != null)
            {
                this.renderer.World = world;
            }
        }

        public void setView(Matrix view)
        {
            if (this.renderer != null)
            {
                this.renderer.View = view;
            }
        }

        public void setProjection(Matrix projection)
        {
            if (this.renderer != null)
            {
                this.renderer.Projection = projection;
            }
        }

        public void setAnimation(IAvatarAnimation anim)
        {
            // Replaces whatever was playing or queued. The new animation becomes the only entry
            // and so loops.
            this.animationQueue.Clear();
            this.animationQueue.Enqueue(anim);
        }

        public void queueAnimation(IAvatarAnimation anim)
        {
            // Appended animations play after the current one finishes, and the last entry in the
            // queue loops.
            this.animationQueue.Enqueue(anim);
        }

        /// <summary>
        /// Resets the queue and then calls the queueAnimationStanding.
        /// </summary>
        public void setAnimationStanding()
        {
            this.animationQueue.Clear();
            this.queueAnimationStanding();
        }

        /// <summary>
        /// Picks one animation out of Stand0, Stand1, and Stand2 randomly.
        /// Queues it up.
        /// </summary>
        public void queueAnimationStanding()
        {
            int rand = StaticUtilities.getRNG().Next(3);
            AvatarAnimationPreset preset;
            switch (rand)
            {
                case 0:
                    preset = AvatarAnimationPreset.Stand0;
                    break;
                case 1:
                    preset = AvatarAnimationPreset.Stand1;
                    break;
                case 2:
                    preset = AvatarAnimationPreset.Stand2;
                    break;
                case 3:
                    preset = AvatarAnimationPreset.Stand3;
                    break;
                case 4:
                    preset = AvatarAnimationPreset.Stand4;
                    break;
                case 5:
                    preset = AvatarAnimationPreset.Stand5;
                    break;
                default:
                    preset = AvatarAnimationPreset.Stand6;
                    break;
            }
            this.animationQueue.Enqueue(new AvatarAnimation(preset));
        }

        /// <summary>
        /// Changes the current facial expression of the Avatar.
        /// </summary>
        /// <param name="expression">AvatarExpression to show. Set to null for animation's default.</param>
        public void setFacialExpression(AvatarExpression? expression)
        {
            this.expressionOverride = expression;
        }

        /// <summary>
        /// Returns the gender of this Avatar.
        /// </summary>
        /// <returns>AvatarBodyType for this Avatar.</returns>
        public AvatarBodyType getGender()
        {
            return this.gender;
        }

        /// <summary>
        /// Update the animation portion of this avatar.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            if (animationQueue.Count == 0)
            {
                return;
            }

            // A finished front animation is dropped only if another follows, so the final entry is
            // never removed. For example, with a wave followed by a stand, the wave plays once and
            // the stand then loops.
            if (animationQueue.Peek().CurrentPosition >= animationQueue.Peek().Length && animationQueue.Count > 1)
            {
                animationQueue.Dequeue();
            }
            // Only the sole remaining animation loops. Earlier ones play through once, so the
            // end-of-animation check above can fire.
            bool looping = animationQueue.Count == 1;
            animationQueue.Peek().Update(gameTime.ElapsedGameTime, looping);
        }

        /// <summary>
        /// Call Draw on the renderer.
        /// </summary>
        public void Draw(SpriteBatch sb)
        {
            // The caller's sprite batch is ended so the avatar renderer can draw with its own
            // state. It is then restarted with default settings.
            sb.End();
            // The projection is rebuilt on every draw from the current viewport, so it follows
            // aspect-ratio changes. It uses a 45 degree field of view with clip planes at 0.01 and
            // 200.
            this.setProjection(Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, sb.GraphicsDevice.Viewport.AspectRatio, 0.01f, 200.0f));
            if (this.renderer != null)
            {
                // An explicit expression overrides the one the current animation provides.
                AvatarExpression se = this.expressionOverride.HasValue ? this.expressionOverride.Value : this.animationQueue.Peek().Expression;
                this.renderer.Draw(this.animationQueue.Peek().BoneTransforms, se);
            }
            sb.Begin();
        }
    }
}
