/*
 * Keeps a name-to-texture table of every sprite the game draws. LoadAllContent must run once,
 * before any GetSprite call, and loads each listed asset through the ContentManager under its own
 * name. GetSprite then returns the loaded texture.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace AvatarParty
{
	public static class WorldSpriteHashtable
	{

		/// <summary>
		/// Each name is both the content asset path and the lookup key; names with "spaces/" load
		/// from that subfolder and must be requested with the prefix.
		/// </summary>
		private static string[] allSprites = {

		      "whitepixel", "button-a", "button-b", "button-x", "button-y", "button-start",
            "greentick", "redx",
            "dialog-arrow", "dice-1", "dice-2", "dice-3", "dice-4", "dice-5", "dice-6", "dice-back", "dice-fwd",
            "turnsummaryheader", "finished",
            "avatarshadow",

		      "grass", "tree", "rock1", "desertsand", "palmtree", "flower1", "flower2", "flower3", "flower4", "flower5",
		      "water", "dirtpatch", "bridge", "startspace", "bush", "torch", "torchflame1", "torchflame2", "finishtinsel",
		      "balloon-red", "balloon-green", "balloon-blue", "finishspace", "triviabackdrop", "boomgate1", "boomgate2",
		      "arrowstick1", "arrowstick2", "arrowstick3", "summarybg", "bluebg", "skybox1", "dirt", "pebble", "lavachunk1",
		      "lavachunk2", "lavachunk3", "lavachunk4", "lavachunk5", "lavachunk6", "lavachunk7", "lavachunk8", "lavachunk9",
		      "lavachunk10", "lavachunk11", "lavashadow", "bridgeshadow", "lavacrack1", "lavacrack1glow", "lavacrack2",
		      "lavacrack2glow", "lavacrack3", "lavacrack3glow", "heatspark1", "heatspark1glow", "heatspark2", "heatspark2glow",
		      "heatspark3", "heatspark3glow", "earthmap1k", "earthbump1k", "starfield", "earth-glow",

		      "avatarsignin-platform", "avatarsignin-placeholder", "avatarsignin-comp", "selectarrow",
		      "avatarsignin-error", "avatarsignin-errorarrow",

            "loadingorb", "onlinespeaker-off", "onlinespeaker-on", "brboxart", "boxartshadow", "titlescreen-bg", "logo",
		      "androcover2",

            "spaces/blank", "spaces/moveback", "spaces/moveforward", "spaces/warp", "spaces/mysterydice",
            "spaces/newdice"
		   };

		private static Dictionary<string, Texture2D> spriteTable = new Dictionary<string, Texture2D>();

		/// <summary>
		/// Dictionary.Add throws on a key it already holds, so a second call, or a name listed
		/// twice, fails partway through loading.
		/// </summary>
		public static void LoadAllContent(ContentManager contentMan) {

		   for (int a=0;a < allSprites.Length;a++) {
		      Texture2D sprite = contentMan.Load<Texture2D>(allSprites[a]);
		      spriteTable.Add(allSprites[a], sprite);
		   }
		}

		/// <summary>
		/// The indexer throws KeyNotFoundException for an unlisted name, or for any name before
		/// LoadAllContent has run.
		/// </summary>
		public static Texture2D GetSprite(string id) {
		   return spriteTable[id];
		}

	}


}
