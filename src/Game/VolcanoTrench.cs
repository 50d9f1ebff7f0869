/*
 * Builds the volcano board: a fixed-size world map with its camera near the start, six layers of
 * scenery and decorations, and the chains of board spaces players move along. Scenery is placed at
 * hard-coded positions, while board spaces are placed through a static table using much smaller
 * coordinates that begin at the start point constants. The table is reset and then refilled in
 * call order, so createMap replaces any board built before it. Only createMap is public, and each
 * call returns a new WorldMap.
 */
using AvatarParty.World;
using Microsoft.Xna.Framework;
using AvatarParty.Avatars;
using AvatarParty.BoardSpace;
using AvatarParty.Misc;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace AvatarParty.Game
{
    public static class VolcanoTrench
    {
        /// <summary>
        /// Start space coordinates in the units addSpace takes, far smaller than the scenery
        /// positions. The second group at the end also uses startPtY, so its first space is on the
        /// same row at column 24, which is 13 columns to the right.
        /// </summary>
        private const int startPtX = 11;
        private const int startPtY = 18;

        /// <summary>
        /// Map size in the same units as the scenery positions below. Both the WorldMap constructor
        /// and the grass loop read these values, so changing them also changes how many grass tiles
        /// are laid.
        /// </summary>
        private const int mapWidth = 5500;
        private const int mapHeight = 4000;

        public static WorldMap createMap() {

            WorldMap map = new WorldMap(VolcanoTrench.mapWidth, VolcanoTrench.mapHeight);
            // The camera starts at (1450, 2500), close to the starting spot that is placed at
            // (1500, 2600) below.
            map.moveCameraTo(1450, 2500);

            // Layers are created in this fixed order and then passed to each piece. The layer a
            // piece is given, not where its line sits, decides which group the piece joins.
            WorldMapLayer layerGrass1 = map.addLayerToMap();
            WorldMapLayer layerTiles = map.addLayerToMap();
            WorldMapLayer layerDirtStrips = map.addLayerToMap();
            WorldMapLayer layerBridges = map.addLayerToMap();
            WorldMapLayer layerSpaces = map.addLayerToMap();
            WorldMapLayer layerItems = map.addLayerToMap();

            // Lays grass every 700 units. x runs from 0 to 4900 (8 columns) and y from 0 to 3500
            // (6 rows), which gives 48 tiles whose origins all lie inside the 5500 by 4000 map.
            for (int x = 0; x < VolcanoTrench.mapWidth; x += 700)
                for (int y = 0; y < VolcanoTrench.mapHeight; y += 700) {
                    // The new object is not stored. Like every piece below, it can only take
                    // effect through what its constructor does with the layer it is given.
                    new WorldMapGrass(layerGrass1, x, y);
                }

            // The starting spot here is scenery on the tile layer; the START board space is added
            // later through the board space table.
            new WorldMapStartingSpot(layerTiles, 1500, 2600);

            // Four torches frame the starting spot: x 1420 and 1820 sit symmetrically about 1620,
            // at rows 2360 and 2640.
            new WorldMapTorch(layerItems, 1420, 2360);
            new WorldMapTorch(layerItems, 1820, 2360);

            new WorldMapTorch(layerItems, 1420, 2640);
            new WorldMapTorch(layerItems, 1820, 2640);

            // The eastern lava strip spans x 2320 to 2906 and is 4032 tall, slightly more than the
            // 4000 map height. The dirt edges at 2300 and 2890 line its two sides and pass
            // opposite flags.
            new WorldMapLava(layerTiles, new Rectangle(2320, 0, 586, 4032), 987636);

            new WorldMapDirtEdge(layerDirtStrips, 2300, 0, false);
            new WorldMapDirtEdge(layerDirtStrips, 2890, 0, true);
            new WorldMapDirtEdge(layerDirtStrips, 1300, 0, true);

            // The western lava strip spans x 850 to 1320. Only its eastern side gets a dirt edge,
            // the one at 1300 added above.
            new WorldMapLava(layerTiles, new Rectangle(850, 0, 470, 4032), 987635);

            // All four bridges share x 2220 across the eastern strip. Each shadow below sits at
            // its bridge's position plus (100, 200) and goes on the dirt strip layer rather than
            // the bridge layer.
            new WorldMapBridge(layerBridges, 2220, 670);
            new WorldMapBridge(layerBridges, 2220, 1250);
            new WorldMapBridge(layerBridges, 2220, 1680);
            new WorldMapBridge(layerBridges, 2220, 2840);

            new WorldMapBridgeShadow(layerDirtStrips, 2320, 870);
            new WorldMapBridgeShadow(layerDirtStrips, 2320, 1450);
            new WorldMapBridgeShadow(layerDirtStrips, 2320, 1880);
            new WorldMapBridgeShadow(layerDirtStrips, 2320, 3040);

            // A torch avenue: pairs step 130 apart from y 1180 up to 790 and alternate between x
            // 1625/1915 and 1605/1935, so every pair is centred on x 1770.
            new WorldMapTorch(layerItems, 1625, 1180);
            new WorldMapTorch(layerItems, 1915, 1180);

            new WorldMapTorch(layerItems, 1605, 1050);
            new WorldMapTorch(layerItems, 1935, 1050);

            new WorldMapTorch(layerItems, 1625, 920);
            new WorldMapTorch(layerItems, 1915, 920);

            new WorldMapTorch(layerItems, 1605, 790);
            new WorldMapTorch(layerItems, 1935, 790);

            new WorldMapRock1(layerItems, 2150, 1100);
            new WorldMapRock1(layerItems, 3270, 2870);

            new WorldMapTorch(layerItems, 2950, 1400);

            new WorldMapPebble(layerItems, 2984, 2520);
            new WorldMapTorch(layerItems, 4030, 2350);
            new WorldMapPebble(layerItems, 3060, 1190);

            // Lava cracks go on the dirt strip layer, shared with the dirt edges and bridge
            // shadows, rather than on the item layer.
            new WorldMapLavaCrack(layerDirtStrips, 3550, 1630, "2");
            new WorldMapLavaCrack(layerDirtStrips, 3060, 480, "3");
            new WorldMapLavaCrack(layerDirtStrips, 4380, 690, "3");
            new WorldMapLavaCrack(layerDirtStrips, 3030, 910, "1");
            new WorldMapLavaCrack(layerDirtStrips, 1700, 370, "2");
            new WorldMapLavaCrack(layerDirtStrips, 3860, 310, "1");

            new WorldMapRock1(layerItems, 3960, 730);
            new WorldMapRock1(layerItems, 3580, 2360);


            // Finish area: the finishing spot goes on the tile layer with two pairs of balloons on
            // the item layer. In each pair the x values differ by one, the 0.15 values have
            // opposite signs, and the trailing integers differ.
            new WorldMapFinishingSpot(layerTiles, 4520, 1295);
            new WorldMapFinishBalloon(layerItems, 4560, 1040, 0, -0.15f, 1);
            new WorldMapFinishBalloon(layerItems, 4561, 1040, 2, +0.15f, 30);

            new WorldMapFinishBalloon(layerItems, 4750, 1040, 2, -0.15f, 20);
            new WorldMapFinishBalloon(layerItems, 4751, 1040, 1, +0.15f, 50);


            new WorldMapTorch(layerItems, 3500, 1100);

            new WorldMapTorch(layerItems, 4380, 900);

            // Each arrow stick matches a board space type used once in the main path, at indices
            // 16, 27 and 54.
            new WorldMapArrowStick1(layerItems, 3200, 2360);
            new WorldMapArrowStick2(layerItems, 3200, 1070);
            new WorldMapArrowStick3(layerItems, 3460, 490);

            // Heat sparks take only a layer and no position.
            new WorldMapHeatSparks(layerItems);

            // The board space table is static and shared, so it is cleared before adding; without
            // this, spaces from an earlier board would remain alongside these.
            BoardSpacesHashMap.reset();

            // Main path of 69 spaces, numbered 0 to 68 in the trailing comments. Only this first
            // call passes coordinates plus a second direction, NONE. The calls after it pass only
            // a type and one direction, so call order is part of the layout, and the trailing
            // indices stay right only if lines keep their order.
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.START, Direction.RIGHT, Direction.NONE, startPtX, startPtY); // 0
            // NO_SPACE appears only here and at index 67, each placed straight after an end of the
            // path.
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NO_SPACE, Direction.RIGHT); // 1
            // Jump types on both paths are FORWARD_1 to FORWARD_4, BACK_1 to BACK_4, and BACK_6 at
            // main index 66.
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.FORWARD_4, Direction.RIGHT); // 2
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.DOWN); // 3
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.DOWN); // 4
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.MYSTERY_DICE, Direction.RIGHT); // 5
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.RIGHT); // 6
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.RIGHT); // 7
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.BACK_2, Direction.RIGHT); // 8
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NEW_DICE, Direction.RIGHT); // 9
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.RIGHT); // 10
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.BACK_1, Direction.RIGHT); // 11
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.UP); // 12
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.UP); // 13
            // WARP appears at main indices 14, 29, 50 and 63, and at index 19 of the second group.
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.WARP, Direction.RIGHT); // 14
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.RIGHT); // 15
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.ARROW_STICK_1, Direction.UP); // 16
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.UP); // 17
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.UP); // 18
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.BACK_3, Direction.UP); // 19
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.UP); // 20
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.UP); // 21
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.FORWARD_3, Direction.UP); // 22
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.MYSTERY_DICE, Direction.UP); // 23
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.UP); // 24
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.LEFT); // 25
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.BACK_2, Direction.LEFT); // 26
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.ARROW_STICK_2, Direction.LEFT); // 27
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.LEFT); // 28
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.WARP, Direction.LEFT); // 29
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.FORWARD_3, Direction.LEFT); // 30
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.LEFT); // 31
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.LEFT); // 32
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.LEFT); // 33
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.MYSTERY_DICE, Direction.DOWN); // 34
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.LEFT); // 35
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.BACK_4, Direction.LEFT); // 36
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.FORWARD_2, Direction.UP); // 37
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NEW_DICE, Direction.UP); // 38
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.UP); // 39
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.UP); // 40
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.BACK_2, Direction.UP); // 41
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.RIGHT); // 42
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.RIGHT); // 43
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.FORWARD_3, Direction.RIGHT); // 44
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.FORWARD_1, Direction.RIGHT); // 45
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.RIGHT); // 46
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.RIGHT); // 47
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.MYSTERY_DICE, Direction.RIGHT); // 48
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.BACK_2, Direction.RIGHT); // 49
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.WARP, Direction.RIGHT); // 50
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NEW_DICE, Direction.RIGHT); // 51
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.RIGHT); // 52
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.MYSTERY_DICE, Direction.RIGHT); // 53
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.ARROW_STICK_3, Direction.RIGHT); // 54
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.UP); // 55
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.FORWARD_3, Direction.RIGHT); // 56
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.BACK_2, Direction.RIGHT); // 57
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.RIGHT); // 58
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.RIGHT); // 59
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.DOWN); // 60
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.MYSTERY_DICE, Direction.DOWN); // 61
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.BACK_3, Direction.DOWN); // 62
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.WARP, Direction.DOWN); // 63
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.FORWARD_2, Direction.DOWN); // 64
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.RIGHT); // 65
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.BACK_6, Direction.RIGHT); // 66
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NO_SPACE, Direction.RIGHT); // 67
            // FINISH closes the main path and is the only space in either group whose sole
            // direction is NONE.
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.FINISH, Direction.NONE); // 68

            // A second group of 28 spaces, numbered 0 to 27, restarts its own count. Like the
            // start call, this call and the calls at (21, 10) and (24, 6) pass a second direction
            // and coordinates; this one is at column 24 on the start row, with LEFT as its second
            // direction.
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.FORWARD_2, Direction.RIGHT, Direction.LEFT, 24, startPtY); // 0
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.RIGHT); // 1
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.MYSTERY_DICE, Direction.UP); // 2
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.UP); // 3
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.BACK_1, Direction.UP); // 4
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NEW_DICE, Direction.UP); // 5
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.LEFT); // 6
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.LEFT); // 7
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.FORWARD_2, Direction.LEFT); // 8
            // Coordinates are passed mid-group here with DOWN and UP. The entries after it, and
            // those after index 22, again carry only a type and a direction.
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.FORWARD_3, Direction.DOWN, Direction.UP, 21, 10); // 9
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.DOWN); // 10
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NEW_DICE, Direction.LEFT); // 11
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.LEFT); // 12
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.LEFT); // 13
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.MYSTERY_DICE, Direction.LEFT); // 14
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.BACK_3, Direction.LEFT); // 15
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.FORWARD_1, Direction.LEFT); // 16
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.LEFT); // 17
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.LEFT); // 18
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.WARP, Direction.LEFT); // 19
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.UP); // 20
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.UP); // 21
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.FORWARD_1, Direction.DOWN, Direction.UP, 24, 6); // 22
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.RIGHT); // 23
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.BACK_1, Direction.RIGHT); // 24
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.RIGHT); // 25
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.NORMAL, Direction.RIGHT); // 26
            // The second group ends on BACK_4 rather than on a FINISH space.
            BoardSpacesHashMap.addSpace(layerSpaces, BoardSpaceType.BACK_4, Direction.RIGHT); // 27

            // The avatar goes on the item layer and is created only after all spaces have been
            // added.
            new AvatarParty.BoardSpace.BoardRenderer.Avatar(layerItems);

            return map;
        }
    }
}
