/*
 * Scenery objects for the board map. Each one fixes its size in its constructor and draws named
 * sprites from WorldSpriteHashtable into the drawBounds the map passes in. Most draw a
 * black-tinted "avatarshadow" first so it sits under the sprite. Only the flower and the water
 * change on Update: the flower turns a fixed step, and the water picks new shine spots every
 * second call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using AvatarParty.Avatars;
using AvatarParty.Misc;
using AvatarParty.World;
using AvatarParty.BoardSpace;

namespace AvatarParty.Game
{
   //stationary object
   public class WorldMapGrass : WorldMapObject
   {
       public WorldMapGrass(WorldMapLayer layer,int X, int Y) : base(layer, new Rectangle(X, Y, 700, 700))
      {
      }

      public override void Update(GameTime gameTime) {
         
      }

      public override void Draw(SpriteBatch sb, Rectangle drawBounds) {

	      // The "dirt" sprite is stretched over the whole 700x700 bounds.
	      sb.Draw(WorldSpriteHashtable.GetSprite("dirt"), drawBounds, Color.White);

      }

   }

   //stationary object
   public class WorldMapTree : WorldMapObject
   {

      public WorldMapTree(WorldMapLayer layer, int X, int Y) : base(layer, new Rectangle(X, Y, 264, 440))
      {
      }

      public override void Update(GameTime gameTime) {
      }

      public override void Draw(SpriteBatch sb, Rectangle drawBounds) {

         // The shadow starts 15 px left of the tree and is 304 px wide, so it sticks out on both
         // sides; its top is 370 px down the 440 px bounds.
         sb.Draw(WorldSpriteHashtable.GetSprite("avatarshadow"),
         new Rectangle(drawBounds.X - 15, drawBounds.Y +370, 304, 80), Color.Black);

	      // The tree is drawn 420 px tall inside 440 px bounds, which leaves the bottom 20 px for
	      // the shadow.
	      sb.Draw(WorldSpriteHashtable.GetSprite("tree"), new Rectangle(drawBounds.X, drawBounds.Y,264,420), Color.White);
	   }

   }


   //stationary object
   public class WorldMapPalmTree : WorldMapObject
   {

      public WorldMapPalmTree(WorldMapLayer layer, int X, int Y) : base(layer, new Rectangle(X, Y, 340, 400))
      {
      }

      public override void Update(GameTime gameTime) {
      
      }

      public override void Draw(SpriteBatch sb, Rectangle drawBounds) {


         sb.Draw(WorldSpriteHashtable.GetSprite("avatarshadow"),
         new Rectangle(drawBounds.X, drawBounds.Y + 340, 320, 70), Color.Black);

	      // The palm is drawn 380 px tall in 400 px bounds, above a shadow that starts 340 px
	      // down.
	      sb.Draw(WorldSpriteHashtable.GetSprite("palmtree"), new Rectangle(drawBounds.X, drawBounds.Y,340,380), Color.White);
	   }

   }

   //stationary object
   public class WorldMapRock1 : WorldMapObject
   {

      public WorldMapRock1(WorldMapLayer layer, int X, int Y) : base(layer, new Rectangle(X, Y, 112, 95))
      {
      }

      public override void Update(GameTime gameTime) {
         
      }

      public override void Draw(SpriteBatch sb, Rectangle drawBounds) {


         sb.Draw(WorldSpriteHashtable.GetSprite("avatarshadow"),
         new Rectangle(drawBounds.X, drawBounds.Y+40, 145, 60), Color.Black);

	      // Unlike the trees, the rock sprite fills its whole bounds.
	      sb.Draw(WorldSpriteHashtable.GetSprite("rock1"), drawBounds, Color.White);
	   }

   }

   //stationary area
   public class WorldMapSandArea : WorldMapObject
   {
      public WorldMapSandArea(WorldMapLayer layer, int X, int Y) : base(layer, new Rectangle(X, Y, 835, 626))
      {
      }

      public override void Update(GameTime gameTime) {
      
      }

      public override void Draw(SpriteBatch sb, Rectangle drawBounds) {

	      sb.Draw(WorldSpriteHashtable.GetSprite("desertsand"), drawBounds, Color.White);
	   }
   }

   //spinning flower
   public class WorldMapFlowerSpin : WorldMapObject
   {
      /// <summary>
      /// The texture is looked up once, in the constructor, from "flower" plus flowerType, so only
      /// the types 1 to 5 that are loaded will resolve.
      /// </summary>
      Texture2D flowerTex;
      float rotation;
      float rotationDelta;
       /// <summary>
       /// The bounds are centred on (X, Y): a flower at (100, 100) gets the box (75, 75, 50, 50).
       /// </summary>
       public WorldMapFlowerSpin(WorldMapLayer layer, int X, int Y, int flowerType, bool reverseSpin) : base(layer, new Rectangle(X - 25, Y - 25, 50, 50))
      {
         flowerTex = WorldSpriteHashtable.GetSprite("flower"+flowerType);

         // The start angle is a random whole degree from 0 to 359, so neighbouring flowers are out
         // of step.
         rotation = MathHelper.ToRadians(StaticUtilities.getRNG().Next(360));
         rotationDelta = 0.04f * (reverseSpin ? -1 : 1);
      }

      /// <summary>
      /// Turns 0.04 rad per Update, a full turn about every 157 calls, in the direction set by
      /// reverseSpin.
      /// </summary>
      public override void Update(GameTime gameTime) {
         rotation += rotationDelta;
      }

      public override void Draw(SpriteBatch sb, Rectangle drawBounds) {
         // drawBounds is a struct copy, so moving it to the centre here leaves the object's bounds
         // untouched; together with the (25, 25) origin this makes the flower spin about its
         // centre.
         drawBounds.X = drawBounds.X + 25;
         drawBounds.Y = drawBounds.Y + 25;

	       sb.Draw(WorldSpriteHashtable.GetSprite("avatarshadow"),
         new Rectangle(drawBounds.X-25, drawBounds.Y-5, 50, 35), Color.Black);

	      sb.Draw(flowerTex, drawBounds, null, Color.White, rotation, new Vector2(25f, 25f), SpriteEffects.None, 0f);
	   }
   }

   //stationary object, water
   public class WorldMapWater : WorldMapObject
   {
      /// <summary>
      /// Three spots, each given as an offset from the water's top-left corner.
      /// </summary>
      Point[] shinePoints;
      int frame;

      public WorldMapWater(WorldMapLayer layer, int X, int Y) : base(layer, new Rectangle(X, Y, 586, 448))
      {
         shinePoints = new Point[3];
         frame = 0;

         changeShinePoints();
      }

      private void changeShinePoints() {
         for (int a = 0; a < shinePoints.Length; a++) {
            // Next's upper bound is exclusive, so X stays in 5 to 579 and Y in 5 to 439, inside
            // the 586x448 area.
            shinePoints[a].X = StaticUtilities.getRNG().Next(5, 580);
            shinePoints[a].Y = StaticUtilities.getRNG().Next(5, 440);
         }
      }

      public override void Update(GameTime gameTime) {
         // frame alternates 1, 0, 1, 0, so the spots move on every second Update.
         frame = (frame + 1) % 2;
         if (frame == 0) {
            changeShinePoints();
         }
      }

      public override void Draw(SpriteBatch sb, Rectangle drawBounds) {
         sb.Draw(WorldSpriteHashtable.GetSprite("water"), drawBounds, Color.White);

         for (int a = 0; a < shinePoints.Length; a++) {

            sb.Draw(WorldSpriteHashtable.GetSprite("whitepixel"),
               new Rectangle(drawBounds.X + shinePoints[a].X, drawBounds.Y + shinePoints[a].Y, 3 + (shinePoints[a].X % 2), 3 + (shinePoints[a].X % 2)), Color.White);
         }
      }
   }

   //stationary object, ground to bridge
   public class WorldMapDirtEdge : WorldMapObject
   {
      /// <summary>
      /// 62 patches of 66 px fill exactly the 4092 px height set in the constructor.
      /// </summary>
      private const int DIRT_PATCHES = 62;
       private bool reversed;
       public WorldMapDirtEdge(WorldMapLayer layer, int X, int Y, bool reversed) : base(layer, new Rectangle(X,Y, 39, 4092))
      {
         this.reversed = reversed;
      }

      public override void Update(GameTime gameTime) {
      
      }

      public override void Draw(SpriteBatch sb, Rectangle drawBounds) {
         //draw dirt patches down the edge
         for (int a = 0; a < DIRT_PATCHES; a++) {
            // reversed mirrors every patch so the same sprite can edge the opposite side.
            sb.Draw(WorldSpriteHashtable.GetSprite("dirtpatch"), new Rectangle(drawBounds.X, drawBounds.Y + (a * 66), 39, 66),
               null, Color.White, 0f, Vector2.Zero, reversed ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0f);
         }
      }

   }

   //stationary object, bridge
   public class WorldMapBridge : WorldMapObject
   {

       public WorldMapBridge(WorldMapLayer layer, int X, int Y) : base(layer, new Rectangle(X, Y, 778, 274))
      {
      }

      public override void Update(GameTime gameTime) {
         
      }

      public override void Draw(SpriteBatch sb, Rectangle drawBounds) {
         sb.Draw(WorldSpriteHashtable.GetSprite("bridge"), drawBounds, Color.White);
      }
   }

   //stationary object, bush
   public class WorldMapBush : WorldMapObject
   {

       public WorldMapBush(WorldMapLayer layer, int X, int Y) : base(layer, new Rectangle(X, Y, 108, 60))
      {
      }

      public override void Update(GameTime gameTime) {
         
      }

      public override void Draw(SpriteBatch sb, Rectangle drawBounds) {
         // The shadow is drawn first, 30 px lower, so the bush covers its top half.
         sb.Draw(WorldSpriteHashtable.GetSprite("avatarshadow"), new Rectangle(drawBounds.X, drawBounds.Y+30, 108, 40), Color.Black);
         sb.Draw(WorldSpriteHashtable.GetSprite("bush"), drawBounds, Color.White);
      }
   }
}
