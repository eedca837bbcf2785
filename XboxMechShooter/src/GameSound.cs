/*
 * Wraps XNA's XACT audio in static members: Initialize loads the engine, wave banks and sound bank
 * and looks up categories, and must run before any other call. Update must run every frame so the
 * engine processes cues and a music fade advances.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;

namespace XboxMechShooter
{
	public class GameSound
	{
		public static AudioEngine m_Engine;
		public static WaveBank m_WaveBank;
		public static WaveBank m_WaveBankBGM;
		public static SoundBank m_SoundBank;
		public static AudioListener m_Listner;

		private static AudioCategory m_CategorySE;
		private static AudioCategory m_CategorySE2D;
		private static AudioCategory m_CategoryBGM;
		private static AudioCategory m_CategoryHit;
		private static AudioCategory m_CategoryDamage;
		
		/// <summary>
		/// Zero means no fade; FadeBGM sets it to 1, and Update counts it up to 60, then resets it
		/// to 0.
		/// </summary>
		private static int m_BGMFadeTimer;

		public static void Initialize()
		{
			m_Engine		= new AudioEngine( "Content\\Sound\\xact.xgs");
			m_WaveBank		= new WaveBank(m_Engine, "Content\\Sound\\SE_Wave_Bank.xwb");
			m_WaveBankBGM	= new WaveBank(m_Engine, "Content\\Sound\\BGM_Wave_Bank.xwb");
			m_SoundBank		= new SoundBank(m_Engine, "Content\\Sound\\Sound Bank.xsb");

			m_Listner		= new AudioListener();
			m_Listner.Position = new Vector3(0,0,0);

			m_CategorySE	= m_Engine.GetCategory("SE");
			m_CategorySE2D	= m_Engine.GetCategory("SE2D");
			m_CategoryBGM	= m_Engine.GetCategory("Music");
			m_CategoryHit	= m_Engine.GetCategory("Hit");
			m_CategoryDamage	= m_Engine.GetCategory("Damage");


			m_BGMFadeTimer = 0;


		}
		public static void Update()
		{
			if(m_BGMFadeTimer>0){
				// Volume falls linearly: timer 1 gives 59/60, 30 gives 0.5, 59 gives 1/60, which
				// then stays set until InitBGM restores 1.0.
				float vol = (float)(60-m_BGMFadeTimer)/60.0f;
				m_CategoryBGM.SetVolume(vol);
				m_BGMFadeTimer++;
				if(m_BGMFadeTimer>=60){
					m_BGMFadeTimer=0;
				}
			}
			m_Engine.Update();
		}
		public static void Play(string name)
		{
			Cue cue = m_SoundBank.GetCue(name);
			cue.Play();
		}
		public static void Play(string name, Vector3 pos)
		{
			Cue cue = m_SoundBank.GetCue(name);
			// A new emitter per call places the cue at pos relative to the listener from
			// SetListener.
			AudioEmitter e = new AudioEmitter();
			e.Position = pos;
			cue.Apply3D(m_Listner, e);
			cue.Play();
		}
		public static void SetListener(Vector3 pos, Vector3 forward)
		{
			m_Listner.Position = pos;
			m_Listner.Forward = forward;
		}
		public static void InitBGM()
		{
			m_BGMFadeTimer = 0;
			StopBGM();
			m_CategoryBGM.SetVolume(1.0f);
		}
		public static void FadeBGM()
		{
			m_BGMFadeTimer = 1;
		}
		public static void StopBGM()
		{
			m_CategoryBGM.Stop(AudioStopOptions.AsAuthored);
		}

	}
}
