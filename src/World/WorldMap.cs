/*
 * Holds a map's size, an ordered list of layers and a screen-sized camera rectangle; Update and
 * Draw pass through the layers in the order they were added. Separately, it keeps the most recent
 * object of each WorldMapObjectType, which objects report through onObjectAdd and onObjectRemove.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarParty.World
{
    public class WorldMap
    {
        private int mapWidth;
        private int mapHeight;

        List<WorldMapLayer> layers;
        Rectangle cameraRect;

        /// <summary>
        /// At most one object per type: the latest added.
        /// </summary>
        Dictionary<WorldMapObjectType, WorldMapObject> specialObjHashtable;

        public int getMapWidth() { return mapWidth; }
        public int getMapHeight() { return mapHeight; }

        public WorldMap(int width, int height)
        {
            layers = new List<WorldMapLayer>();
            // The camera starts at the origin; the move methods change only its position, never
            // its size.
            cameraRect = new Rectangle(0, 0, Game1.screenWidth, Game1.screenHeight);
            mapWidth = width;
            mapHeight = height;
            specialObjHashtable = new Dictionary<WorldMapObjectType, WorldMapObject>();
        }

        public WorldMapLayer addLayerToMap()
        {
            WorldMapLayer newLayer = new WorldMapLayer(this);
            layers.Add(newLayer);
            return newLayer;
        }

        public Rectangle getCameraRect() { return cameraRect; }
        public void moveCameraTo(int newX, int newY) { cameraRect.X = newX; cameraRect.Y = newY; }
        public void moveCameraByDelta(int deltaX, int deltaY) { cameraRect.X += deltaX; cameraRect.Y += deltaY; }

        public void Update(GameTime gameTime)
        {
            for (int x = 0; x < layers.Count; x++)
                layers[x].Update(gameTime);
        }

        public void Draw(SpriteBatch sb)
        {
            for (int x = 0; x < layers.Count; x++)
                layers[x].Draw(sb);
        }

        /// <summary>
        /// An earlier entry of the same type is replaced; removing it first keeps Add from throwing
        /// on a duplicate key.
        /// </summary>
        public void onObjectAdd(WorldMapObject obj)
        {
            WorldMapObjectType type = obj.getObjectType();

            //remove if it is there
            if (specialObjHashtable.ContainsKey(type))
            {
                specialObjHashtable.Remove(type);
            }

            specialObjHashtable.Add(type, obj);
        }

        /// <summary>
        /// Only clears the entry if it is this very object. Example: add A then B of one type;
        /// removing A leaves B, removing B empties the entry and A is not restored.
        /// </summary>
        public void onObjectRemove(WorldMapObject obj)
        {
            WorldMapObjectType type = obj.getObjectType();

            WorldMapObject otherObj;
            bool success = specialObjHashtable.TryGetValue(type, out otherObj);
            if (success)
            {
                if (otherObj == obj) //if it is the same one    
                {
                    specialObjHashtable.Remove(type);
                }
            }
        }

        /// <summary>
        /// Returns null when no object of that type is recorded.
        /// </summary>
        public WorldMapObject getLastObjectOfType(WorldMapObjectType type)
        {
            WorldMapObject obj;
            specialObjHashtable.TryGetValue(type, out obj);
            return obj;
        }
    }
}
