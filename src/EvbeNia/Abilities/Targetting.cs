/*
 * Turns an aim direction into a throw point range units from the player, then clamps that point
 * inside the arena rectangle.
 */
using UnityEngine;

namespace EvbeNia.Abilities {
	public class Targetting {
		public Targetting() {
		}

		public static Vector3 CalculateTarget(float range, Vector3 playerPos, Vector2 playerInput) {
			playerInput.Normalize();
			playerInput *= range;
			Vector3 target = new Vector3(playerPos.x + playerInput.x, playerPos.y + playerInput.y, 0.0f);
			ContainTarget(ref target);
			return target;
		}

		public static void ContainTarget(ref Vector3 target) {
			// The arena spans x -9.65 to 9.65 and y -5.3 to 3.45; a point past an edge is pulled
			// 0.5 inside it, e.g. x 12 becomes 9.15.
			Rect arenaRect = new Rect(-9.65f, -5.3f, 19.3f, 8.75f);
			if(target.x < arenaRect.xMin) {
				target.x = arenaRect.xMin + 0.5f;
			}
			if(target.x > arenaRect.xMax) {
				target.x = arenaRect.xMax - 0.5f;
			}
			if(target.y > arenaRect.yMax) {
				target.y = arenaRect.yMax - 0.5f;
			}
			if(target.y < arenaRect.yMin) {
				target.y = arenaRect.yMin + 0.5f;
			}
		}
	}
}
