/*
 * Shows one randomly generated avatar with a camera the player tunes from controller 0, as a debug
 * view. Update builds the avatar, renderer, animation and a six-value camera array on its first
 * call, then reads buttons each frame: Y held scrubs the animation with the left stick, up and
 * down pick a value, the right stick changes it, B or back resets the camera, and X makes a new
 * avatar. Draw relies on Update having run at least once. It ends the caller's sprite batch, draws
 * the avatar in 3D, restarts the batch and lists the six values, with the selected one in red.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace AvatarParty.Avatars
{
    public static class AvatarDebugger
    {
        static AvatarDescription avatarDesc;
        static AvatarRenderer avatarRenderer;
        static IAvatarAnimation avatarAnimation;
        /// <summary>
        /// Indices 0 to 2 are the eye position and 3 to 5 the point looked at, as Draw reads them.
        /// </summary>
        static float[] cameraPositions;
        /// <summary>
        /// Index of the camera value that the right stick changes. The wrap-around in Update keeps
        /// it in 0..5.
        /// </summary>
        static int modifyIndex;

        /// <summary>
        /// Puts the eye at (0, 0.6, 2.5) looking at (0, 0.6, 0), so the view is level and 2.5 units
        /// back.
        /// </summary>
        static void reset()
        {
            for (int i = 0; i < cameraPositions.Length; i++)
                cameraPositions[i] = 0.0f;
            cameraPositions[2] = 2.5f;
            cameraPositions[1] = cameraPositions[4]=0.6f;
        }

        public static void Update(GameTime gameTime)
        {
            // A null description is the only sign that setup has not run yet.
            if(avatarDesc == null)
            {
                avatarDesc = AvatarDescription.CreateRandom();
                avatarRenderer = new AvatarRenderer(avatarDesc);
                avatarAnimation = new AvatarAnimation((AvatarAnimationPreset)19);
                cameraPositions = new float[6];
                reset();
            }
            if(ControllerHandler.players[0].getIsYHeld())
            {
                // Scrubbing moves by 100 ms times the stick's Y value: 0.5 advances 50 ms, and a
                // stick pulled down passes a negative span.
                float amount = ControllerHandler.players[0].getLeftStick().Y;
                try
                {
                    // Any exception from the animation update is ignored, and both paths return,
                    // so camera editing is skipped while Y is held.
                    avatarAnimation.Update(new TimeSpan(0, 0, 0, 0, (int)(100 * amount)), false);
                    return;
                }
                catch (Exception) { }
                return;
            }
            if(ControllerHandler.players[0].getIsDownPressed())
            {
                modifyIndex++;
                // Down wraps 5 to 0 and up wraps 0 to 5.
                if (modifyIndex == cameraPositions.Length)
                    modifyIndex = 0;
            }
            else if (ControllerHandler.players[0].getIsUpPressed())
            {
                modifyIndex--;
                if (modifyIndex < 0)
                    modifyIndex = cameraPositions.Length - 1;
            }
            if(ControllerHandler.players[0].getIsBOrBackPressed())
            {
                reset();
            }
            if(ControllerHandler.players[0].getIsXPressed())
            {
                // A new description and renderer replace the old ones; the animation is kept.
                avatarDesc = AvatarDescription.CreateRandom();
                avatarRenderer = new AvatarRenderer(avatarDesc);
            }
            Vector2 stick = ControllerHandler.players[0].getRightStick();
            // The selected value changes by up to 0.05 per Update call at full stick tilt, up or
            // down.
            cameraPositions[modifyIndex] += 0.05f * stick.Y;
            AvatarRendererState rendererState = avatarRenderer.State;
        }

        /// <summary>
        /// Nothing in this class assigns it, so Draw uses the animation's own expression.
        /// </summary>
        static AvatarExpression? smileExpression = null;
        public static void Draw(SpriteBatch sb)
        {
            // Ends the caller's batch around the 3D draw. It is restarted with a plain Begin, so
            // any custom settings the caller used are not restored.
            sb.End();
            Vector3 camPos = new Vector3(cameraPositions[0], cameraPositions[1], cameraPositions[2]);
            Vector3 camLook = new Vector3(cameraPositions[3], cameraPositions[4], cameraPositions[5]);

            Matrix world = Matrix.CreateRotationY(MathHelper.Pi);
            // 45-degree field of view, near plane 0.01 and far plane 200.
            Matrix proj = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, sb.GraphicsDevice.Viewport.AspectRatio, 0.01f, 200.0f);
            Matrix view = Matrix.CreateLookAt(camPos, camLook, Vector3.Up);

            avatarRenderer.World = world;
            avatarRenderer.Projection = proj;
            avatarRenderer.View = view;
            avatarRenderer.Draw(avatarAnimation.BoneTransforms,smileExpression.HasValue?smileExpression.Value:avatarAnimation.Expression);
            sb.Begin();
            sb.DrawString(FontHandler.smallText, "Camera Position", new Vector2(100, 100), Color.White);
            sb.DrawString(FontHandler.smallText, "Camera Looking At", new Vector2(100, 260), Color.White);
            for (int i = 0; i < 6; i++)
            {
                // Rows are 40 px apart from y 140, with 40 px more after the third row so the
                // look-at values sit under the second heading at 260: rows 0 to 2 fall at 140, 180
                // and 220, and rows 3 to 5 at 300, 340 and 380.
                sb.DrawString(FontHandler.smallText, cameraPositions[i].ToString(), new Vector2(100, 140 + (i*40) + (i > 2 ? 40 : 0)), i == modifyIndex ? Color.Red : Color.White);
            }
        }
    }
}
