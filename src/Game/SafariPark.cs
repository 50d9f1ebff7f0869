/*
 * Builds the Safari Park board as a WorldMap of 5500 by 4000 and returns it. It adds five layers
 * in a fixed order and fills the ground layer with grass. Water, trees, flowers and other scenery
 * go onto the tile and tree layers. It then resets the static BoardSpacesHashMap and adds the
 * board path onto the grid layer as one long ordered run of addSpace calls. Last, it places an
 * Avatar on the tree layer. The sequence of addSpace calls is part of the board definition, so
 * inserting, removing or reordering one changes every space after it.
 */
using System;
using AvatarParty.World;
using AvatarParty.BoardSpace;
using static AvatarParty.BoardSpace.BoardRenderer;

namespace AvatarParty.Game
{
    public static class SafariPark
    {
        /// <summary>
        /// Grid coordinates of the START space, used only by the first addSpace call; they are
        /// board cells, not map pixels.
        /// </summary>
        const int startPtX = 11;
        const int startPtY = 15;

        /// <summary>
        /// Map size in pixels. It is used both for the WorldMap and as the limits of the grass
        /// tiling loop.
        /// </summary>
        const int mapWidth = 5500;
        const int mapHeight = 4000; 

        public static WorldMap createMap()
        {
            // Safari Park map
            WorldMap m = new WorldMap(mapWidth,mapHeight);
            // Layers are added in this order: ground, tiles, avatars, grid, then trees. Each
            // object below is passed the layer it belongs to, so moving an object to another
            // variable moves it to another layer.
            WorldMapLayer groundLayer = m.addLayerToMap();
            WorldMapLayer tilesLayer = m.addLayerToMap();
            WorldMapLayer avatarsLayer = m.addLayerToMap();
            WorldMapLayer gridLayer = m.addLayerToMap();
            WorldMapLayer trees = m.addLayerToMap();

            // background
            for (int x = 0; x < mapWidth; x += 700)
            {
                // Grass pieces are laid every 700 pixels. x takes 0, 700 … 4900, and 5600 fails
                // the test against 5500. y takes 0 … 3500. That gives 8 × 6 = 48 pieces, and the
                // last row and column begin inside the map.
                for (int y = 0; y < mapHeight; y += 700)
                {
                    new WorldMapGrass(groundLayer, x, y);
                }
            }

            // Start marker in pixel space. It is separate from the START board space, which uses
            // grid coordinates.
            new WorldMapStartingSpot(tilesLayer, 1500, 2170);

            // water
            for (int i = 0; i < 9; i++)
            {
                // Two vertical water columns at x 2900 and x 4420, with one piece every 448
                // pixels. i runs 0 to 8, so the last piece starts at y 3584, and 9 × 448 = 4032
                // covers the full 4000 height.
                new WorldMapWater(tilesLayer, 2900, i * 448);
                new WorldMapWater(tilesLayer, 4420, i * 448);
            }
            // Each water column gets a pair of dirt edges 590 pixels apart: 2880 and 3470, then
            // 4400 and 4990. The left edge of each pair passes false and the right edge passes
            // true.
            new WorldMapDirtEdge(tilesLayer, 2880, 0, false);
            new WorldMapDirtEdge(tilesLayer, 3470, 0, true);
            new WorldMapDirtEdge(tilesLayer, 4400, 0, false);
            new WorldMapDirtEdge(tilesLayer, 4990, 0, true);
            // Three bridges sit at the same x, 2800, near the first water column. They go on the
            // avatar layer rather than the tile layer.
            new WorldMapBridge(avatarsLayer, 2800, 1250);
            new WorldMapBridge(avatarsLayer, 2800, 1680);
            new WorldMapBridge(avatarsLayer, 2800, 2990);

            // The fixed seed makes the random flower layout and spin flags come out the same on
            // every call. Each r.Next call below takes the next value from one shared sequence, so
            // adding or removing a call shifts all later results.
            Random r = new Random(89400);
            int xoff = 0;
            int yoff = 0;

            for (int i = 0; i < 20; i++)
            {

                // The flower kind comes from r.Next(1, 6), which gives 1 to 5, since the upper
                // bound is exclusive. The spin flag is a coin flip from r.Next(2).
                new WorldMapFlowerSpin(tilesLayer, 2040 + xoff, 2040+yoff, r.Next(1, 6), r.Next(2) == 0);

                // Both offsets wrap so the 20 flowers stay within a patch near (2040, 2040). xoff
                // stays in 0 to 269. yoff cycles through 0, 60, 10, 70, 20, 80, 30, 90, 40, 100,
                // 50, 0 because 110 % 110 is 0.
                xoff = (xoff + r.Next(50, 90)) % 270;
                yoff = (yoff + 60) % 110;
            }
            // These three flowers have fixed positions and kinds. Their spin flags still draw from
            // r, so they depend on the 40 values drawn in the loop above.
            new WorldMapFlowerSpin(tilesLayer, 2050, 2090, 5, r.Next(2) == 0);
            new WorldMapFlowerSpin(tilesLayer, 2040, 2130, 3, r.Next(2) == 0);
            new WorldMapFlowerSpin(tilesLayer, 2270, 2140, 2, r.Next(2) == 0);

            new WorldMapFlowerSpin(tilesLayer, 1700, 2060, 2, false);
            new WorldMapFlowerSpin(tilesLayer, 1650, 2130, 1, true);
            new WorldMapFlowerSpin(tilesLayer, 2010, 2370, 3, true);


            new WorldMapSandArea(tilesLayer, 1460, 2650);
            new WorldMapRock1(trees, 1780, 2910);

            new WorldMapPalmTree(trees, 1250, 2550);
            new WorldMapPalmTree(trees, 1350, 2900);

            new WorldMapPalmTree(trees, 2160, 2870);

            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // A 7 × 3 block of trees, 21 in all, 260 pixels apart across and 130 down.
                    // Each odd row is shifted 100 right, so i = 0, j = 1 gives (700, 1430), which
                    // staggers the rows.
                    new WorldMapTree(trees, 600 + i * 260 + (j%2)*100, 1300 + j * 130);
                }
            }
            new WorldMapTree(trees, 2400, 1590);
            new WorldMapTree(trees, 2650, 2260);


