/*
 * Plain mutable pair of a width and a height.
 */
using UnityEngine;

namespace EvbeNia {
	public class PentagrabResolution {
		public int width;
		public int height;

		public PentagrabResolution(int w, int h) {
			width = w;
			height = h;
		}
	}
}
