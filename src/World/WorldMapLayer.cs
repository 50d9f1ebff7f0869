/*
 * Holds the objects of one map layer, updating each of them and drawing only those visible to the
 * map's camera. Adding or removing an object also notifies the parent map, and the list re-sorts
 * on every add, so draw order follows the objects' own comparison.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarParty.World
{
    public class WorldMapLayer
    {
        private WorldMapObjectList objects;
        private WorldMap parentMap;

        #region constructors

        public WorldMapLayer(WorldMap map)
        {
            parentMap = map;
            objects = new WorldMapObjectList();
        } 
        #endregion 

        #region objects

        public void addObjectToLayer(WorldMapObject obj)
        {
            // Calls the sorting Add, because objects is typed as the nested list.
            objects.Add(obj);
            parentMap.onObjectAdd(obj);
        }

        public void removeObject(WorldMapObject obj)
        {
            objects.Remove(obj);
            parentMap.onObjectRemove(obj);
        } 
        #endregion

        #region getMethods

        public WorldMap getWorldMap()
        {
            return parentMap;
        }
        #endregion

        #region updates

        public void Update(GameTime gameTime)
        {
            for (Int32 i = 0; i < objects.Count; i++)
            {
                objects[i].Update(gameTime);
            }
        }

        public void Draw(SpriteBatch sb)
        {
            Rectangle cameraRectangle = parentMap.getCameraRect();
            for (Int32 i = 0; i < objects.Count; i++)
            {
                WorldMapObject obj = objects[i];
                // Objects outside the camera rectangle are skipped.
                if (obj.getBoundsRect().Intersects(cameraRectangle))
                {
                    Rectangle dest = obj.getBoundsRect();
                    // Converts map coordinates to screen coordinates; bounds at (500, 300) with
                    // the camera at (400, 200) draw at (100, 100).
                    dest.X -= parentMap.getCameraRect().X;
                    dest.Y -= parentMap.getCameraRect().Y;
                    obj.Draw(sb, dest);
                }
            }
        } 

        #endregion

        #region helpers

        private class WorldMapObjectList : List<WorldMapObject>
        {
            public new void Add(WorldMapObject obj)
            {
                base.Add(obj);
                // Sorts with the default comparer, so WorldMapObject must be comparable or Sort
                // throws; removal keeps the existing order.
                base.Sort();
            }
        } 
        #endregion

    }
}
