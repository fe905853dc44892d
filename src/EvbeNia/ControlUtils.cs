/*
 * Shared static counters for how many keyboard and controller slots are claimed, plus which of the
 * four XInput pads were seen connected.
 */
using UnityEngine;
using XInputDotNetPure;

namespace EvbeNia {
	public class ControlUtils {

		public ControlUtils() {
		}

		private static bool[] connected = new bool[4];
		private static int keyboardSpots = 0;
		private static int controllerSpots = 0;
		private static int maxKeyboardSpots = 2;

		public static int NumberOfControllers() {
			int count = 0;
			// Only sets flags for pads found now; entries for pads not found keep their earlier
			// values.
			for(int i = 0; i < 4; i++) {
				if(GamePad.GetState((PlayerIndex)i).IsConnected) {
					count += 1;
					connected[i] = true;
				}
			}
			return count;
		}

		/// <summary>
		/// Resets both slot counts but leaves Connected untouched.
		/// </summary>
		public static void Nullify() {
			controllerSpots = 0;
			keyboardSpots = 0;
		}

		public static bool[] Connected
		{
			get
			{
				return connected;
			}

			set
			{
				connected = value;
			}
		}

		public static int KeyboardSpots
		{
			get
			{
				return keyboardSpots;
			}

			set
			{
				keyboardSpots = value;
			}
		}

		public static int ControllerSpots
		{
			get
			{
				return controllerSpots;
			}

			set
			{
				controllerSpots = value;
			}
		}

		public static int MaxKeyboardSpots
		{
			get
			{
				return maxKeyboardSpots;
			}
		}
	}
}
