// Stand-in for XNA 4.0's avatar API: the console's avatar renderer is not rebuilt, so AvatarRenderer.Draw
// draws nothing. Descriptions, the preset animations and their timing are real: an animation's Update
// advances CurrentPosition, wraps it when looping and stops at Length when not.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarBodyType { Female, Male }

    public class AvatarDescription
    {
        static readonly Random random = new Random();

        AvatarDescription(AvatarBodyType bodyType) { BodyType = bodyType; }

        public AvatarBodyType BodyType { get; private set; }

        public static AvatarDescription CreateRandom()
        {
            lock (random)
                return new AvatarDescription((AvatarBodyType)random.Next(2));
        }

        // A gamer's avatar comes from their profile: here it is made from the gamertag, off the calling thread.
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            Task<AvatarDescription> task = Task.Factory.StartNew(s => new AvatarDescription((AvatarBodyType)(gamer.Gamertag.Length % 2)), state);
            if (callback != null)
                task.ContinueWith(t => callback(t));
            return task;
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return ((Task<AvatarDescription>)result).Result;
        }
    }

    public enum AvatarRendererState { Loading, Ready }

    public class AvatarRenderer
    {
        public const int BoneCount = 71;

        /// <summary>
        /// The description is ignored in this stub, unlike XNA, whose renderer loads the avatar it
        /// describes.
        /// </summary>
        public AvatarRenderer(AvatarDescription description) { }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        public AvatarRendererState State
        {
            // Always Ready in this stub, unlike XNA, where a renderer reports Loading until its
            // assets have loaded.
            get { return AvatarRendererState.Ready; }
        }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }
    }

    public enum AvatarEye { Neutral, Content, Laughing }
    public enum AvatarEyebrow { Neutral, Normal }
    public enum AvatarMouth { Neutral, SmileTeeth, Laughing }

    public struct AvatarExpression
    {
        public AvatarEye LeftEye { get; set; }
        public AvatarEye RightEye { get; set; }
        public AvatarEyebrow LeftEyebrow { get; set; }
        public AvatarEyebrow RightEyebrow { get; set; }
        public AvatarMouth Mouth { get; set; }
    }

    public interface IAvatarAnimation
    {
        ReadOnlyCollection<Matrix> BoneTransforms { get; }
        TimeSpan CurrentPosition { get; set; }
        AvatarExpression Expression { get; }
        TimeSpan Length { get; }
        void Update(TimeSpan elapsedAnimationTime, bool loop);
    }

    public enum AvatarAnimationPreset
    {
        Stand0, Stand1, Stand2, Stand3, Stand4, Stand5, Stand6,
        Celebrate, Clap, MaleCry, FemaleCry, MaleLaugh, FemaleLaugh
    }

    public class AvatarAnimation : IAvatarAnimation
    {
        static readonly ReadOnlyCollection<Matrix> restPose = new ReadOnlyCollection<Matrix>(Enumerable.Repeat(Matrix.Identity, AvatarRenderer.BoneCount).ToList());

        public AvatarAnimation(AvatarAnimationPreset preset)
        {
            Length = TimeSpan.FromSeconds(preset <= AvatarAnimationPreset.Stand6 ? 4 : 2);
        }

        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            // The same 71 identity matrices at every position in this stub, unlike XNA, whose bone
            // transforms follow the animation.
            get { return restPose; }
        }

        public TimeSpan CurrentPosition { get; set; }
        /// <summary>
        /// Never set in this stub, so it stays the default expression, unlike XNA, where it follows
        /// the animation.
        /// </summary>
        public AvatarExpression Expression { get; private set; }
        public TimeSpan Length { get; private set; }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            CurrentPosition = Advance(CurrentPosition, elapsedAnimationTime, Length, loop);
        }

        // Moves an animation's position on by the time elapsed: wrapped around its length when looping, held at its end when not.
        internal static TimeSpan Advance(TimeSpan position, TimeSpan elapsed, TimeSpan length, bool loop)
        {
            position += elapsed;
            if (position < length)
                return position;
            return loop && length > TimeSpan.Zero ? TimeSpan.FromTicks(position.Ticks % length.Ticks) : length;
        }
    }
}
