/*
 * Builds and queries a board of spaces keyed by grid point, where each space stores a forward and
 * a back direction so the spaces form a path. reset must run first, because it creates the
 * dictionary. Spaces are then added either at an explicit point or one step along the forward
 * direction of the last space added. The start and finish points are recorded as spaces of those
 * types are added, and getSpacesToFinish follows forward directions to count the moves left.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using AvatarParty.World;


namespace AvatarParty.BoardSpace
{
    public static class BoardSpacesHashMap
    {
        private static Dictionary<Point, WorldMapBoardSpace> spacesList;
        private static Point lastSpacePt;
        private static Point startPt;
		private static Point finishPt;


        public static void reset()
        {
            if (spacesList == null)
                spacesList = new Dictionary<Point, WorldMapBoardSpace>();
            else
                spacesList.Clear();

            lastSpacePt = new Point(0, 0);
            startPt = new Point(0, 0);
            finishPt = new Point(0, 0);
        }

        /// <summary>
        /// Needs a space already stored at lastSpacePt, or getSpaceAt throws, so the first space
        /// must come from the explicit overload. Example: a last space at (3,5) facing RIGHT puts
        /// the new space at (4,5), with LEFT as its back direction.
        /// </summary>
        public static void addSpace(WorldMapLayer layer, BoardSpaceType type, Direction forwardDir)
        {
            int nextSpaceX = lastSpacePt.X;
            int nextSpaceY = lastSpacePt.Y;
            
            Direction prevDirection = getSpaceAt(nextSpaceX, nextSpaceY).forwardDirection;
            getNewPosition(prevDirection, ref nextSpaceX, ref nextSpaceY);
            Direction backDir = getReverseDirection(prevDirection);

            addSpace(layer, type, forwardDir, backDir, nextSpaceX, nextSpaceY);
        }

        public static void addSpace(WorldMapLayer layer, BoardSpaceType type, Direction forwardDir,
                                    Direction backDir, int gridX, int gridY)
        {
            Point currPt = new Point(gridX, gridY);
            WorldMapBoardSpace newSpace = BoardSpaceWorldTypes.addSpaceToWorld(layer, type, currPt);
            lastSpacePt = currPt;
            newSpace.forwardDirection = forwardDir;
            newSpace.backDirection = backDir;
            // Dictionary.Add throws when a space already occupies this point.
            spacesList.Add(currPt, newSpace);
            if (type == BoardSpaceType.START)
                startPt = currPt;
			else if (type == BoardSpaceType.FINISH)
				finishPt = currPt;
        }



        public static WorldMapBoardSpace getSpaceAt(int X, int Y)
        {
            return spacesList[new Point(X, Y)];
        }

        public static Point getStartPoint()
        {
            return startPt;
        }
		
		public static Point getFinishPoint()
		{
			return finishPt;
		}

        public static int getSpacesToFinish(Point currentSpace)
        {
			// The point (0,0) is also the value reset stores, so a finish placed at the origin is
			// treated as missing.
			if (finishPt.X == 0 && finishPt.Y == 0)
				throw new Exception("Finishing space doesn't exist!");
				
            int moves = 0;
            while (currentSpace != finishPt) 
            {
                WorldMapBoardSpace currentBoardSpace = getSpaceAt(currentSpace.X, currentSpace.Y);
                // Only spaces whose walk-over action is DECREMENT or STOP cost a move. The space
                // the walk starts on is counted and the finish is not. Example: from (0,0) to a
                // finish at (2,0), with two DECREMENT spaces facing RIGHT, the result is 2.
                BoardSpaceAction action = currentBoardSpace.onWalkOver(false);

                if (action == BoardSpaceAction.DECREMENT || action == BoardSpaceAction.STOP)
                {
                    moves += 1;
                }
                // A space with no forward direction ends the walk early and returns the moves
                // counted so far.
                if (currentBoardSpace.forwardDirection == Direction.NONE)
                    break;
                getNewPosition(currentBoardSpace.forwardDirection, ref currentSpace.X, ref currentSpace.Y);
            }

            return moves;
        }

        /// <summary>
        /// Moves one grid step in screen coordinates, where DOWN increases Y. NONE leaves X and Y
        /// unchanged.
        /// </summary>
        public static void getNewPosition(Direction moveDirection, ref int X, ref int Y)
        {
            switch(moveDirection)
            {
                case Direction.DOWN:
                    Y++;
                    break;
                case Direction.UP:
                    Y--;
                    break;
                case Direction.LEFT:
                    X--;
                    break;
                case Direction.RIGHT:
                    X++;
                    break;
            }
        }

        public static Direction getReverseDirection(Direction dir)
        {
            switch (dir)
            {
                case Direction.DOWN: return Direction.UP;
                case Direction.UP: return Direction.DOWN;
                case Direction.LEFT: return Direction.RIGHT;
                case Direction.RIGHT: return Direction.LEFT;
                default: return Direction.NONE;
            }
        }
    }
}
