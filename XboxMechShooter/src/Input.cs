/*
 * Polls four gamepads and keeps both this frame's and the previous frame's state, so callers can
 * tell when a button, D-pad direction, stick or trigger has just become pressed. Initialize must
 * run first: it allocates the state arrays and zeroes the rumble timers. Update then copies the
 * current state into the old array, reads new state, counts down each motor timer and sends the
 * vibration levels. Methods without an index forward to the indexed ones using m_DefaultPad, which
 * starts at -1, an index that would throw until it is set to 0–3.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XboxMechShooter
{
	public class Input
	{
		/// <summary>
		/// Indexed by player 0–3; m_OldPad holds the state read on the previous Update call.
		/// </summary>
		public static GamePadState[]  m_Pad ;
		public static GamePadState[]  m_OldPad ;
		/// <summary>
		/// -1 means no pad chosen yet; every method without an index uses this value.
		/// </summary>
		public static int m_DefaultPad=-1 ;

		public static bool m_EnableLive=false ;
		public static string m_UserName=null ;


		public static void Initialize()
		{
			m_Pad = new GamePadState[4];
			m_OldPad = new GamePadState[4];
			m_Rumble = new RambleParam[4];
			for( int i=0 ; i<4 ; i++ )
			{
				m_Pad[i] = GamePad.GetState((PlayerIndex)i) ;
				// Both arrays start from a real reading, so a button already held at startup gives
				// no edge on the first Update.
				m_OldPad[i] = GamePad.GetState((PlayerIndex)i) ;
				// With all timers and powers at zero, Update sends no vibration until a SetRumble
				// call.
				m_Rumble[i].Stop() ;
			}
		}


		public static void Update()
		{
			int i ;

			for( i=0 ; i<4 ; i++ )
			{
				// Set old pad
				m_OldPad[i] = m_Pad[i] ;

				// Get new pad
				m_Pad[i] = GamePad.GetState( (PlayerIndex)i ) ;

				// Update rumble
				if( m_Rumble[i].LMotorTime > 0 )
					--m_Rumble[i].LMotorTime ;
				else
					m_Rumble[i].LMotorPower = 0 ;

				// Each motor keeps its power while its timer counts down by one per call. For
				// example, a time of 3 sends the power on three calls, and the fourth call zeroes
				// it.
				if( m_Rumble[i].RMotorTime > 0 )
					--m_Rumble[i].RMotorTime ;
				else
					m_Rumble[i].RMotorPower = 0 ;

				// Vibration is sent on every call for all four pads, including zero, so a motor
				// stops once its timer runs out.
				GamePad.SetVibration( (PlayerIndex)i, m_Rumble[i].LMotorPower, m_Rumble[i].RMotorPower ) ;
			}

		}


		public static GamePadState GetDefaultPad()
		{
			return m_Pad[m_DefaultPad] ;
		}


		public static GamePadState GetDefaultOldPad()
		{
			return m_OldPad[m_DefaultPad] ;
		}


		public static bool OnButtonA()
		{
			return Input.OnButtonA( m_DefaultPad );
		}


		public static bool OnButtonB()
		{
			return Input.OnButtonB( m_DefaultPad );
		}


		public static bool OnButtonX()
		{
			return Input.OnButtonX( m_DefaultPad );
		}

		
		public static bool OnButtonY()
		{
			return Input.OnButtonY( m_DefaultPad );
		}
		
		
		public static bool OnButtonStart()
		{
			return Input.OnButtonStart( m_DefaultPad );
		}
		
		
		public static bool OnButtonBack()
		{
			return Input.OnButtonBack( m_DefaultPad );
		}
		
		
		public static bool OnUp()
		{
			return Input.OnUp( m_DefaultPad );
		}
		
		
		public static bool OnDown()
		{
			return Input.OnDown( m_DefaultPad );
		}
		
		
		public static bool OnRight()
		{
			return Input.OnRight( m_DefaultPad );
		}
		
		
		public static bool OnLeft()
		{
			return Input.OnLeft( m_DefaultPad );
		}

		
		public static bool OnTrigRight()
		{
			return Input.OnTrigRight( m_DefaultPad );
		}


		public static bool OnTrigLeft()
		{
			return Input.OnTrigLeft( m_DefaultPad );
		}


		public static void SetRumbleL( int time, float pow )
		{
			Input.SetRumbleL( m_DefaultPad, time, pow );
		}

		
		public static void SetRumbleR( int time, float pow )
		{
			Input.SetRumbleR( m_DefaultPad, time, pow );
		}



		public static bool OnButtonA( int idx )
		{
			// True only on the one Update where A went from released to pressed; holding it
			// returns false afterwards.
			return m_OldPad[idx].Buttons.A==ButtonState.Released && m_Pad[idx].Buttons.A==ButtonState.Pressed ;
		}


		public static bool OnButtonB( int idx )
		{
			return m_OldPad[idx].Buttons.B==ButtonState.Released && m_Pad[idx].Buttons.B==ButtonState.Pressed ;
		}


		public static bool OnButtonX( int idx )
		{
			return m_OldPad[idx].Buttons.X==ButtonState.Released && m_Pad[idx].Buttons.X==ButtonState.Pressed ;
		}


		public static bool OnButtonY( int idx )
		{
			return m_OldPad[idx].Buttons.Y==ButtonState.Released && m_Pad[idx].Buttons.Y==ButtonState.Pressed ;
		}


		public static bool OnButtonStart( int idx )
		{
			return m_OldPad[idx].Buttons.Start==ButtonState.Released && m_Pad[idx].Buttons.Start==ButtonState.Pressed ;
		}


		public static bool OnButtonBack( int idx )
		{
			return m_OldPad[idx].Buttons.Back==ButtonState.Released && m_Pad[idx].Buttons.Back==ButtonState.Pressed ;
		}


		public static bool OnUp( int idx )
		{
			// The stick counts as a press only when it crosses 0.5: Y going from 0.3 to 0.6 gives
			// true, but going from 0.6 to 0.8 gives false.
			return ( m_OldPad[idx].DPad.Up==ButtonState.Released && m_Pad[idx].DPad.Up==ButtonState.Pressed ) ||
					( m_OldPad[idx].ThumbSticks.Left.Y < 0.5f && m_Pad[idx].ThumbSticks.Left.Y >= 0.5f ) ;
		}


		public static bool OnDown( int idx )
		{
			// This mirrors OnUp with -0.5, so the stick must cross downward past -0.5 in this
			// frame.
			return ( m_OldPad[idx].DPad.Down==ButtonState.Released && m_Pad[idx].DPad.Down==ButtonState.Pressed ) ||
					( m_OldPad[idx].ThumbSticks.Left.Y > -0.5f && m_Pad[idx].ThumbSticks.Left.Y <= -0.5f ) ;
		}


		public static bool OnRight( int idx )
		{
			return ( m_OldPad[idx].DPad.Right==ButtonState.Released && m_Pad[idx].DPad.Right==ButtonState.Pressed ) ||
					( m_OldPad[idx].ThumbSticks.Left.X < 0.5f && m_Pad[idx].ThumbSticks.Left.X >= 0.5f );
		}


		public static bool OnLeft( int idx )
		{
			return ( m_OldPad[idx].DPad.Left==ButtonState.Released && m_Pad[idx].DPad.Left==ButtonState.Pressed ) ||
					( m_OldPad[idx].ThumbSticks.Left.X > -0.5f && m_Pad[idx].ThumbSticks.Left.X <= -0.5f );
		}


		public static bool OnTrigRight( int idx )
		{
			// The trigger value must cross the 0.5 threshold in this frame, so a steady half press
			// fires only once.
			return m_OldPad[idx].Triggers.Right < 0.5f && m_Pad[idx].Triggers.Right >= 0.5f ;
		}


		public static bool OnTrigLeft( int idx )
		{
			return m_OldPad[idx].Triggers.Left < 0.5f && m_Pad[idx].Triggers.Left >= 0.5f ;
		}



		public static void SetRumbleL( int idx, int time, float pow )
		{
			// A new request replaces the current one only if the current timer has expired or the
			// new power is at least as strong. For example, with 0.8 active, a request of 0.5 is
			// ignored and a request of 0.8 restarts the timer.
			if( m_Rumble[idx].LMotorTime < 1 || m_Rumble[idx].LMotorPower <= pow )
			{
				m_Rumble[idx].LMotorTime = time ;
				m_Rumble[idx].LMotorPower = pow ;
			}
		}


		public static void SetRumbleR( int idx, int time, float pow )
		{
			if( m_Rumble[idx].RMotorTime < 1 || m_Rumble[idx].RMotorPower <= pow )
			{
				m_Rumble[idx].RMotorTime = time ;
				m_Rumble[idx].RMotorPower = pow ;
			}
		}



		struct RambleParam
		{
			/// <summary>
			/// Times are counted in Update calls, and the powers are passed straight to
			/// SetVibration.
			/// </summary>
			public int LMotorTime ;		// Left vibration
			public int RMotorTime ;		// Right vibration
			public float LMotorPower ;	// Left power
			public float RMotorPower ;	// Right power

			// Stop vibration
			public void Stop()
			{
				LMotorTime = 0 ;
				LMotorPower = 0 ;
				RMotorTime = 0 ;
				RMotorPower = 0 ;
			}

		}
		
		/// <summary>
		/// One entry per pad index, allocated in Initialize.
		/// </summary>
		private static RambleParam[]  m_Rumble ;
	}

}