            for (int i = 0; i < 3; i++)
            {
                // Three columns of three trees, each 180 pixels apart vertically, at x 2480, 920
                // and 1150.
                new WorldMapTree(trees, 2480, 1780 + i * 180);
                new WorldMapTree(trees, 920, 1700+i*180);
                new WorldMapTree(trees, 1150, 1680 + i * 180);
            }



            new WorldMapTree(trees, 1380, 1700);
            new WorldMapTree(trees, 2050, 2190);


            new WorldMapTree(trees, 3700, 3000);


            // switch
            for (int i = 0; i < 2; i++)
            {
                // Eight flowers in four pairs. Each pair stacks two flowers 60 pixels apart at x
                // 2790 or 3600 and starts at y 2950 or 3230. Each of the four pairs uses its own
                // kind (1 to 4) and spin flag.
                new WorldMapFlowerSpin(tilesLayer, 2790, 2950 + i * 60, 1, true);
                new WorldMapFlowerSpin(tilesLayer, 2790, 3230 + i * 60, 2, false);

                new WorldMapFlowerSpin(tilesLayer, 3600, 2950 + i * 60, 3, false);
                new WorldMapFlowerSpin(tilesLayer, 3600, 3230 + i * 60, 4, true);
            }

            new WorldMapBush(tilesLayer, 3630, 2760);
            new WorldMapBush(tilesLayer, 2760, 1550);
            new WorldMapBush(tilesLayer, 4010, 2190);
            new WorldMapRock1(trees, 3850, 2330);

            new WorldMapTorch(trees, 2550, 760);
            new WorldMapTorch(trees, 2400, 620);
            new WorldMapTorch(trees, 2700, 610);
            new WorldMapTorch(trees, 3980, 2540);


            for (int i = 0; i < 3; i++)
            {
                // Two staggered rows of three trees spaced 300 apart. The second row starts 150
                // right and 100 lower.
                new WorldMapTree(trees, 3450 + i * 300, 700);
                new WorldMapTree(trees, 3600 + i * 300, 800);
            }

            for (int i = 0; i < 7; i++)
            {
                // A zigzag column of 7 trees. x alternates between 4080 and 4140, and y runs from
                // 2150 to 3170 in steps of 170.
                new WorldMapTree(trees, 4080+(i%2)*60, 2150 + i*170);
            }

            new WorldMapPalmTree(trees, 3870, 1600);

            new WorldMapRock1(trees, 4000, 1450);

            // Eight kind-5 flowers form a diamond around (3700, 1575). Their offsets are 100 on
            // the axes and 50 on the diagonals, and the kind-4 flower on the last line sits at the
            // centre.
            new WorldMapFlowerSpin(tilesLayer, 3700, 1475, 5, true);
            new WorldMapFlowerSpin(tilesLayer, 3650, 1525, 5, false);
            new WorldMapFlowerSpin(tilesLayer, 3750, 1525, 5, false);
            new WorldMapFlowerSpin(tilesLayer, 3600, 1575, 5, true);
            new WorldMapFlowerSpin(tilesLayer, 3800, 1575, 5, true);
            new WorldMapFlowerSpin(tilesLayer, 3650, 1625, 5, false);
            new WorldMapFlowerSpin(tilesLayer, 3750, 1625, 5, false);
            new WorldMapFlowerSpin(tilesLayer, 3700, 1675, 5, true);
            new WorldMapFlowerSpin(tilesLayer, 3700, 1575, 4, false);

