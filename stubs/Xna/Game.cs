// Stand-in for the XNA Framework 3.1 game host (no registry serves XNA 3.1).
// Run() initializes as XNA orders it, then runs one unpaced frame (Update, Draw) per line
// of the pad script on standard input, until Exit() or the end of the script.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
	/// <summary>
	/// This GameTime carries nothing, while XNA's reports elapsed and total game time and real
	/// time.
	/// </summary>
	public class GameTime { }

	public interface IGameComponent { void Initialize(); }

	public class GameComponent : IGameComponent
	{
		public GameComponent(Game game) { }
		public virtual void Initialize() { }
		public virtual void Update(GameTime gameTime) { }
	}

	public class GameComponentCollection : Collection<IGameComponent> { }

	public class Game
	{
		internal GraphicsDeviceManager m_GraphicsManager;
		bool m_Exit;

		public Game()
		{
			Components = new GameComponentCollection();
			Content = new ContentManager(null);
		}

		public GameComponentCollection Components { get; private set; }
		public ContentManager Content { get; private set; }
		public GraphicsDevice GraphicsDevice { get { return m_GraphicsManager.GraphicsDevice; } }
		/// <summary>
		/// Here it defaults to false and is never read, so every frame runs unpaced; in XNA it
		/// defaults to true and runs Update at a fixed step.
		/// </summary>
		public bool IsFixedTimeStep { get; set; }

		public void Run()
		{
			m_GraphicsManager.CreateDevice();
			Initialize();
			GameTime time = new GameTime();
			ScreenTrace.Reset();
			while (!m_Exit && GamePad.NextFrame())
			{
				ScreenTrace.BeginFrame();
				Update(time);
				if (m_Exit) break;
				Draw(time);
				ScreenTrace.EndFrame();
			}
			UnloadContent();
		}

		public void Exit() { m_Exit = true; }

		protected virtual void Initialize()
		{
			foreach (IGameComponent component in Components) component.Initialize();
			LoadContent();
		}
		protected virtual void LoadContent() { }
		protected virtual void UnloadContent() { }
		protected virtual void Update(GameTime gameTime)
		{
			foreach (IGameComponent component in Components)
			{
				GameComponent c = component as GameComponent;
				if (c != null) c.Update(gameTime);
			}
		}
		protected virtual void Draw(GameTime gameTime) { }
	}

	public class GraphicsDeviceInformation
	{
		public PresentationParameters PresentationParameters { get; } = new PresentationParameters();
	}

	public class PreparingDeviceSettingsEventArgs : EventArgs
	{
		public PreparingDeviceSettingsEventArgs(GraphicsDeviceInformation information) { GraphicsDeviceInformation = information; }
		public GraphicsDeviceInformation GraphicsDeviceInformation { get; private set; }
	}

	public class GraphicsDeviceManager
	{
		public GraphicsDeviceManager(Game game) { game.m_GraphicsManager = this; }

		public event EventHandler<PreparingDeviceSettingsEventArgs> PreparingDeviceSettings;
		public GraphicsDevice GraphicsDevice { get; private set; }

		internal void CreateDevice()
		{
			GraphicsDeviceInformation info = new GraphicsDeviceInformation();
			info.PresentationParameters.BackBufferWidth = 800;
			info.PresentationParameters.BackBufferHeight = 600;
			if (PreparingDeviceSettings != null) PreparingDeviceSettings(this, new PreparingDeviceSettingsEventArgs(info));
			GraphicsDevice = new GraphicsDevice(info.PresentationParameters);
		}
	}

	// The screen trace: each frame's 2D picture (sprites and strings in drawing order) is
	// printed when it differs from the previous frame's; each cue played is printed at once.
	internal static class ScreenTrace
	{
		static int m_Frame;
		static List<string> m_Picture = new List<string>();
		static string m_Last = "";

		internal static void Reset() { m_Frame = 0; m_Last = ""; m_Picture.Clear(); }
		internal static void BeginFrame() { m_Frame++; m_Picture.Clear(); }
		internal static void Add(string item) { m_Picture.Add(item); }
		internal static void Sound(string name) { Console.WriteLine("frame " + m_Frame + ": sound " + name); }

		internal static void EndFrame()
		{
			string picture = string.Join(" ", m_Picture);
			if (picture != m_Last) Console.WriteLine("frame " + m_Frame + ": " + picture);
			m_Last = picture;
			m_Picture.Clear();
		}
	}
}
