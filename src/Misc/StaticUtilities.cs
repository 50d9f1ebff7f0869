using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.Network;

namespace AvatarParty.Misc
{
    public static class StaticUtilities
    {
        /// <summary>
        /// Returns an interpolated colour between two colour frames
        /// </summary>
        /// <returns></returns>
        public static Color colourInterpolation(Color colour1, Color colour2, float interp)
        {
            // An interp of 0 returns colour1 and 1 returns colour2. For example, R going from 0 to
            // 200 at 0.25 gives 50. Values of interp outside 0 to 1 push channels outside the byte
            // range.
            return new Color() { R = (byte)Math.Round(colour1.R + (colour2.R - colour1.R) * interp), G =
            (byte)Math.Round(colour1.G + (colour2.G - colour1.G) * interp), B =
            (byte)Math.Round(colour1.B + (colour2.B - colour1.B) * interp), A =
            (byte)Math.Round(colour1.A + (colour2.A - colour1.A) * interp) };
        }

        /// <summary>
        /// Creates a 100% white silhouette of a provided Texture2D image input.
        /// The original texture is silhouetted, so what was originally black space will remain transparent
        /// But everything else will now be white
        /// </summary>
        /// <returns></returns>
        public static Texture2D createWhiteSilhouette(Texture2D source)
        {
            Texture2D retTexture = new Texture2D(source.GraphicsDevice, source.Width, source.Height);
            Color[] colourArray = new Color[source.Width * source.Height];
            source.GetData(colourArray);
            for(int i = 0; i < colourArray.Length; i++)
            {
                // Only RGB is overwritten. Alpha is kept, which is what leaves transparent pixels
                // transparent.
                colourArray[i].R = 255;
                colourArray[i].G = 255;
                colourArray[i].B = 255;
            }
            retTexture.SetData(colourArray);
            return retTexture;
        }

        static Random rng = new Random();

        /// <summary>
        /// Returns a random number generator base instance.
        /// This may be useful if wanting to retain one RNG and share it around with mutiple objects,
        /// Each of which wish to use the RNG but not collect more RAM.
        /// </summary>
        /// <returns></returns>
        public static Random getRNG()
        {
            return rng;
        }

        /// <summary>
        /// Check if a circle given by a centre point and radius intersects with a given XNA Rectangle.
        /// Returns true if this is the case, false otherwise. This can be useful for determining bullet line of
        /// sight intersection with characters and objects.
        /// </summary>
        /// <param name="circleCentrePt"></param>
        /// <param name="circleRadius"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static bool circleIntersectsWithRect(Point circleCentrePt, float circleRadius, Rectangle rect)
        {
            // Clamping the centre into the rect gives the rect's closest point, or the centre
            // itself when it is inside, at distance 0. For example, with rect 0..10, centre (13,5)
            // and radius 3, the closest point is (10,5) and the distance squared is 9, so touching
            // counts.
            Point tempPt = new Point((int)MathHelper.Clamp(circleCentrePt.X, rect.Left, rect.Right), (int)MathHelper.Clamp(circleCentrePt.Y, rect.Top, rect.Bottom));
        
            //Find the difference as a vector between tempPt and the rect's centre pt
            Vector2 dist = new Vector2(tempPt.X - circleCentrePt.X, tempPt.Y - circleCentrePt.Y);

            //Collision is determined by whether or not the distance between the closest point and the circle's centre
            //Is smaller than the radius of the circle
            return dist.LengthSquared() <= circleRadius * circleRadius; //We use LengthSquared to minimise processing
        }

        /// <summary>
        /// Gets a random gaussian distribution (approx. -5 to +5)
        /// </summary>
        /// <returns></returns>
        public static float randomGaussian()
        {
            float u1 = (float)rng.NextDouble();
            float u2 = (float)rng.NextDouble();
            // This is the Box-Muller transform, so the result follows a standard normal with mean
            // 0 and standard deviation 1.
            float a = (float)Math.Sqrt(-2 * Math.Log(u1));
            float b = (float)Math.Sin(MathHelper.TwoPi * u2);
            return a * b;
        }


