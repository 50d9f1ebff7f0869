using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;

namespace AvatarParty.World
{
    public abstract class WorldMapObject : IComparable<WorldMapObject>
    {
        private WorldMapLayer linkedLayer;
        private Rectangle worldMapRect;

        public abstract void Update(GameTime gameTime);
        public abstract void Draw(SpriteBatch sb, Rectangle drawBounds);

        /// <summary>
        /// Objects add themselves to the layer as soon as they are built.
        /// </summary>
        public WorldMapObject(WorldMapLayer layer, Rectangle boundsRect)
        {
            worldMapRect = boundsRect;
            layer.addObjectToLayer(this);
            linkedLayer = layer;
        }

        public WorldMapLayer getLayer()
        {
            return linkedLayer;
        }

        public Rectangle getBoundsRect()
        {
            return worldMapRect;
        }

        public void setBoundsRect(Rectangle newRect)
        {
            // Even without a layer change, the object is removed and re-added around the bounds
            // change.
            setBoundsRect(newRect, linkedLayer);
        }

        public void setBoundsRect(Rectangle newRect, WorldMapLayer newLayer)
        {
            // An object may be moved dynamically to another layer
            linkedLayer.removeObject(this);
            worldMapRect = newRect;
            newLayer.addObjectToLayer(this);
            linkedLayer = newLayer;
        }

        // Sometimes, we take for granted that the world is a board full of game spaces.  This isn't always true.
        public virtual WorldMapObjectType getObjectType()
        {
            return WorldMapObjectType.OBJECT;
        }

        /// <summary>
        /// Objects whose bottom edge is higher sort earlier, and ties go by left edge. For example,
        /// bottoms of 100 and 140 give -40, so the first sorts first.
        /// </summary>
        public int CompareTo(WorldMapObject other)
        {
            Rectangle r = other.getBoundsRect();

            // Sort by the bottom of the objects
            int deltaY = worldMapRect.Y + worldMapRect.Height - (r.Y + r.Height);
            if (deltaY != 0)
            {
                return deltaY;
            }

            // Then sort by the left edge
            return worldMapRect.X - r.X;
        }
    }
}
