/*
 * Fixed character names, indexed by PlayerType in PlayerID so their order must match that enum,
 * plus a list of body part names.
 */
using UnityEngine;

namespace EvbeNia {
    public static class SyrovanNames {
		private static string[] names = { "Patch", "Ebil", "Burnie", "Wisp" };

		private static string[] bodyParts = { "Body", "Head", "Icon", "Arm", "Eyes" };

		public static string[] Names
		{
			get
			{
				return names;
			}
		}

		public static string[] BodyParts
		{
			get
			{
				return bodyParts;
			}
		}
	}
}