        /// <summary>
        /// Check if a given line defined by its start and end coordinate points intersects with a given 
        /// Rectangle. This can be useful for checking whether objects are blocking the line of fire of an object.
        /// The function takes advantage of Liang-Barsky algorithm so it should be quite efficient even for multiple checks.
        /// </summary>
        /// <param name="linePt0"></param>
        /// <param name="linePt1"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static bool lineIntersectsWithRect(Vector2 linePt0, Vector2 linePt1, Rectangle rect)
        {
            //Sort through x outer bounds and y outer bounds to eliminate strong contenders
            if (linePt0.X > rect.Right && linePt1.X > rect.Right) { return false; }
            // These rejections make it a segment test; the corner test below would treat the line
            // as infinite.
            if (linePt0.X < rect.Left && linePt1.X < rect.Left) { return false; }
            if (linePt0.Y < rect.Top && linePt1.Y < rect.Top) { return false; }
            if (linePt0.Y > rect.Bottom && linePt1.Y > rect.Bottom) { return false; }

            //A code that we will update to be either 1 or -1 to show on which side of the line our rect's four corners are on
            //This goes on to determine whether or not they intersect
            int positionCode = 0; 


            //Cycling through the four corners of our rect
            for(int i = 0; i < 4; i++)
            {
                //These are the corners
                float cornerX, cornerY;
                switch(i) {
                    case 0: cornerX = rect.Left; cornerY = rect.Top; break;
                    case 1: cornerX = rect.Right; cornerY = rect.Top; break;
                    case 2: cornerX = rect.Right; cornerY = rect.Bottom; break;
                    default: cornerX = rect.Left; cornerY = rect.Bottom; break;

                }

                //We determine the corner's position in relation to the line code by finding if the corner is above or below the line defiend by our two points
                float yDifference = (linePt1.Y - linePt0.Y) * cornerX + (linePt0.X - linePt1.X) * cornerY + linePt1.X * linePt0.Y - linePt0.X * linePt1.Y;
                // A corner lying exactly on the line gives 0, which differs from 1 or -1 and so
                // counts as an intersection. A zero-length segment gives 0 for every corner and
                // returns false.
                int cornerResult = Math.Sign(yDifference); //Get us a code of -1, 0 or 1

                //If we're in the first iteration, our code will be whatever the first corner's value is
                //But for all iterations that are not the first,
                //If one of the corners makes cornerResult differ from the first corner, we automtically intend an intersection and return true
                if (i == 0) { positionCode = cornerResult; }
                else if(positionCode != cornerResult) { return true; }

            }

            //If all four corners have their cornerResults a code equal to the first, they're all below or all above the line, so there's no intersect, return false
            return false;

        }

        /// <summary>
        /// Fisher-Yates shuffle, used to shuffle the order of an array.
        /// This is used in a few places, but it's mostly for the shuffling of special challenge rounds.
        /// It's here so we can make sure the same algorithm remains consistant across all devices.
        /// </summary>
        /// <param name="numArray"></param>
        public static void fisherYatesShuffle(ref int[] numArray)
        {
            // Rather than swapping, each pass takes a random element from the unshuffled tail and
            // shifts the skipped ones up a slot, so they keep their order. Every permutation still
            // has an equal chance. An empty array is left as is.
            for (int i = 0; i < numArray.Length; i++)
            {
                //Get a random integer between i and the end of the array bounds
                int randIndex = rng.Next(i, numArray.Length);

                //Save the value we had at this index to temp
                int temp = numArray[randIndex];

                //For the indices between (randIndex - 1) and i, shift the array up one index each
                for (int j = randIndex - 1; j >= i; j--)
                {
                    numArray[j + 1] = numArray[j];
                }

                //Set numArray[i] to the temporary equal to what we replaced at numArray[randIndex]
                numArray[i] = temp;
            }
        }

        /// <summary>
        /// Converts a given integer number into its string ordinal representation: 1 = 1st, 21 = 21st, etc.
        /// This function takes into account the unique exceptions of the 11th, 12th and 13th, as they take 'th'
        /// and also 22nd, 23rd, etc.
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static string numberToOrdinal(int number)
        {
            int hundredRem = (number % 100);
            // This covers 11 to 19, so 111 and 112 give "111th" and "112th". 10 would end in "th"
            // anyway.
            if (hundredRem > 10 && hundredRem < 20) { return number + "th"; }
            // C# remainders keep the sign, so negative numbers never match 1 to 3 and always end
            // in "th".
            int tenRem = number % 10;
            switch (tenRem) {
                case 1: return number + "st";
                case 2: return number + "nd";
                case 3: return number + "rd";
                default: return number + "th";

            }
        }

        /// <summary>
        /// A knock-off smoothstep, which essentially interpolates values between start (e.g. 0) and end (e.g. 1) based on
        /// the normalised frames out of the total frames desired in a sign wave.
        /// This is used in animating the avatars to make movements smooth between two points,
        /// But it can also be useful in some extra animations
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="totalFrames"></param>
        /// <returns></returns>
        public static float smoothStep(int frame, int totalFrames)
        {
            // Frame 0 gives 0, frame totalFrames gives 1, and frame 5 of 10 gives 0.5. Past
            // totalFrames the value falls again rather than clamping. totalFrames must not be
            // zero.
            return (float)-Math.Cos(frame * MathHelper.Pi / totalFrames) * 0.5f + 0.5f;
        }



    }
}
