/*
 * Fixed tables of input names and key codes for up to four players, one entry per slot. Keyboard
 * players index the keyboard tables with their claimed keyboard spot, so slot 0 is WASD with
 * Space, LeftControl and LeftShift, and slot 1 is the arrows with Return, RightControl and
 * RightShift. The axis names are Unity Input Manager axes read through Input.GetAxis. The
 * controller tables are reached only through instance properties, while the keyboard ones are
 * static.
 */
using UnityEngine;
using XInputDotNetPure;

namespace EvbeNia {
	public class ControlSchemes {

		public ControlSchemes() {
		}

		/// <summary>
		/// Holds a fixed pair of strings: a horizontal then a vertical axis, or a left then a right
		/// trigger.
		/// </summary>
		public class String2d {
			private string[] strings = new string[2];

			public String2d(string firstString, string secondString) {
				strings[0] = firstString;
				strings[1] = secondString;
			}

			/// <summary>
			/// Returns the internal array itself, so writing to it changes the shared scheme.
			/// </summary>
			public string[] Strings
			{
				get
				{
					return strings;
				}
			}
		}

		/// <summary>
		/// The fourth keyboard slot uses joystick 1 axes and buttons, so it overlaps the first
		/// controller entry.
		/// </summary>
		private static String2d[] keyboardSchemes = { new String2d("Horizontal_WASD", "Vertical_WASD"),
													  new String2d("Horizontal_ARROWS", "Vertical_ARROWS"),
													  new String2d("Horizontal_NumPad", "Vertical_NumPad"),
													  new String2d("Horizontal_J1", "Vertical_J1")};

		private static String2d[] controllerSchemes = { new String2d("Horizontal_J1", "Vertical_J1"),
												 new String2d("Horizontal_J2", "Vertical_J2"),
												 new String2d("Horizontal_J3", "Vertical_J3"),
												 new String2d("Horizontal_J4", "Vertical_J4") };

		/// <summary>
		/// Button columns stay the same on every joystick: Button0 steals, Button1 dashes and
		/// Button2 throws.
		/// </summary>
		private static KeyCode[] keyboardStealButtons = { KeyCode.LeftShift, KeyCode.RightShift, KeyCode.KeypadPlus, KeyCode.Joystick1Button0 };
		private static KeyCode[] controllerStealButtons = { KeyCode.Joystick1Button0, KeyCode.Joystick2Button0, KeyCode.Joystick3Button0, KeyCode.Joystick4Button0 };

		private static KeyCode[] keyboardDashButtons = { KeyCode.Space, KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Joystick1Button1 };
		private static KeyCode[] controllerDashButtons = { KeyCode.Joystick1Button1, KeyCode.Joystick2Button1, KeyCode.Joystick3Button1, KeyCode.Joystick4Button1 };

		private static KeyCode[] keyboardThrowButtons = { KeyCode.LeftControl, KeyCode.RightControl, KeyCode.Keypad0, KeyCode.Joystick1Button2 };
		private static KeyCode[] controllerThrowButtons = { KeyCode.Joystick1Button2, KeyCode.Joystick2Button2, KeyCode.Joystick3Button2, KeyCode.Joystick4Button2 };

		/// <summary>
		/// Left and right trigger axis names for each of the four joysticks.
		/// </summary>
		private static String2d[] triggerControls = {	new String2d("LTrigger_J1", "RTrigger_J1"),
														new String2d("LTrigger_J2", "RTrigger_J2"),
														new String2d("LTrigger_J3", "RTrigger_J3"),
														new String2d("LTrigger_J4", "RTrigger_J4")};

		public static String2d[] KeyboardSchemes
		{
			get
			{
				return keyboardSchemes;
			}
		}

		public String2d[] ControllerSchemes
		{
			get
			{
				return controllerSchemes;
			}
		}

		public static KeyCode[] KeyboardStealButtons
		{
			get
			{
				return keyboardStealButtons;
			}
		}

		public static KeyCode[] KeyboardDashButtons
		{
			get
			{
				return keyboardDashButtons;
			}
		}

		public static KeyCode[] KeyboardThrowButtons
		{
			get
			{
				return keyboardThrowButtons;
			}
		}

		public KeyCode[] ControllerStealButtons
		{
			get
			{
				return controllerStealButtons;
			}
		}

		public KeyCode[] ControllerDashButtons
		{
			get
			{
				return controllerDashButtons;
			}
		}

		public KeyCode[] ControllerThrowButtons
		{
			get
			{
				return controllerThrowButtons;
			}
		}

		public String2d[] TriggerControls
        {
			get
			{
				return triggerControls;
			}
		}
	}

}
