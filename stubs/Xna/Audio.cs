// Stand-in for XNA Framework 3.1 XACT audio (no registry serves XNA 3.1): the engine, wave and
// sound banks open their files (which must exist); a cue played is printed in the screen trace.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
	public enum AudioStopOptions { AsAuthored, Immediate }

	public class AudioEngine
	{
		public AudioEngine(string settingsFile) { Open(settingsFile); }
		public AudioCategory GetCategory(string name) { return new AudioCategory(); }
		public void Update() { }

		// XACT files are opened by path beside the program, '\' read as '/'.
		internal static void Open(string file)
		{
			string path = Path.Combine(AppContext.BaseDirectory, file.Replace('\\', '/'));
			if (!File.Exists(path)) throw new FileNotFoundException("XACT file not found", path);
		}
	}

	public class WaveBank
	{
		public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename) { AudioEngine.Open(nonStreamingWaveBankFilename); }
	}

	public class SoundBank
	{
		public SoundBank(AudioEngine audioEngine, string filename) { AudioEngine.Open(filename); }
		public Cue GetCue(string name) { return new Cue(name); }
	}

	public class Cue
	{
		string m_Name;
		internal Cue(string name) { m_Name = name; }
		public void Play() { ScreenTrace.Sound(m_Name); }
		/// <summary>
		/// This stub ignores listener and emitter; in XNA, Apply3D positions the cue's sound in 3D.
		/// </summary>
		public void Apply3D(AudioListener listener, AudioEmitter emitter) { }
	}

	public struct AudioCategory
	{
		public void SetVolume(float volume) { }
		public void Stop(AudioStopOptions options) { }
	}

	public class AudioListener { public Vector3 Position { get; set; } public Vector3 Forward { get; set; } }
	public class AudioEmitter { public Vector3 Position { get; set; } }
}
