// Stand-in for XNA Framework 3.1 input (no registry serves XNA 3.1). PlayerIndex.One follows the
// pad script on standard input, one line a frame ("40: LS=0,1 RT A" holds for 40 frames);
// the other three pads are not connected.
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework.Input
{
	public enum ButtonState { Released, Pressed }

	public struct GamePadButtons
	{
		public ButtonState A { get; internal set; }
		public ButtonState B { get; internal set; }
		public ButtonState X { get; internal set; }
		public ButtonState Y { get; internal set; }
		public ButtonState Start { get; internal set; }
		public ButtonState Back { get; internal set; }
		public ButtonState LeftShoulder { get; internal set; }
		public ButtonState RightShoulder { get; internal set; }
		public ButtonState LeftStick { get; internal set; }
		public ButtonState RightStick { get; internal set; }
	}

	public struct GamePadDPad
	{
		public ButtonState Up { get; internal set; }
		public ButtonState Down { get; internal set; }
		public ButtonState Left { get; internal set; }
		public ButtonState Right { get; internal set; }
	}

	public struct GamePadThumbSticks
	{
		public Vector2 Left { get; internal set; }
		public Vector2 Right { get; internal set; }
	}

	public struct GamePadTriggers
	{
		public float Left { get; internal set; }
		public float Right { get; internal set; }
	}

	public struct GamePadState
	{
		public GamePadButtons Buttons { get; internal set; }
		public GamePadDPad DPad { get; internal set; }
		public GamePadThumbSticks ThumbSticks { get; internal set; }
		public GamePadTriggers Triggers { get; internal set; }
	}

	public static class GamePad
	{
		static GamePadState m_State;
		static string m_Line;
		static int m_Hold;

		public static GamePadState GetState(PlayerIndex playerIndex)
		{
			// XNA applies its default independent-axes dead zone to the sticks, while this stub
			// returns the script's values unchanged. Any player but One gets an all-released,
			// centered state.
			return playerIndex == PlayerIndex.One ? m_State : new GamePadState();
		}

		public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
		{
			return playerIndex == PlayerIndex.One;
		}

		// Called once a frame by the game loop; false at the end of the pad script.
		internal static bool NextFrame()
		{
			if (m_Hold <= 0)
			{
				string line = Console.In.ReadLine();
				if (line == null) { m_State = new GamePadState(); return false; }
				m_Hold = 1;
				int colon = line.IndexOf(':');
				if (colon > 0 && int.TryParse(line.Substring(0, colon).Trim(), out m_Hold)) line = line.Substring(colon + 1);
				m_Line = line;
			}
			m_Hold--;
			m_State = Parse(m_Line);
			return true;
		}

		static GamePadState Parse(string line)
		{
			GamePadButtons b = new GamePadButtons();
			GamePadDPad d = new GamePadDPad();
			GamePadThumbSticks s = new GamePadThumbSticks();
			GamePadTriggers t = new GamePadTriggers();
			foreach (string word in line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
			{
				switch (word)
				{
					case "A": b.A = ButtonState.Pressed; break;
					case "B": b.B = ButtonState.Pressed; break;
					case "X": b.X = ButtonState.Pressed; break;
					case "Y": b.Y = ButtonState.Pressed; break;
					case "Start": b.Start = ButtonState.Pressed; break;
					case "Back": b.Back = ButtonState.Pressed; break;
					case "LeftShoulder": b.LeftShoulder = ButtonState.Pressed; break;
					case "RightShoulder": b.RightShoulder = ButtonState.Pressed; break;
					case "LeftStick": b.LeftStick = ButtonState.Pressed; break;
					case "RightStick": b.RightStick = ButtonState.Pressed; break;
					case "Up": d.Up = ButtonState.Pressed; break;
					case "Down": d.Down = ButtonState.Pressed; break;
					case "Left": d.Left = ButtonState.Pressed; break;
					case "Right": d.Right = ButtonState.Pressed; break;
					case "LT": t.Left = 1.0f; break;
					case "RT": t.Right = 1.0f; break;
					default:
						if (word.StartsWith("LS=")) s.Left = Stick(word);
						else if (word.StartsWith("RS=")) s.Right = Stick(word);
						break;
				}
			}
			GamePadState state = new GamePadState();
			state.Buttons = b; state.DPad = d; state.ThumbSticks = s; state.Triggers = t;
			return state;
		}

		static Vector2 Stick(string word)
		{
			string[] xy = word.Substring(3).Split(',');
			return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
		}
	}
}
