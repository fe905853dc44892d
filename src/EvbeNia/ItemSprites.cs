/*
 * Loads every sprite under Sprites/ItemSprites into a list indexed by item type; on failure the
 * exception is logged and the earlier list, empty at first, is kept.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace EvbeNia {
	public static class ItemSprites {
		private static List<Sprite> itemSpriteList = new List<Sprite>();

		public static void Init() {
			try {
				itemSpriteList = Resources.LoadAll("Sprites/ItemSprites", typeof (Sprite)).Cast<Sprite>().ToList();
			} catch (System.Exception e) {
				Debug.Log(e);
			}
		}

		public static List<Sprite> ItemSpriteList {
			get {
				return itemSpriteList;
			}
		}
	}
}