            for (int i = 0; i < 14; i++)
            {
                // A row of 14 trees along the top, with x from 700 to 2650. y alternates between
                // 140 and 270 by the parity of i.
                new WorldMapTree(trees, 700 + i * 150, 140 + (i%2)*130);
            }

            new WorldMapFlowerSpin(tilesLayer, 2550, 1230, 1, true);

            new WorldMapBush(tilesLayer, 2150, 1100);

            for (int i = 0; i < 5; i++)
            {
                // Two columns of five trees, at x 860 and x 1120, with y from 470 to 1150 in steps
                // of 170.
                new WorldMapTree(trees, 860, 470 + i * 170);
                new WorldMapTree(trees, 1120, 470 + i * 170);
            }

            new WorldMapFinishingSpot(tilesLayer, 1620, 1150);

            new WorldMapFinishTinsel(trees, 1580, 850);

            // The balloons come in two pairs, one near x 1600 and one near x 1950. The two
            // balloons in each pair differ by one pixel in x, take opposite signs of 0.15, and
            // take different first and last integer arguments.
            new WorldMapFinishBalloon(trees, 1600, 1080, 1, -0.15f, 1);
            new WorldMapFinishBalloon(trees, 1601, 1080, 0, 0.15f, 30);

            new WorldMapFinishBalloon(trees, 1950, 1080, 1, -0.15f, 20);
            new WorldMapFinishBalloon(trees, 1951, 1080, 2, 0.15f, 50);

            new WorldMapBoomgate(trees, 1900, 2900);

            // BoardSpacesHashMap is static and shared beyond this map. It is reset before any
            // space is added here.
            BoardSpacesHashMap.reset();

            // Only the first call takes explicit grid coordinates (11, 15) and a second direction,
            // NONE. Later calls pass only a type and one direction until the WARP further down.
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.START, Direction.RIGHT, Direction.NONE, startPtX, startPtY);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NO_SPACE, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.FORWARD_4, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NO_SPACE, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NO_SPACE, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.MYSTERY_DICE, Direction.DOWN);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.DOWN);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.DOWN);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.BACK_2, Direction.DOWN);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.FORWARD_1, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.DOWN);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.DESERT_BOOMGATE, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.FORWARD_3, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.DOWN);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NO_SPACE, Direction.DOWN);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.BACK_1, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.WARP, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.MYSTERY_DICE, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.BACK_3, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NEW_DICE, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.FORWARD_3, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.WARP, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.MYSTERY_DICE, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.BACK_4, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NEW_DICE, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.FORWARD_4, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.BACK_1, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.ARROW_STICK, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.MYSTERY_DICE, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.BACK_4, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.FORWARD_2, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.WARP, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.MYSTERY_DICE, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.BACK_2, Direction.UP);
            // This WARP is the only space in the middle of the run that is given coordinates, (26,
            // 14), plus a second direction, LEFT.
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.WARP, Direction.RIGHT, Direction.LEFT, 26, 14);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.MYSTERY_DICE, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.FORWARD_4, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NEW_DICE, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.BACK_1, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.FORWARD_3, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.FORWARD_3, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.WARP, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.MYSTERY_DICE, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.BACK_3, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.FORWARD_2, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NEW_DICE, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.BACK_4, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.MYSTERY_DICE, Direction.UP);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.WARP, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.MYSTERY_DICE, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.LEFT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.BACK_3, Direction.DOWN);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NORMAL, Direction.DOWN);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.FORWARD_1, Direction.DOWN);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.BACK_7, Direction.RIGHT);
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NO_SPACE, Direction.RIGHT);
            // FINISH takes Direction.NONE as its only direction and ends the run of
            // single-direction spaces.
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.FINISH, Direction.NONE);
            // After FINISH, one more NO_SPACE is added with its own coordinates (14, 20) and the
            // direction pair DOWN, UP.
            BoardSpacesHashMap.addSpace(gridLayer, BoardSpaceType.NO_SPACE, Direction.DOWN, Direction.UP, 14, 20);

            // The Avatar is created on the tree layer after all board spaces have been added.
            new Avatar(trees);

            return m;
        }

    }
}
