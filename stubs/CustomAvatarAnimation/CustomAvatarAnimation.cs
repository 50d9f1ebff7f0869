// Replacement for CustomAvatarAnimation, Microsoft's XNA sample library of keyframed avatar animations,
// which no registry serves: written from the game's callers. The content pipeline builds the animations'
// XML (Content/avatar/*.xml) into CustomAvatarAnimationData with this assembly referenced, and
// CustomAvatarAnimationPlayer plays them as an IAvatarAnimation.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    // One bone's transform from a point in the animation on.
    public class Keyframe
    {
        public int Bone { get; set; }
        public TimeSpan Time { get; set; }
        public Matrix Transform { get; set; }
    }

    // The facial expression from a point in the animation on.
    public class ExpressionKeyframe
    {
        public TimeSpan Time { get; set; }
        public AvatarExpression Expression { get; set; }
    }

    public class CustomAvatarAnimationData
    {
        public string Name { get; set; }
        public TimeSpan Length { get; set; }
        public List<Keyframe> Keyframes { get; set; }
        public List<ExpressionKeyframe> ExpressionKeyframes { get; set; }
    }

    public class CustomAvatarAnimationPlayer : IAvatarAnimation
    {
        readonly List<Keyframe> keyframes;
        readonly List<ExpressionKeyframe> expressionKeyframes;
        readonly Matrix[] bones = new Matrix[AvatarRenderer.BoneCount];
        TimeSpan currentPosition;

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, IList<Keyframe> keyframes, IList<ExpressionKeyframe> expressionKeyframes)
        {
            Name = name;
            Length = length;
            this.keyframes = keyframes.OrderBy(k => k.Time).ToList();
            this.expressionKeyframes = expressionKeyframes.OrderBy(k => k.Time).ToList();
            BoneTransforms = new ReadOnlyCollection<Matrix>(bones);
            CurrentPosition = TimeSpan.Zero;
        }

        public string Name { get; private set; }
        public TimeSpan Length { get; private set; }
        public ReadOnlyCollection<Matrix> BoneTransforms { get; private set; }
        public AvatarExpression Expression { get; private set; }

        // Setting the position poses every bone with the last keyframe it has at or before that time.
        public TimeSpan CurrentPosition
        {
            get { return currentPosition; }
            set
            {
                currentPosition = value;
                Array.Fill(bones, Matrix.Identity);
                foreach (Keyframe keyframe in keyframes.TakeWhile(k => k.Time <= value))
                    bones[keyframe.Bone] = keyframe.Transform;
                Expression = expressionKeyframes.TakeWhile(k => k.Time <= value).Select(k => k.Expression).LastOrDefault();
            }
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            CurrentPosition = AvatarAnimation.Advance(currentPosition, elapsedAnimationTime, Length, loop);
        }
    }
}
