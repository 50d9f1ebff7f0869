/*
 * Builds board spaces from a BoardSpaceType and maps board grid coordinates to world pixels.
 * addSpaceToWorld picks the concrete space class for each type. Every space goes through the
 * WorldMapBoardSpace constructor, which converts its grid point with gridPtToWorldRect, and
 * WorldMapObject then registers the new space in the given layer. All grid cells share one 145 by
 * 145 pixel size, which spaceSizeForDirection reports per axis.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AvatarParty.World;

namespace AvatarParty.BoardSpace
{
    public static class BoardSpaceWorldTypes
    {
        /// <summary>
        /// Grid cell size in world pixels; a grid point's cell starts at its coordinates multiplied
        /// by these values.
        /// </summary>
        public const int SPACE_WIDTH = 145;
        public const int SPACE_HEIGHT = 145;

        /// <summary>
        /// Returns the new space, which construction has already added to layer; any type without a
        /// case here reaches the throw below.
        /// </summary>
        public static WorldMapBoardSpace addSpaceToWorld(WorldMapLayer layer,
                                                         BoardSpaceType type,
                                                         Point gridPt)
        {
            switch (type)
            {
                case BoardSpaceType.NO_SPACE: return new WorldMapSpaceBlank(layer, gridPt);
                case BoardSpaceType.NORMAL: return new WorldMapSpaceNormal(layer, gridPt);
                case BoardSpaceType.START: return new WorldMapSpaceStart(layer, gridPt);
                case BoardSpaceType.FINISH: return new WorldMapSpaceFinish(layer, gridPt);

                case BoardSpaceType.WARP: return new WorldMapSpaceWarp(layer, gridPt);

                case BoardSpaceType.NEW_DICE: return new WorldMapSpaceNewDice(layer, gridPt);
                case BoardSpaceType.MYSTERY_DICE: return new WorldMapSpaceMysteryDice(layer, gridPt);

                // Forward and back variants share one class and differ only in the signed step
                // count, positive for FORWARD_n and negative for BACK_n, so BACK_3 passes -3.
                case BoardSpaceType.FORWARD_1: return new WorldMapSpaceExtraMove(layer, gridPt, 1);
                case BoardSpaceType.FORWARD_2: return new WorldMapSpaceExtraMove(layer, gridPt, 2);
                case BoardSpaceType.FORWARD_3: return new WorldMapSpaceExtraMove(layer, gridPt, 3);
                case BoardSpaceType.FORWARD_4: return new WorldMapSpaceExtraMove(layer, gridPt, 4);
                case BoardSpaceType.FORWARD_5: return new WorldMapSpaceExtraMove(layer, gridPt, 5);
                case BoardSpaceType.FORWARD_6: return new WorldMapSpaceExtraMove(layer, gridPt, 6);
                case BoardSpaceType.FORWARD_7: return new WorldMapSpaceExtraMove(layer, gridPt, 7);

                case BoardSpaceType.BACK_1: return new WorldMapSpaceExtraMove(layer, gridPt, -1);
                case BoardSpaceType.BACK_2: return new WorldMapSpaceExtraMove(layer, gridPt, -2);
                case BoardSpaceType.BACK_3: return new WorldMapSpaceExtraMove(layer, gridPt, -3);
                case BoardSpaceType.BACK_4: return new WorldMapSpaceExtraMove(layer, gridPt, -4);
                case BoardSpaceType.BACK_5: return new WorldMapSpaceExtraMove(layer, gridPt, -5);
                case BoardSpaceType.BACK_6: return new WorldMapSpaceExtraMove(layer, gridPt, -6);
                case BoardSpaceType.BACK_7: return new WorldMapSpaceExtraMove(layer, gridPt, -7);

                case BoardSpaceType.DESERT_BOOMGATE: return new WorldMapSpaceDesertBoomgate(layer, gridPt);

                // ARROW_STICK and ARROW_STICK_1 pass the same directions and differ only in object
                // type; each other stick passes its own pair of directions.
                case BoardSpaceType.ARROW_STICK: return new WorldMapSpaceArrowStick(layer, gridPt, WorldMapObjectType.ARROWSTICK, Direction.UP, Direction.RIGHT);
                case BoardSpaceType.ARROW_STICK_1: return new WorldMapSpaceArrowStick(layer, gridPt, WorldMapObjectType.ARROWSTICK1, Direction.UP, Direction.RIGHT);
                case BoardSpaceType.ARROW_STICK_2: return new WorldMapSpaceArrowStick(layer, gridPt, WorldMapObjectType.ARROWSTICK2, Direction.LEFT, Direction.DOWN);
                case BoardSpaceType.ARROW_STICK_3: return new WorldMapSpaceArrowStick(layer, gridPt, WorldMapObjectType.ARROWSTICK3, Direction.RIGHT, Direction.DOWN);
            }
            throw new Exception("Space type not implemented?");
        }

        public static Rectangle gridPtToWorldRect(Point gridPt)
        {
            // Grid point (2,3) gives the full cell (290, 435, 145, 145).
            Rectangle r = new Rectangle(gridPt.X * SPACE_WIDTH,
                                        gridPt.Y * SPACE_HEIGHT,
                                        SPACE_WIDTH,
                                        SPACE_HEIGHT);
            // Shrinking by 15 pixels on every side leaves a 115 by 115 square centred in its cell,
            // so (2,3) ends as (305, 450, 115, 115) and neighbouring spaces keep a 30 pixel gap.
            r.Inflate(-15, -15);
            return r;
        }

        /// <summary>
        /// Distance to the next cell along dir: SPACE_HEIGHT for UP and DOWN, SPACE_WIDTH for any
        /// other direction.
        /// </summary>
        public static int spaceSizeForDirection(Direction dir)
        {
            switch (dir)
            {
                case Direction.UP:
                case Direction.DOWN:
                    return SPACE_HEIGHT;
            }
            return SPACE_WIDTH;
        }
    }
}
