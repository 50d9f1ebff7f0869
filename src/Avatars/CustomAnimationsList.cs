using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CustomAvatarAnimation;

namespace AvatarParty.Avatars
{
    //A static class that loads in and creates instances of avatar animations
    //That take many frames to play out (e.g. walk cycle)
    public static class CustomAnimationsList
    {
        //Instances of custom animations
        static CustomAvatarAnimationData walkData, runData;

        /// <summary>
        /// Initialize the animations for the first time
        /// </summary>
        /// <param name="contentMan"></param>
        public static void Initialize(ContentManager contentMan)
        {
            //Load the animation instances
            walkData = contentMan.Load<CustomAvatarAnimationData>("avatar/walk");
            runData = contentMan.Load<CustomAvatarAnimationData>("avatar/run");
        }

        /// <summary>
        /// Initialize must run first, or walkData is null and this throws. Each call builds a new
        /// player, so callers never share a playback position.
        /// </summary>
        public static CustomAvatarAnimationPlayer getWalkCycle()
        {
            CustomAvatarAnimationPlayer retPlayer = new CustomAvatarAnimationPlayer(walkData.Name, walkData.Length, walkData.Keyframes, walkData.ExpressionKeyframes);
            // The player comes back already advanced 16 ms, so playback does not start at time
            // zero.
            retPlayer.Update(new TimeSpan(0, 0, 0, 0, 16), true); //An (admittedly hacky) way to get the underlying methods to update
            return retPlayer;
        }

        /// <summary>
        /// Call Initialize first, or runData is null here.
        /// </summary>
        public static CustomAvatarAnimationPlayer getRunCycle()
        {
            CustomAvatarAnimationPlayer retPlayer = new CustomAvatarAnimationPlayer(runData.Name, runData.Length, runData.Keyframes, runData.ExpressionKeyframes);
            retPlayer.Update(new TimeSpan(0, 0, 0, 0, 16), true); //An (admittedly hacky) way to get the underlying methods to update
            return retPlayer;
        }


    }
}
