// Stand-in for XInputDotNetPure: GamePad.GetState gives what the host set for that pad (no pad
// connected unless the host connects one; a disconnected pad reads all buttons released and the
// sticks at zero), and SetVibration keeps and logs the motor values.
using UnityEngine;

namespace XInputDotNetPure
{
	public enum PlayerIndex { One, Two, Three, Four }
	public enum ButtonState { Released, Pressed }

	public struct GamePadButtons { public ButtonState A, B, X; }
	public struct GamePadThumbSticks
	{
		public StickValue Left;
		public struct StickValue { public float X, Y; }
	}
	public struct GamePadState
	{
		public bool IsConnected;
		public GamePadButtons Buttons;
		public GamePadThumbSticks ThumbSticks;
	}

	public static class GamePad
	{
		internal sealed class Pad { internal bool IsConnected; internal GamePadButtons buttons; internal Vector2 stick; internal float left, right; }
		internal static Pad[] pads = NewPads();
		static Pad[] NewPads() => new[] { new Pad(), new Pad(), new Pad(), new Pad() };
		internal static void Clear() => pads = NewPads();

		internal static void SetButton(int index, string button, bool pressed)
		{
			var state = pressed ? ButtonState.Pressed : ButtonState.Released;
			ref var b = ref pads[index].buttons;
			if (button == "A") b.A = state; else if (button == "B") b.B = state; else if (button == "X") b.X = state;
		}

		public static GamePadState GetState(PlayerIndex index)
		{
			var pad = pads[(int)index];
			if (!pad.IsConnected) return new GamePadState();
			var state = new GamePadState { IsConnected = true, Buttons = pad.buttons };
			state.ThumbSticks.Left.X = pad.stick.x;
			state.ThumbSticks.Left.Y = pad.stick.y;
			return state;
		}

		public static void SetVibration(PlayerIndex index, float leftMotor, float rightMotor)
		{
			pads[(int)index].left = leftMotor;
			pads[(int)index].right = rightMotor;
			Engine.Log($"Rumble: pad {(int)index} left {leftMotor} right {rightMotor}");
		}
	}
}
