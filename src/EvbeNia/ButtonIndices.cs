/*
 * Positions of the dash, throw and steal keys in PlayerID.ActionKeys.
 */
using UnityEngine;

namespace EvbeNia {
	public static class ButtonIndices {
        public static int Dash = 0;
        public static int Throw = 1;
        public static int Steal = 2;
    }
}
