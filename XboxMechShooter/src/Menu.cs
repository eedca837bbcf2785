/*
 * Runs the game's front end as one static state machine: a Mode chooses which screen is active,
 * and a SubMode steps that screen through initialize, fade-in, main, fade-out and quit. Update and
 * Render are meant to be called once per frame. Update advances the SubMode and dispatches to
 * ModeInitialize, ModeUpdate and ModeQuit, while Render dispatches to ModeRender and draws a fade
 * overlay from the shared fade counter. ChangeMode only records the target and starts the
 * fade-out, so a switch lands several frames later, after the old screen's quit step. Screens pass
 * data through static fields: cleared-level flags kept as XML on a storage device, the chosen
 * stage and difficulty, versus settings, player colors and win counts.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using DrawSystem360;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Net;
using System.IO;
using System.Xml.Serialization;

namespace XboxMechShooter
{
	/// <summary>
	/// Every member is static, so there is a single menu state for the whole process, and
	/// Initialize must run before the first Update to allocate the cleared flags and hook sign-out.
	/// </summary>
	public class Menu
	{
		/// <summary>
		/// Read and written with XmlSerializer as the save file. LoadData copies the result into
		/// m_GameData only after a full successful deserialize, so a file that fails to load leaves
		/// the current flags unchanged.
		/// </summary>
		[Serializable]
		public struct GameDataSt
		{
			/// <summary>
			/// Six flags indexed like the LevelSelect cursor: 0–2 are stages 1–3 on Normal and 3–5
			/// are the same stages on Hard. Flag n is set when level n is cleared, and it unlocks
			/// level n+1.
			/// </summary>
			public bool[]	Cleared;
		}

		/// <summary>
		/// Declaration order matters: the sign-out handler tests m_Mode &gt;= MainMenu, so Title
		/// and CheckSignIn are the only modes that ignore a sign-out.
		/// </summary>
		public enum Mode
		{
			Title,
			CheckSignIn,
			MainMenu,
			LevelSelect,
			VSMenu,
			Game,
			Ending,
			HowTo,
			CreateSession,
			SearchSession,
			SelectSession,
			JoinSession,
			Lobby,
			VSGame,
			AfterGame,
			Error,
			DebugMenu,
			DebugGame,
			DebugGameVS,
			Load,
			Save,
		}

		/// <summary>
		/// Update steps Initialize, FadeIn and Main on its own. ChangeMode jumps to FadeOut, and
		/// Quit installs m_NextMode and starts again at Initialize.
		/// </summary>
		private enum SubMode
		{
			Initialize,
			FadeIn,
			Main,
			FadeOut,
			Quit,
		}


		/// <summary>
		/// The screen that is running now. It changes only in the Quit step, so ModeQuit always
		/// sees the screen that is being left.
		/// </summary>
		private static Mode				m_Mode;
		/// <summary>
		/// Target set by ChangeMode. If ChangeMode is called several times before Quit, the last
		/// call wins.
		/// </summary>
		private static Mode				m_NextMode;
		private static SubMode			m_SubMode;
		/// <summary>
		/// One cursor shared by every menu. Only some screens reset it on entry, so a screen
		/// without a reset, such as LevelSelect, starts wherever the previous screen left it.
		/// </summary>
		private static int				m_Cursor;
		/// <summary>
		/// Counts Main frames since the last ChangeMode. ChangeMode zeroes it and Update increments
		/// it after ModeUpdate, so the first ModeUpdate of a screen sees 0 and the second sees 1.
		/// </summary>
		private static int				m_ModeTimer;
		/// <summary>
		/// Alpha is recomputed every Main frame, so its value at construction is never drawn during
		/// Main.
		/// </summary>
		private static Color			m_CursorColor;
		/// <summary>
		/// Runs from m_FadeFrame down to 0 during FadeIn and back up during FadeOut. Render turns
		/// it into the overlay alpha, so a nonzero value means the screen is partly covered.
		/// </summary>
		private static int				m_FadeCounter;
		/// <summary>
		/// Fade length in frames. Both fade loops test for equality against it and against 0.
		/// </summary>
		private static int				m_FadeFrame;
		/// <summary>
		/// Stage index 0–2, used both as Battle.Stage and, with the difficulty offset, as the index
		/// into Cleared.
		/// </summary>
		private static int				m_Stage;
		/// <summary>
		/// Set with m_Stage from the LevelSelect cursor: Normal for cursor 0–2, Hard for 3–5.
		/// </summary>
		private static Battle.EnumDifficulty		m_Difficulty;

		//VS menu variable
		private static bool				m_Live;
		/// <summary>
		/// Versus stage 0–2. The VS menu clamps it to that range, and SelectSession overwrites it
		/// with the stage of the chosen session.
		/// </summary>
		private static int				m_VSStage;
		/// <summary>
		/// Local player color 0–3, matching the four swatches drawn in the VS menu.
		/// </summary>
		private static int				m_MyColor;
		/// <summary>
		/// Item setting for a versus match. The host takes it from the VS menu and a joiner copies
		/// it from the chosen session.
		/// </summary>
		private static bool				m_ItemEnable;

		//VS game variable
		private static int				m_PlayerIndex;
		/// <summary>
		/// -1 means the color of that side is not known yet. The local side is filled when creating
		/// or searching, and the remote side comes from SetRemotePlayerColor; UpdateLobby does not
		/// start a match while either is -1.
		/// </summary>
		private static int				m_PlayerColor1P;
		private static int				m_PlayerColor2P;
		/// <summary>
		/// Win tallies from the host's view: Win1P counts host wins and Win2P counts joiner wins on
		/// both machines.
		/// </summary>
		private static int				m_Win1P;
		private static int				m_Win2P;

		//Save
		private static IAsyncResult		m_AsyncResult;
		/// <summary>
		/// Null until the storage selector completes. Once set, Save writes directly without
		/// showing the selector again.
		/// </summary>
		private static StorageDevice	m_SelectedDevice;
		/// <summary>
		/// Holds the cleared flags. Initialize allocates the array, and a successful LoadData
		/// replaces it with the deserialized one.
		/// </summary>
		private static GameDataSt		m_GameData;

		/// <summary>
		/// While set, the Game and debug modes route input to pause handling and stop calling
		/// Battle.Update.
		/// </summary>
		private static bool				m_PauseFlag;
		/// <summary>
		/// Set by the sign-out event and consumed by Update, so the mode change happens inside the
		/// normal frame step and not inside the event.
		/// </summary>
		private static bool				m_ReturnTitle;

		/// <summary>
		/// Puts every field back to its starting value and selects the first screen.
		/// SubMode.Initialize makes the next Update run that screen's setup.
		/// </summary>
		public static void Initialize( Mode mode )
		{
			m_Mode			= mode;
			m_NextMode		= m_Mode;
			m_SubMode		= SubMode.Initialize;
			m_ModeTimer		= 0;
			m_Cursor		= 0;
			// Starts fully transparent. The Main step overwrites it every frame with a pulsing
			// alpha.
			m_CursorColor	= new Color( (byte)200, (byte)80, (byte)30, (byte)0 );
			m_FadeFrame		= 10;
			// Starting at the full fade value means the very first screen appears from a fully
			// covered state.
			m_FadeCounter	= m_FadeFrame;

			//VS menu
			m_Live			= false;
			m_VSStage		= 0;
			m_MyColor		= 0;
			m_ItemEnable	= true;
			//VS game
			m_PlayerIndex	= 0;
			m_PlayerColor1P	= 0;
			m_PlayerColor2P = 0;
			m_Win1P			= 0;
			m_Win2P			= 0;
			//Save
			m_GameData.Cleared = new bool[6];
			for( int i=0; i<6; i++ )
			{
				m_GameData.Cleared[i] = false;
			}
			m_PauseFlag		= false;
			m_ReturnTitle	= false;
			m_SelectedDevice = null;

			m_Difficulty	= Battle.EnumDifficulty.Normal;

			GameNet.Initialize();

			// The handler only sets a flag, and Update acts on it on the next Main frame.
			SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>( SignedInGamer_SignedOut );
		}

 
		/// <summary>
		/// Requests a return to Title only when a menu past sign-in is active, the screen is not
		/// Error, a pad has been chosen, the game is not in trial mode, and the gamer who signed
		/// out has the gamertag recorded at sign-in. Every other sign-out is ignored.
		/// </summary>
		static void SignedInGamer_SignedOut( object sender, SignedOutEventArgs e )
		{
			if( m_Mode >= Mode.MainMenu && m_Mode != Mode.Error && Input.m_DefaultPad != -1 && !Guide.IsTrialMode )
			{
				if( e.Gamer.Gamertag == Input.m_UserName )
				{
					m_ReturnTitle = true;
				}
			}
		}

		public static void Update()
		{
			// Each frame runs exactly one SubMode step. ModeUpdate is reached only in Main, so
			// input is never read while a screen is fading.
			switch( m_SubMode )
			{
			case SubMode.Initialize:
				{
					ModeInitialize();
					// Resetting the counter here makes every FadeIn start fully covered.
					m_FadeCounter = m_FadeFrame;
					m_SubMode = SubMode.FadeIn;
				}
				break;

			case SubMode.FadeIn:
				{
					// Ten frames take the counter from 10 down to 0, and input starts on the frame
					// after it reaches 0.
					m_FadeCounter--;
					if( m_FadeCounter == 0 )
					{
						m_SubMode = SubMode.Main;
					}
				}
                break;

			case SubMode.Main:
				{
					// Makes a triangle wave: m_ModeTimer % 31 runs 0–30, minus 15 gives -15..15,
					// and the absolute value goes 15 down to 0 and back. The alpha n*8+100
					// therefore swings 220 to 100 to 220 every 31 frames.
					int n = Math.Abs( (m_ModeTimer % 31) - 15 );
					m_CursorColor = new Color( (byte)200, (byte)80, (byte)30, (byte)(n*8 + 100) );
					ModeUpdate();
					m_ModeTimer++;

					// Tested after ModeUpdate, so a sign-out replaces any mode the screen
					// requested in the same frame. The flag is cleared after ChangeMode so it
					// fires only once.
					if( m_ReturnTitle )
					{
						ChangeMode( Mode.Title );
						m_ReturnTitle = false;
					}
				}
                break;

			case SubMode.FadeOut:
				{
					// Climbs back to m_FadeFrame, covering the screen fully before the mode is
					// swapped.
					m_FadeCounter++;
					if( m_FadeCounter == m_FadeFrame )
					{
						m_SubMode = SubMode.Quit;
					}
				}
                break;

			case SubMode.Quit:
				{
					// ModeQuit runs while m_Mode still names the old screen, so that screen's own
					// cleanup, such as Battle.Quit, runs before the switch.
					ModeQuit();

					m_Mode					= m_NextMode;
					m_SubMode				= SubMode.Initialize;
				}
                break;
			}

            // Runs every frame whatever the SubMode, so networking keeps being serviced through
            // fades and transitions.
            GameNet.Update();
        }

		/// <summary>
		/// Draws the screen only during FadeIn, Main and FadeOut. The Initialize and Quit frames
		/// draw nothing underneath, but the counter equals m_FadeFrame then, so the overlay is
		/// fully opaque.
		/// </summary>
		public static void Render()
		{
			
			switch( m_SubMode )
			{
			case SubMode.FadeIn:
			case SubMode.Main:
			case SubMode.FadeOut:
				{
					ModeRender();
				}
                break;

            case SubMode.Initialize:
				{

                }
				break;

			case SubMode.Quit:
				{
                }
				break;
			}

			if( m_FadeCounter > 0 )
			{
				// Example: a counter of 5 out of 10 gives 0.5 * 255 = 127.5, which the byte cast
				// truncates to 127.
				byte alpha = (byte)( (float)m_FadeCounter / m_FadeFrame * 255 );

				DrawSystem.SetFade( (int)Game1.TextureID.UIWhite16, alpha );
			}
			else
			{
				// A zero alpha still goes to SetFade, so the overlay from the last fade step is
				// cleared once the counter reaches 0.
				DrawSystem.SetFade( (int)Game1.TextureID.UIWhite16, 0 );
			}
		}

		/// <summary>
		/// Only schedules the change: the current screen stops updating but keeps rendering while
		/// it fades out. Resetting m_ModeTimer here is what makes timer checks in the next screen
		/// count from its first Main frame.
		/// </summary>
		public static void ChangeMode( Mode mode )
		{
			m_NextMode		= mode;
			m_SubMode		= SubMode.FadeOut;
			m_ModeTimer		= 0;
		}

		/// <summary>
		/// Reads the cleared flags from the selected device. With no device or no save file it
		/// returns with m_GameData untouched. Any exception closes what was opened and returns,
		/// also leaving m_GameData as it was.
		/// </summary>
		private static void LoadData()
		{
			StorageContainer container = null;
			FileStream stream = null;
			try
			{
				if( m_SelectedDevice != null )
				{
					// Uses the same container name and file name as SaveData, so the two must stay
					// in step.
					container = m_SelectedDevice.OpenContainer( "MechGladiator" );

					string filename = Path.Combine( container.Path, "game.sav" );

					if( !File.Exists( filename ) )
					{
						container.Dispose();
						return;
					}

					stream				= File.Open( filename, FileMode.Open, FileAccess.Read );
					XmlSerializer xmlSerializer = new XmlSerializer( typeof( GameDataSt ) );
					GameDataSt data		= (GameDataSt)xmlSerializer.Deserialize( stream );
					stream.Close();
					container.Dispose();

					// Assigned only after the stream and container are closed, so a failure at any
					// earlier step never leaves half-loaded data.
					m_GameData		= data;
				}
			}
			catch( Exception )
			{
				if( stream != null )
				{
					stream.Close();
				}
				if( container != null )
				{
					container.Dispose();
				}
				return;
			}
		}

		/// <summary>
		/// Writes m_GameData to the selected device, replacing any existing file because
		/// FileMode.Create is used. Without a device it does nothing. Exceptions are swallowed, and
		/// the Save screen moves on to LevelSelect either way.
		/// </summary>
		private static void SaveData()
		{
			StorageContainer container = null;
			FileStream stream = null;
			try
			{
				if( m_SelectedDevice != null )
				{
					container = m_SelectedDevice.OpenContainer( "MechGladiator" );
					string filename = Path.Combine( container.Path, "game.sav" );

					stream				= File.Open( filename, FileMode.Create );
					XmlSerializer xmlSerializer = new XmlSerializer( typeof( GameDataSt ) );
					xmlSerializer.Serialize( stream, m_GameData );
					stream.Close();
					container.Dispose();
				}
			}
			catch( Exception )
			{
				if( stream != null )
				{
					stream.Close();
				}
				if( container != null )
				{
					container.Dispose();
				}
				return;
			}
		}

		//ゲストじゃないユーザーを探す
		public static SignedInGamer GetSignInGamer()
		{
			// Returns the first non-guest gamer signed in on the pad chosen at Title, or null if
			// there is none. While m_DefaultPad is -1, no PlayerIndex matches, so the result is
			// null.
			SignedInGamerCollection gamers = Gamer.SignedInGamers;

			foreach( SignedInGamer gamer in gamers )
			{
				if( (int)gamer.PlayerIndex == Input.m_DefaultPad && !gamer.IsGuest )
				{
					return gamer;
				}
			}

			return null;
		}

		/// <summary>
		/// Runs once per screen entry, before its fade-in. Modes without a case here need no setup
		/// and keep the field values they inherit.
		/// </summary>
		private static void ModeInitialize()
		{
			switch( m_Mode )
			{
			case Mode.Title:
				{
					GameSound.InitBGM();
					// -1 marks that no pad has been chosen yet. It also stops the sign-out handler
					// from firing while on the title.
					Input.m_DefaultPad		= -1;
					m_ReturnTitle			= false;
				}
				break;

			case Mode.CheckSignIn:
				{
					// Opens the sign-in guide only when nobody usable is signed in. CheckSignIn's
					// update then waits for the guide to close and checks again.
					if( GetSignInGamer() == null )
					{
						Guide.ShowSignIn( 1, false );
						break;
					}
				}
				break;

			case Mode.MainMenu:
				{
					m_Cursor		= 0;
				}
				break;

			case Mode.VSMenu:
				{
					InitVSMenu();
				}
				break;

			case Mode.Game:
				{
                    // Uses the stage and difficulty chosen in LevelSelect. Pause handling for this
                    // battle uses m_PauseFlag.
                    Battle.Initialize( (Battle.Stage)m_Stage, Battle.BattleType.Single, m_Difficulty, 0, 0, 0, true );
				}
				break;

			case Mode.Ending:
				{
					GameSound.InitBGM();
					GameSound.Play( "ending" );
				}
				break;

			case Mode.CreateSession:
				{
					InitCreateSession();
				}
				break;

			case Mode.SearchSession:
				{
					InitSearchSession();
				}
				break;

			case Mode.SelectSession:
				{
					InitSelectSession();
				}
				break;

			case Mode.JoinSession:
				{
					InitJoinSession();
				}
				break;

			case Mode.Lobby:
				{
					InitLobby();
				}
				break;

			case Mode.VSGame:
				{
					InitVSGame();
				}
				break;

			case Mode.AfterGame:
				{
					InitAfterGame();
				}
				break;

			case Mode.Error:
				{
					// Leaves any network session on entry, so pressing A to return to the VS menu
					// starts again without a session.
					GameNet.LeaveSession();
				}
				break;

			//debug
			case Mode.DebugMenu:
				{
					// The debug path skips Title, so it picks pad 0 here for everything that reads
					// m_DefaultPad.
					Input.m_DefaultPad = 0;
				}
				break;

			case Mode.DebugGame:
				{
					Battle.Initialize( (Battle.Stage)m_Stage, Battle.BattleType.Single, m_Difficulty, 0, 0, 1, true );
				}
				break;

			case Mode.DebugGameVS:
				{
					Battle.Initialize( (Battle.Stage)m_Stage, Battle.BattleType.VSCPU, Battle.EnumDifficulty.Normal, 0, 0, 1, true );
				}
				break;

			case Mode.Load:
				{
					// Clearing first means a cancelled selector, a missing file or a failed read
					// leaves only the first level unlocked.
					for( int i=0; i<6; i++ )
					{
						m_GameData.Cleared[i] = false;
					}
					// Starts the selector asynchronously. Load's update polls m_AsyncResult each
					// frame until it completes.
					m_AsyncResult = Guide.BeginShowStorageDeviceSelector( (PlayerIndex)Input.m_DefaultPad, null, null );
				}
				break;

			case Mode.Save:
				{
					// When a device is already known, no selector is shown. Save's update checks
					// the device first and saves at once, so the stale m_AsyncResult is never
					// read.
					if( m_SelectedDevice == null )
					{
						m_AsyncResult = Guide.BeginShowStorageDeviceSelector( (PlayerIndex)Input.m_DefaultPad, null, null );
					}
				}
				break;
			}
		}

		/// <summary>
		/// Runs once per Main frame for the active screen. Screens leave by calling ChangeMode, and
		/// the code after that call in the same frame still runs.
		/// </summary>
		private static void ModeUpdate()
		{
			switch( m_Mode )
			{
			case Mode.Title:
				{
					// The jingle starts on frame 30, and pad input is accepted only from frame 31
					// on.
					if( m_ModeTimer == 30 )
					{
						GameSound.Play( "title2" );
					}
					else if( m_ModeTimer > 30 )
					{
						//どっかのパッドのAかStartが押されたら
						//どのパッドのECを使うか設定
						for( int i=0; i<4; i++ )
						{
							// Pads are scanned 0 to 3, and the first one pressing A or Start
							// becomes the default pad. The break stops the scan, so another pad
							// pressing in the same frame is ignored.
							if( Input.OnButtonA(i) || Input.OnButtonStart(i) )
							{
								Input.m_DefaultPad			= i;

                                // Trial mode skips sign-in and loading and goes straight to the
                                // main menu.
                                if (Guide.IsTrialMode)//体験版
                                {
                                    ChangeMode(Mode.MainMenu);
								}
								else
								{
									ChangeMode( Mode.CheckSignIn );
								}

								//SEセット
								GameSound.FadeBGM();
								GameSound.Play( "decide" );
								break;
							}
						}
					}
				}
                break;

			case Mode.CheckSignIn:
				{
					// Nothing is decided while the guide is open. After it closes, a usable gamer
					// moves on to Load; otherwise the player returns to Title.
					if( Guide.IsVisible == false )
					{
						SignedInGamer gamer = GetSignInGamer();

						if( gamer != null )
						{
							Input.m_UserName = gamer.Gamertag;

							// Stored so the VS menu can lock the Live option when the gamer is not
							// signed in to Live.
							if( gamer.IsSignedInToLive )
							{
								Input.m_EnableLive		= true;
							}
							else
							{
								Input.m_EnableLive		= false;
							}
						
							ChangeMode( Mode.Load );
						}
						else
						{
							ChangeMode( Mode.Title );
						}
					}
				}
                break;

			case Mode.MainMenu:
				{
					// Four items with wraparound: 0 single player, 1 versus, 2 how to play, 3
					// quit.
					MoveCursor( 4 );

					if( Input.OnButtonB() )
					{
						ChangeMode( Mode.Title );
						GameSound.Play( "cancel" );
					}
					else if( Input.OnButtonA() )
					{
						// The four checks are separate, but only one can match because m_Cursor
						// holds a single value.
						if( m_Cursor == 0 )
						{
							ChangeMode( Mode.LevelSelect );
							GameSound.Play( "decide" );
						}

						if( m_Cursor == 1 )
						{
                            // Versus is refused in trial mode, with only the cancel sound.
                            if (Guide.IsTrialMode)//体験版のとき
                            {
                                GameSound.Play("cancel");
                            }
                            else
                            {
                                if (!GameNet.IsSignedIn())
                                {
                                    // Asks for an online sign-in and stays on the main menu, so
                                    // the player has to press A again once signed in.
                                    Guide.ShowSignIn(1, true);
                                }
                                else
                                {
                                    ChangeMode(Mode.VSMenu);
                                    GameSound.Play("decide");
                                }
                            }
						}

						if( m_Cursor == 2 )
						{
							ChangeMode( Mode.HowTo );
							GameSound.Play( "decide" );
						}


						if( m_Cursor == 3 )
						{
							// Exits at once without a fade or a save.
							Game1.m_Instance.Exit();
						} 
					}
				}
                break;

			case Mode.LevelSelect:
				{
					// Six levels, moved left and right without wrapping.
					MoveCursorLR(6);

					if( Input.OnButtonB() )
					{
						ChangeMode( Mode.MainMenu );
						GameSound.Play( "cancel" );
					}
					else if( Input.OnButtonA() )
					{
						// Example: cursor 4 is stage index 4 % 3 = 1 on Hard and needs Cleared[3],
						// the first Hard stage. Cursor 0 is always allowed.
						if( m_Cursor == 0 || m_GameData.Cleared[ m_Cursor - 1 ] )
						{
							m_Stage = m_Cursor % 3;
							if( m_Cursor < 3 )
							{
								m_Difficulty = Battle.EnumDifficulty.Normal;
							}
							else
							{
								m_Difficulty = Battle.EnumDifficulty.Hard;
							}

							ChangeMode( Mode.Game );
							GameSound.Play( "decide" );
						}
						else
						{
							GameSound.Play( "cancel" );
						}
					}
				}
                break;

			case Mode.VSMenu:
				{
					UpdateVSMenu();
				}
                break;

			case Mode.Game:
				{
					if( m_PauseFlag )
					{
						UpdatePauseMenu();
					}
					else
					{
						//ガイド開いてるときとまる
						if( Guide.IsVisible )
						{
							// Leaves the switch, so the battle freezes while the guide is open and
							// pause cannot be toggled.
							break;
						}

						Battle.Update();

						if( Battle.IsEnd() )
						{
							// Clears are recorded only outside trial mode. A loss, or any result
							// in trial mode, returns to LevelSelect without saving.
							if( Battle.IsCleared() && !Guide.IsTrialMode )//体験版では保存しない
							{
								if( m_Difficulty == Battle.EnumDifficulty.Normal )
								{
									// The index matches the LevelSelect cursor: the Normal second
									// stage sets Cleared[1] and the Hard second stage sets
									// Cleared[4].
									m_GameData.Cleared[m_Stage] = true;
								}
								else
								{
									m_GameData.Cleared[m_Stage + 3] = true;
								}
								// Only clearing the third stage on Hard shows the ending, which
								// then goes on to Save. Every other clear saves directly.
								if( m_Difficulty == Battle.EnumDifficulty.Hard && m_Stage == (int)Battle.Stage.Stage3 )
								{
									ChangeMode( Mode.Ending );
								}
								else
								{
									ChangeMode( Mode.Save );
								}
							}
							else
							{
								ChangeMode( Mode.LevelSelect );
							}
						}
						else if( Battle.IsPauseEnable() && Input.OnButtonStart() )
						{
							// Pause is allowed only when Battle permits it. The cursor reset makes
							// the pause menu open on its resume item.
							m_PauseFlag = true;
							m_Cursor = 0;
							GameSound.Play( "decide" );
						}
					}
				}
				break;

			case Mode.Ending:
				{
					if( Input.OnButtonA() )
					{
						GameSound.FadeBGM();

						GameSound.Play( "decide" );
						// Saving after the ending stores the Hard third-stage flag set just
						// before.
						ChangeMode( Mode.Save );
					}
				}
				break;

			case Mode.HowTo:
				{
					if( Input.OnButtonA() )
					{
						GameSound.Play( "decide" );
						ChangeMode( Mode.MainMenu );
					}
				}
				break;

			case Mode.CreateSession:
				{
					UpdateCreateSession();
				}
				break;

			case Mode.SearchSession:
				{
					UpdateSearchSession();
				}
				break;

			case Mode.SelectSession:
				{
					UpdateSelectSession();
				}
				break;

			case Mode.JoinSession:
				{
					UpdateJoinSession();
				}
				break;

			case Mode.Lobby:
				{
					UpdateLobby();
				}
				break;

			case Mode.VSGame:
				{
					UpdateVSGame();	
				}
				break;

			case Mode.AfterGame:
				{
					UpdateAfterGame();
				}
				break;

			case Mode.Error:
				{
					// The only way out of Error. The session was already left when Error started.
					if( Input.OnButtonA() )
					{
						ChangeMode( Mode.VSMenu );
					}
				}
				break;

			//debug
			case Mode.DebugMenu:
				{
					// Eleven rows, matching the eleven text lines drawn for this screen.
					MoveCursor( 11 );

					if( Input.OnButtonA() )
					{
						// Example: cursors 1–3 give stages 0–2, 4–6 give 0–2 again and 7–9 give
						// 0–2 for versus. For cursor 0, C# gives (-1) % 3 = -1, but that value
						// goes unused because cursor 0 goes to Title.
						m_Stage = (m_Cursor - 1) % 3;

						if( m_Cursor == 0 )
						{
							ChangeMode( Mode.Title );
						}
						else if( m_Cursor == 10 )
						{
							ChangeMode( Mode.Ending );
						}
						else if( m_Cursor < 7 )
						{
							if( m_Cursor < 4 )
							{
								m_Difficulty = Battle.EnumDifficulty.Normal;
							}
							else
							{
								m_Difficulty = Battle.EnumDifficulty.Hard;
							}
							ChangeMode( Mode.DebugGame );
						}
						else
						{
							ChangeMode( Mode.DebugGameVS );
						}

						// Clears any pause left over from an earlier debug battle before the next
						// one starts.
						m_PauseFlag = false;
						GameSound.Play( "decide" );
					}
				}
				break;

			case Mode.DebugGame:
			case Mode.DebugGameVS:
				{
					if( m_PauseFlag )
					{
						// While paused, camera 0 is moved by hand and the battle does not advance.
						// Start resumes.
						DrawSystem.m_Camera[0].FreeControl();

						if( Input.OnButtonStart() )
						{
							m_PauseFlag = false;
						}
					}
					else
					{
						Battle.Update();

						// Back leaves the debug battle at once and is checked before pause.
						if( Input.OnButtonBack() )
						{
							ChangeMode( Mode.DebugMenu );
						}
						else if( Battle.IsPauseEnable() && Input.OnButtonStart() )
						{
							m_PauseFlag = true;
							m_Cursor = 0;
						}
					}
				}
				break;

			case Mode.Load:
				{
					// Guards against reaching Load without a selector having been started. Loading
					// is skipped and the main menu opens.
					if( m_AsyncResult == null )
					{
						ChangeMode( Mode.MainMenu );
						break;
					}

					// Polled each frame until the user finishes with the selector. If it yields no
					// device, LoadData finds a null device and loads nothing.
					if ( m_AsyncResult.IsCompleted )
					{
						m_SelectedDevice = Guide.EndShowStorageDeviceSelector( m_AsyncResult );
						LoadData();
						ChangeMode( Mode.MainMenu );
					}
				}
                break;

			case Mode.Save:
				{
					//ストレージデバイス選択してる？
					if( m_SelectedDevice != null )
					{
						// A device is already known, so the save happens on the first Main frame.
						SaveData();
						ChangeMode( Mode.LevelSelect );
						break;
					}

					//ここにいるってことは選択されてない
					if( m_AsyncResult == null )
					{
						// No device and no selector in progress, so saving is skipped.
						ChangeMode( Mode.LevelSelect );
						break;
					}

					//もしストレージデバイス選択画面出てたらはいった選択で保存
					if( m_AsyncResult.IsCompleted )
					{
						// Keeps the chosen device so later saves skip the selector. If it is null,
						// SaveData writes nothing.
						m_SelectedDevice = Guide.EndShowStorageDeviceSelector( m_AsyncResult );

						SaveData();
						ChangeMode( Mode.LevelSelect );
					}
				}
                break;
			}
		}

		/// <summary>
		/// Runs during the Quit step, while m_Mode still names the screen being left. Every mode
		/// that started a battle calls Battle.Quit here.
		/// </summary>
		private static void ModeQuit()
		{
			switch( m_Mode )
			{
			case Mode.VSMenu:
				{
					QuitVSMenu();
				}
				break;

			case Mode.Game:
				{
					Battle.Quit();
				}
                break;

			case Mode.CreateSession:
				{
					QuitCreateSession();	
				}
                break;

			case Mode.SearchSession:
				{
					QuitSearchSession();	
				}
                break;

			case Mode.SelectSession:
				{
					QuitSelectSession();	
				}
                break;

			case Mode.JoinSession:
				{
					QuitJoinSession();
				}
                break;

			case Mode.Lobby:
				{
					QuitLobby();
				}
                break;

			case Mode.VSGame:
				{
					QuitVSGame();		
				}
                break;

			case Mode.AfterGame:
				{
					QuitAfterGame();
				}
                break;
			
			//debug
			case Mode.DebugGame:
			case Mode.DebugGameVS:
				{
					Battle.Quit();
				}
                break;
			}
		}

		/// <summary>
		/// Draws the active screen. It runs during FadeIn, Main and FadeOut, so it must cope with
		/// m_ModeTimer staying frozen while fading.
		/// </summary>
		private static void ModeRender()
		{
			switch( m_Mode )
			{
			case Mode.Title:
				{
					DrawSystem.Sprite( (int)Game1.TextureID.MenuTitle, new Vector2( 128.0f, 128.0f ), Color.White );

					if( m_ModeTimer > 30 )
					{
						// Example: frame 31 gives (30-1)*8 = 232, frame 59 gives 8 and frame 60
						// gives 240. The prompt fades over 30 frames and then jumps back to
						// bright.
						int alpha = (30 - (m_ModeTimer % 30)) * 8;
						Color c = new Color( (byte)alpha, (byte)alpha, (byte)alpha );
						DrawSystem.Sprite( (int)Game1.TextureID.MenuPushStart, new Vector2( 512.0f, 640.0f ), c );
					}
				}
                break;

			case Mode.MainMenu:
				{
					DrawBG();
					// Relies on the four item textures following MenuSingle in order. The rows are
					// 64 px apart, and the cursor brackets use the same spacing.
					for( int i=0; i<4; i++ )
					{
						Color c;
						if( i == m_Cursor )
						{
							c = Color.White;
						}
						else
						{
							c = Color.Gray;
						}
						DrawSystem.Sprite( (int)Game1.TextureID.MenuSingle + i, new Vector2( 360.0f, 128.0f + i * 64 + 2.0f ), c );
					}

					DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorL, new Vector2( 350.0f, 128.0f + m_Cursor * 64.0f ), m_CursorColor );
					DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorR, new Vector2( 906.0f, 128.0f + m_Cursor * 64.0f ), m_CursorColor );

                    if (Guide.IsTrialMode)
                    {
                        // Red mark over the versus row, which trial mode refuses.
                        DrawSystem.Sprite((int)Game1.TextureID.UITargetNG, new Vector2(608.0f, 184.0f), Color.Red);
                    }

				}
                break;

			case Mode.LevelSelect:
				{
					DrawBG();

					// Both tables repeat three entries, so cursors 3–5 on Hard reuse the stage 1–3
					// textures and can be indexed directly by m_Cursor.
					int[] modeArray		= new int[6]	{ (int)Game1.TextureID.MenuLevel1,	(int)Game1.TextureID.MenuLevel2,	(int)Game1.TextureID.MenuLevel3,	(int)Game1.TextureID.MenuLevel1,	(int)Game1.TextureID.MenuLevel2,	(int)Game1.TextureID.MenuLevel3 };
					int[] stageArray	= new int[6]	{ (int)Game1.TextureID.MenuLevel1Image,	(int)Game1.TextureID.MenuLevel2Image, 	(int)Game1.TextureID.MenuLevel3Image, 	(int)Game1.TextureID.MenuLevel1Image,	(int)Game1.TextureID.MenuLevel2Image,	(int)Game1.TextureID.MenuLevel3Image };

					bool b;
					Color	c;
					// Same unlock rule as in LevelSelect's update, so a locked level is drawn gray
					// and refuses A.
					if( m_Cursor == 0 || m_GameData.Cleared[m_Cursor - 1] )
					{
						b = true;
						c = Color.White;
					}
					else
					{
						b = false;
						c = Color.Gray;
					}

					//矢印
					if( m_Cursor > 0 )
					{
						DrawSystem.Sprite( (int)Game1.TextureID.UIArrowL, new Vector2( 256.0f, 160.0f ), m_CursorColor );
					}
					if( m_Cursor < 5 )
					{
						DrawSystem.Sprite( (int)Game1.TextureID.UIArrowR, new Vector2( 928.0f, 160.0f ), m_CursorColor );
					}

					//文字
					if( m_Cursor < 3 )
					{
						// Normal levels center their label. Hard levels draw it further left and
						// add the Hard label beside it.
						DrawSystem.Sprite( modeArray[m_Cursor], new Vector2( 456.0f, 168.0f ), c );
					}
					else
					{
						DrawSystem.Sprite( modeArray[m_Cursor], new Vector2( 344.0f, 168.0f ), c );
						DrawSystem.Sprite( (int)Game1.TextureID.MenuLevelHard, new Vector2( 664.0f, 168.0f ), c );
					}

					DrawSystem.Sprite( stageArray[m_Cursor], new Vector2( 384.0f, 256.0f ), Color.White );

					if( !b )
					{
						DrawSystem.Sprite( (int)Game1.TextureID.UITargetNG, new Vector2( 608.0f, 352.0f ), Color.Red );
					}

					// Shows whether the level under the cursor has itself been cleared. The unlock
					// check above uses the previous flag instead.
					if( m_GameData.Cleared[m_Cursor] )
					{
						DrawSystem.Sprite( (int)Game1.TextureID.MenuLevelCleared, new Vector2( 672.0f, 464.0f ), Color.LightGray );
					}
				}
				break;

			case Mode.VSMenu:
				{
					DrawBG();

					RenderVSMenu();
				}
                break;

			case Mode.Game:
				{
					Battle.Render();

					if( m_PauseFlag )
					{
						RenderPauseMenu();
					}
				}
                break;

			case Mode.Ending:
				{
					DrawSystem.Sprite( (int)Game1.TextureID.ResultBG, new Vector2( 128.0f, 128.0f ), Color.White );
					// Ending has no text of its own beyond the background and guide sprite; A
					// moves on to Save.
					DrawSystem.Sprite( (int)Game1.TextureID.MenuNetworkErrorGuide, new Vector2( 592.0f, 640.0f ), Color.White );
				}
				break;

			case Mode.HowTo:
				{
					DrawSystem.Sprite( (int)Game1.TextureID.MenuControlHelp, new Vector2( 64.0f, 128.0f ), Color.White );
					DrawSystem.Sprite( (int)Game1.TextureID.MenuNetworkErrorGuide, new Vector2( 592.0f, 640.0f ), Color.White );
				}
				break;

			case Mode.CreateSession:
				{
					DrawBG();

					RenderCreateSession();
				}
                break;

			case Mode.SearchSession:
				{
					DrawBG();

					RenderSearchSession();
				}
                break;

			case Mode.SelectSession:
				{
					DrawBG();

					RenderSelectSession();
				}
                break;

			case Mode.JoinSession:
				{
					DrawBG();

					RenderJoinSession();
				}
                break;

			case Mode.Lobby:
				{
					DrawBG();

					RenderLobby();
				}
                break;

			case Mode.VSGame:
				{
					RenderVSGame();
				}
                break;

			case Mode.AfterGame:
				{
					RenderAfterGame();
				}
                break;

			case Mode.Error:
				{
					DrawBG();
					DrawSystem.Sprite( (int)Game1.TextureID.MenuNetworkError, new Vector2( 384.0f, 128.0f ), Color.White );
					DrawSystem.Sprite( (int)Game1.TextureID.MenuNetworkErrorGuide, new Vector2( 592.0f, 640.0f ), Color.White );
				}
                break;

			//debug
			case Mode.DebugMenu:
				{
					// Rows are 32 px apart starting at y 96, and the arrow uses the same spacing,
					// so the row order must match the cursor meanings in the debug update.
					float posY = 96.0f;

					DrawText.Draw( "Title", new Vector2( 256.0f, posY ), Color.Yellow, 1.0f );
					posY			+= 32;
					DrawText.Draw( "Stage1", new Vector2( 256.0f, posY ), Color.Yellow, 1.0f );
					posY			+= 32;
					DrawText.Draw( "Stage2", new Vector2( 256.0f, posY ), Color.Yellow, 1.0f );
					posY			+= 32;
					DrawText.Draw( "Stage3", new Vector2( 256.0f, posY ), Color.Yellow, 1.0f );
					posY			+= 32;
					DrawText.Draw( "Stage1 H", new Vector2( 256.0f, posY ), Color.Yellow, 1.0f );
					posY			+= 32;
					DrawText.Draw( "Stage2 H", new Vector2( 256.0f, posY ), Color.Yellow, 1.0f );
					posY			+= 32;
					DrawText.Draw( "Stage3 H", new Vector2( 256.0f, posY ), Color.Yellow, 1.0f );
					posY			+= 32;
					DrawText.Draw( "VS Stage1", new Vector2( 256.0f, posY ), Color.Yellow, 1.0f );
					posY			+= 32;
					DrawText.Draw( "VS Stage2", new Vector2( 256.0f, posY ), Color.Yellow, 1.0f );
					posY			+= 32;
					DrawText.Draw( "VS Stage3", new Vector2( 256.0f, posY ), Color.Yellow, 1.0f );
					posY			+= 32;
					DrawText.Draw( "Result", new Vector2( 256.0f, posY ), Color.Yellow, 1.0f );
					posY			+= 32;
					DrawText.Draw( ">>", new Vector2( 224.0f, 96.0f + m_Cursor * 32.0f ), Color.Yellow, 1.0f );
				}
				break;

			case Mode.DebugGame:
			case Mode.DebugGameVS:
				{
					Battle.Render();
				}
				break;
			}
		}

		//num:選択項目数
		private static void MoveCursor( int num )
		{
			if( Input.OnUp() )
			{
				// Adding num - 1 instead of subtracting 1 keeps the left operand non-negative.
				// Example: with num 4, up from 0 gives 3 and down from 3 gives 0. num must be
				// positive, or the remainder divides by zero.
				m_Cursor = (m_Cursor + (num - 1)) % num;
				GameSound.Play( "cursor" );
			}
			if( Input.OnDown() )
			{
				m_Cursor = (m_Cursor + 1) % num;
				GameSound.Play( "cursor" );
			} 
		}

		private static void MoveCursorLR( int num )
		{
			// Unlike MoveCursor it clamps to 0..num-1 and plays the sound only when the cursor
			// actually moves.
			if( Input.OnLeft() )
			{
				if( m_Cursor > 0 )
				{
					m_Cursor--;
					GameSound.Play( "cursor" );
				}
			}
			if( Input.OnRight() )
			{
				if( m_Cursor < num - 1 )
				{
					m_Cursor++;
					GameSound.Play( "cursor" );
				}
			}
		}

		private static void DrawBG()
		{
			DrawSystem.Sprite( (int)Game1.TextureID.MenuBG, new Vector2( 280.0f, 0.0f ), Color.White );
		}

		private static void DrawTime( Vector2 pos, int time, Color col )
		{
			// Treats time as frames at 30 per second. Example: 1845 gives 1 minute, (61 % 60) = 1
			// second and 15 frames, which becomes 100*15/30 = 50 hundredths.
			int min		= time / 1800;
			int sec		= (time / 30) % 60;
			int msec	= time % 30;
			msec		= (100 * msec) / 30;

			// Minutes, seconds and hundredths are laid out 96 px apart, with the two colons
			// between them.
			DrawNumber( pos + new Vector2( -96,0.0f), min, true, col );
			DrawNumber( pos, sec, true, col );
			DrawNumber( pos + new Vector2( 96,0.0f), msec, true, col );

			DrawSystem.Sprite( (int)Game1.TextureID.MenuColon, pos + new Vector2( -64,0.0f), col );
			DrawSystem.Sprite( (int)Game1.TextureID.MenuColon, pos + new Vector2( 32,0.0f), col );
		}

		private static void InitVSMenu()
		{
			m_Cursor	= 0;

			// Forces a LAN session when Live is not available. Otherwise the earlier choice is
			// kept.
			if( !Input.m_EnableLive )
			{
				m_Live		= false;
			}
		}

		private static void UpdateVSMenu()
		{
			MoveCursor( 6 );

			// A lost sign-in also returns to the main menu, even without B, and returns before any
			// row is handled.
			if( Input.OnButtonB() || !GameNet.IsSignedIn() )
			{
				ChangeMode( Mode.MainMenu );
				GameSound.Play( "cancel" );
				return;
			}

			switch( m_Cursor )
			{
			case 0:
				if( Input.OnButtonA() )
				{
					// The host's own color goes in 1P, and 2P stays -1 until the joiner's color
					// arrives. The search row below does the reverse.
					m_PlayerColor1P = m_MyColor;
					m_PlayerColor2P = -1;

					// Win counts reset only when a new create or search starts, so they carry
					// across matches in the same session.
					ResetRecord();
					ChangeMode( Mode.CreateSession );
					GameSound.Play( "decide" );
				}
				break;

			case 1:
				if( Input.OnButtonA() )
				{
					m_PlayerColor1P = -1;
					m_PlayerColor2P = m_MyColor;

					ResetRecord();
					ChangeMode( Mode.SearchSession );
					GameSound.Play( "decide" );
				}
				break;

			case 2:
				// The Live option can be toggled only when Live is available. Otherwise left and
				// right just play the cancel sound.
				if( Input.m_EnableLive )
				{
					if( Input.OnLeft() )
					{
						if( m_Live == true )
						{
							m_Live		= false;
							GameSound.Play( "cursor" );
						}
					}
					if( Input.OnRight() )
					{
						if( m_Live == false )
						{
							m_Live		= true;
							GameSound.Play( "cursor" );
						}
					}
				}
				else
				{
					if( Input.OnLeft() || Input.OnRight() )
					{
						GameSound.Play( "cancel" );
					}
				}
				break;

			case 3:
				if( Input.OnLeft() )
				{
					if( m_VSStage > 0 )
					{
						m_VSStage--;
						GameSound.Play( "cursor" );
					}
				}
				if( Input.OnRight() )
				{
					// Three stages, indices 0–2.
					if( m_VSStage < 2 )
					{
						m_VSStage++;
						GameSound.Play( "cursor" );
					}
				}
				break;

			case 4:
				if( Input.OnLeft() )
				{
					if( m_MyColor > 0 )
					{
						m_MyColor--;
						GameSound.Play( "cursor" );
					}
				}
				if( Input.OnRight() )
				{
					// Four colors, indices 0–3.
					if( m_MyColor < 3 )
					{
						m_MyColor++;
						GameSound.Play( "cursor" );
					}
				}
				break;

			case 5:
				if( Input.OnLeft() )
				{
					if( m_ItemEnable )
					{
						m_ItemEnable	= false;
						GameSound.Play( "cursor" );
					}
				}
				if( Input.OnRight() )
				{
					if( !m_ItemEnable )
					{
						m_ItemEnable	= true;
						GameSound.Play( "cursor" );
					}
				}
				break;
			}
		}
		private static void RenderVSMenu()
		{
			int i;
			Color c, c2, c3, c4;

			// Row textures must follow MenuCreateSession in order, six rows 64 px apart.
			for( i=0; i<6; i++ )
			{
				if( i == m_Cursor )
				{
					c = Color.White;
				}
				else
				{
					c = Color.Gray;
				}
				DrawSystem.Sprite( (int)Game1.TextureID.MenuCreateSession + i, new Vector2( 256.0f, 128.0f + i * 64 ), c );
			}

			// On the focused row, the chosen option is white, the other is gray, and the brackets
			// wrap the chosen one. Unfocused, the chosen option is gray and the other black.
			if( m_Cursor == 2 )
			{
				if( m_Live )
				{
					c = Color.Gray;
					c2 = Color.White;

					DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorL, new Vector2( 838.0f, 128.0f + m_Cursor * 64.0f ), m_CursorColor );
					DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorR, new Vector2( 1006.0f, 128.0f + m_Cursor * 64.0f ), m_CursorColor );
				}
				else
				{
					c = Color.White;
					c2 = Color.Gray;
					
					DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorL, new Vector2( 658.0f, 128.0f + m_Cursor * 64.0f ), m_CursorColor );
					DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorR, new Vector2( 826.0f, 128.0f + m_Cursor * 64.0f ), m_CursorColor );
				}
			}
			else
			{
				if( m_Live )
				{
					c = Color.Black;
					c2 = Color.Gray;
				}
				else
				{
					c = Color.Gray;
					c2 = Color.Black;
				}
			}

			DrawSystem.Sprite( (int)Game1.TextureID.MenuSessionTypeLan, new Vector2( 690.0f, 256.0f ), c );
			DrawSystem.Sprite( (int)Game1.TextureID.MenuSessionTypeLive, new Vector2( 870.0f, 256.0f ), c2 );

			// Red mark over the Live option when the gamer is not signed in to Live.
			if( !Input.m_EnableLive )
			{
				DrawSystem.Sprite( (int)Game1.TextureID.UITargetNG, new Vector2( 902.0f, 248.0f ), Color.Red );
			}

			if( m_Cursor == 3 )
			{
				c = Color.White;
				c2 = Color.Gray;
			}
			else
			{
				c = Color.Gray;
				c2 = Color.Black;
			}

			// Stage digits come from consecutive textures after Menu1, 100 px apart. The brackets
			// follow the selected stage only when its row is focused.
			for( i=0; i<3; i++ )
			{
				if( m_VSStage == i )
				{
					DrawSystem.Sprite( (int)Game1.TextureID.Menu1 + i, new Vector2( 690.0f + i * 100, 320.0f ), c );

					if( m_Cursor == 3 )
					{
						DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorL, new Vector2( 658.0f + i * 100.0f, 128.0f + m_Cursor * 64.0f ), m_CursorColor );
						DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorR, new Vector2( 730.0f + i * 100.0f, 128.0f + m_Cursor * 64.0f ), m_CursorColor );
					}
				}
				else
				{
					DrawSystem.Sprite( (int)Game1.TextureID.Menu1 + i, new Vector2( 690.0f + i * 100, 320.0f ), c2 );
				}
			}

			// Brighter swatches while the row is focused. The frame is drawn at 690 + color*80,
			// which lines up with the swatches at 690, 770, 850 and 930.
			if( m_Cursor == 4 )
			{
				c		= new Color( (byte)32, (byte)255, (byte)32 );
				c2		= new Color( (byte)32, (byte)32, (byte)255 );
				c3		= new Color( (byte)255, (byte)32, (byte)32 );
				c4		= new Color( (byte)255, (byte)255, (byte)32 );

				DrawSystem.Sprite( (int)Game1.TextureID.MenuColorWaku, new Vector2( 690.0f + m_MyColor * 80.0f, 376.0f ), Color.White );
				DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorL, new Vector2( 690.0f + m_MyColor * 80.0f - 24.0f, 128.0f + m_Cursor * 64.0f ), m_CursorColor );
				DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorR, new Vector2( 690.0f + m_MyColor * 80.0f + 64.0f, 128.0f + m_Cursor * 64.0f ), m_CursorColor );
			}
			else
			{
				c		= new Color( (byte)16, (byte)128, (byte)16 );
				c2		= new Color( (byte)16, (byte)16, (byte)128 );
				c3		= new Color( (byte)128, (byte)16, (byte)16 );
				c4		= new Color( (byte)128, (byte)128, (byte)16 );

				DrawSystem.Sprite( (int)Game1.TextureID.MenuColorWaku, new Vector2( 690.0f + m_MyColor * 80.0f, 376.0f ), Color.Gray );
			}

			DrawSystem.Sprite( (int)Game1.TextureID.MenuColor, new Vector2( 690.0f, 376.0f ), c );
			DrawSystem.Sprite( (int)Game1.TextureID.MenuColor, new Vector2( 770.0f, 376.0f ), c2 );
			DrawSystem.Sprite( (int)Game1.TextureID.MenuColor, new Vector2( 850.0f, 376.0f ), c3 );
			DrawSystem.Sprite( (int)Game1.TextureID.MenuColor, new Vector2( 930.0f, 376.0f ), c4 );

			if( m_Cursor == 5 )
			{
				// Same highlight scheme as the Live row, with off on the left and on on the right.
				if( m_ItemEnable )
				{
					c = Color.Gray;
					c2 = Color.White;

					DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorL, new Vector2( 838.0f, 128.0f + m_Cursor * 64.0f ), m_CursorColor );
					DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorR, new Vector2( 1006.0f, 128.0f + m_Cursor * 64.0f ), m_CursorColor );
				}
				else
				{
					c = Color.White;
					c2 = Color.Gray;
					
					DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorL, new Vector2( 658.0f, 128.0f + m_Cursor * 64.0f ), m_CursorColor );
					DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorR, new Vector2( 826.0f, 128.0f + m_Cursor * 64.0f ), m_CursorColor );
				}
			}
			else
			{
				if( m_ItemEnable )
				{
					c = Color.Black;
					c2 = Color.Gray;
				}
				else
				{
					c = Color.Gray;
					c2 = Color.Black;
				}
			}

			DrawSystem.Sprite( (int)Game1.TextureID.MenuItemOff, new Vector2( 690.0f, 448.0f ), c );
			DrawSystem.Sprite( (int)Game1.TextureID.MenuItemOn, new Vector2( 870.0f, 448.0f ), c2 );

            // Create and search rows have no option, so they get wide brackets around the row
            // label.
            if (m_Cursor < 2)
            {
				DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorL, new Vector2( 224.0f, 128.0f + m_Cursor * 64.0f ), m_CursorColor );
				DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorR, new Vector2( 700.0f, 128.0f + m_Cursor * 64.0f ), m_CursorColor );
			}
		}
		
		private static void QuitVSMenu()
		{
		}

		private static void InitCreateSession()
		{
		}

		private static void UpdateCreateSession()
		{
			// Waits for the second Main frame, when m_ModeTimer is 1, so the creating sprite has
			// been drawn once before the call runs.
			if( m_ModeTimer == 1 )
			{
				// The result of GameNet.CreateSession alone decides between Lobby and Error.
				if( GameNet.CreateSession( m_Live, m_VSStage, m_ItemEnable ) )
				{
					ChangeMode( Mode.Lobby );
				}
				else
				{
					ChangeMode( Mode.Error );
				}
			}
		}
 
		private static void QuitCreateSession()
		{
		}

		private static void RenderCreateSession()
		{
			DrawSystem.Sprite( (int)Game1.TextureID.MenuCreating, new Vector2( 480.0f, 128.0f ), Color.White );
		}

		private static void InitSearchSession()
		{
		}

		private static void UpdateSearchSession()
		{
			// Same second-frame timing as creating, so the searching sprite shows before the
			// search runs.
			if( m_ModeTimer == 1 )
			{
				if( GameNet.SearchSession( m_Live ) )
				{
					ChangeMode( Mode.SelectSession );
				}
				else
				{
					ChangeMode( Mode.Error );
				}
			}
		}

		private static void QuitSearchSession()
		{
		}

		private static void RenderSearchSession()
		{
			DrawSystem.Sprite( (int)Game1.TextureID.MenuSearching, new Vector2( 480.0f, 128.0f ), Color.White );
		}

		private static void InitSelectSession()
		{
			m_Cursor		= 0;
		}

		private static void UpdateSelectSession()
		{
			//もし１つ以上部屋立ってないならヴァック
			if( GameNet.GetNumSession() > 0 )
			{
				// The cursor wraps over the sessions found, starting at 0 from InitSelectSession.
				MoveCursor( GameNet.GetNumSession() );

				if( Input.OnButtonA() )
				{
					// Copies the host's stage and item setting, so the joiner starts the match
					// with the same settings. m_Cursor keeps the chosen index for JoinSession.
					m_VSStage		= GameNet.GetFindSession(m_Cursor).Stage;
					m_ItemEnable	= GameNet.GetFindSession(m_Cursor).ItemEnable;

					ChangeMode( Mode.JoinSession );
				}
				else if( Input.OnButtonB() )
				{
					ChangeMode( Mode.VSMenu );
				}
			}
			//もし１つも部屋立ってねえなら
			else
			{
				// With no sessions found, only A is read and it returns to the VS menu.
				if( Input.OnButtonA() )
				{
					ChangeMode( Mode.VSMenu );
				}
			}
		}

		private static void QuitSelectSession()
		{
		}

		private static void RenderSelectSession()
		{
			//もし１つ以上部屋立ってるなら
			if( GameNet.GetNumSession() > 0 )
			{
				DrawSystem.Sprite( (int)Game1.TextureID.MenuHostName, new Vector2( 192.0f, 128.0f ), Color.White );
				DrawSystem.Sprite( (int)Game1.TextureID.MenuStage, new Vector2( 640.0f, 128.0f ), Color.White );
				DrawSystem.Sprite( (int)Game1.TextureID.MenuItem, new Vector2( 896.0f, 128.0f ), Color.White );

				for( int i=0; i<GameNet.GetNumSession(); i++ )
				{
					Color c;
					if( i == m_Cursor )
					{
						c = Color.White;
					}
					else
					{
						c = Color.Gray;
					}

					float posY			= 192 + i * 80.0f;
					DrawSystem.Sprite( (int)Game1.TextureID.MenuNamePlate, new Vector2( 192.0f, posY ), c );

					// Stage digits reuse the consecutive textures after Menu1, indexed by each
					// session's Stage.
					DrawSystem.Sprite( (int)Game1.TextureID.Menu1 + GameNet.GetFindSession(i).Stage, new Vector2( 704.0f, posY + 8 ), c );
					if( GameNet.GetFindSession(i).ItemEnable )
					{
						DrawSystem.Sprite( (int)Game1.TextureID.MenuItemOn, new Vector2( 896.0f, posY + 8.0f ), c );
					}
					else
					{
						DrawSystem.Sprite( (int)Game1.TextureID.MenuItemOff, new Vector2( 896.0f, posY + 8.0f ), c );
					}
					DrawText.Draw( GameNet.GetFindSession(i).Gamertag, new Vector2( 204, posY + 12.0f ), c, 1.25f );
				}

				// Rows are 80 px apart from y 192, so the brackets use the same spacing with an 8
				// px offset.
				DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorL, new Vector2( 160.0f, 200.0f + m_Cursor * 80.0f ), m_CursorColor );
				DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorR, new Vector2( 600.0f, 200.0f + m_Cursor * 80.0f ), m_CursorColor );
			}
			//もし１つも部屋立ってないなら
			else
			{
				DrawSystem.Sprite( (int)Game1.TextureID.MenuNotFound, new Vector2( 480.0f, 128.0f ), Color.White );
				DrawSystem.Sprite( (int)Game1.TextureID.MenuNetworkErrorGuide, new Vector2( 592.0f, 640.0f ), Color.White );
			}
		}

		private static void InitJoinSession()
		{
		}

		private static void UpdateJoinSession()
		{
			if( m_ModeTimer == 1 )
			{
				// Relies on m_Cursor still holding the index chosen in SelectSession. JoinSession
				// has no setup that resets it.
				if( GameNet.JoinSession( m_Cursor ) )
				{
					ChangeMode( Mode.Lobby );
				}
				else
				{
					ChangeMode( Mode.Error );
				}
			}
		}

		private static void QuitJoinSession()
		{
		}

		private static void RenderJoinSession()
		{
			DrawSystem.Sprite( (int)Game1.TextureID.MenuJoining, new Vector2( 480.0f, 128.0f ), Color.White );
		}

		private static void InitLobby()
		{
		}

		private static void UpdateLobby()
		{
			// A match can start only after both colors are known. The host starts it once GameNet
			// reports ready with more than one gamer. The joiner follows when the session state
			// turns to Playing, taking player index 1.
			if( m_PlayerColor1P != -1 && m_PlayerColor2P != -1 )
			{
				if( GameNet.IsHost() )
				{
					if( GameNet.IsReady() && GameNet.GetNumGamers() > 1 )
					{
						GameNet.StartGame();
						m_PlayerIndex = 0;
						ChangeMode( Mode.VSGame );
						return;
					}
				}
				else 
				{
					if( GameNet.GetState() == NetworkSessionState.Playing )
					{
						m_PlayerIndex = 1;
						ChangeMode( Mode.VSGame );
						return;
					}
				}
			}


			// Sends the local color every 15 frames, on timer 0, 15, 30 and so on, until the
			// peer's copy fills its -1.
			if( m_ModeTimer % 15 == 0)
			{
				Battle.SendMyColor(m_MyColor);
			}

			// A joiner left alone in the session leaves it and returns to the VS menu. A host
			// stays and waits.
			if( (!GameNet.IsHost()) && GameNet.GetNumGamers() < 2 )
			{
				GameNet.LeaveSession();
				ChangeMode( Mode.VSMenu );
				return;
			}
			else
			{
				if( Input.OnButtonA() )
				{
					GameNet.SetReady();
				}
				else if( Input.OnButtonB() )
				{
					GameNet.LeaveSession();
					ChangeMode( Mode.VSMenu );
				}
			}

			// Received data is processed only on frames that did not leave the lobby or start a
			// match above.
			Battle.CheckRecvData();
		}

		private static void QuitLobby()
		{
		}

		/// <summary>
		/// Draws digits right to left, starting at pos and moving 28 px left per digit, capped at
		/// 99. Example: 7 without fix draws one digit shifted 14 px left, while 7 with fix draws 0
		/// and 7.
		/// </summary>
		private static void DrawNumber( Vector2 pos, int num, bool fix, Color col )
		{
			if( num > 99 )
			{
				num = 99;
			}

			int max;
			if( num > 9 || fix )
			{
				max = 2;
			}
			else
			{
				max = 1;
				pos.X = pos.X - 14.0f;
			}

			for( int i=0; i<max; i++ )
			{
				// Digit textures must follow Menu0 in order 0 to 9.
				DrawSystem.Sprite( (int)Game1.TextureID.Menu0 + (num % 10), pos, col );
				num		/= 10;
				pos.X = pos.X - 28.0f;
			}
		}

		private static void RenderLobby()
		{
			if( GameNet.IsSessionExist() )
			{
				for( int i=0; i<GameNet.GetNumGamers(); i++ )
				{
					// Gamer i is drawn at x 160 + i*560, which lines up with the two name plates
					// at 160 and 720.
					Vector2 pos = new Vector2( 160.0f + i * 560.0f , 192.0f );
					if( GameNet.GetGamer(i).IsReady )
					{
						DrawSystem.Sprite( (int)Game1.TextureID.MenuReady, pos + new Vector2( 0.0f, -32.0f ), Color.White );
					}
					DrawText.Draw( GameNet.GetGamer(i).Gamertag, pos + new Vector2( 12.0f, 12.0f ), Color.White, 1.25f );
				}
			}

			DrawSystem.Sprite( (int)Game1.TextureID.MenuNamePlate, new Vector2( 160.0f, 192.0f ), Color.White );
			DrawSystem.Sprite( (int)Game1.TextureID.MenuNamePlate, new Vector2( 720.0f, 192.0f ), Color.White );
			DrawSystem.Sprite( (int)Game1.TextureID.MenuVS, new Vector2( 576.0f, 200.0f ), Color.White );
			DrawSystem.Sprite( (int)Game1.TextureID.MenuHyphen, new Vector2( 608.0f, 288.0f ), Color.White );
			DrawSystem.Sprite( (int)Game1.TextureID.MenuLobbyGuide, new Vector2( 448.0f, 640.0f ), Color.White );

			// The host's wins are shown left of the hyphen and the joiner's on the right.
			DrawNumber( new Vector2( 560.0f, 288.0f ), m_Win1P, false, Color.White );
			DrawNumber( new Vector2( 720.0f, 288.0f ), m_Win2P, false, Color.White );
		}

		private static void InitVSGame()
		{
			// Versus battles always use Normal difficulty and pass this side's player index with
			// both colors settled in the lobby.
			Battle.Initialize( (Battle.Stage)m_VSStage, Battle.BattleType.VSPlayer, Battle.EnumDifficulty.Normal, m_PlayerIndex, m_PlayerColor1P, m_PlayerColor2P, m_ItemEnable );
		}

		private static void UpdateVSGame()
		{
			Battle.CheckRecvData();
			Battle.Update();

			// If the peer disappears mid-match, the session is left and Error is shown.
			if( GameNet.GetNumGamers() < 2 )
			{
				GameNet.LeaveSession();
				ChangeMode( Mode.Error );
			}
			else if( Battle.IsEnd() )
			{
				// The host counts its own clear as Win1P, and the joiner counts its own clear as
				// Win2P. When the host clears and the joiner does not, both sides add to Win1P.
				if( GameNet.IsHost() )
				{
					if( Battle.IsCleared() )
					{
						m_Win1P++;
					}
					else
					{
						m_Win2P++;
					}

					GameNet.EndGame();
					ChangeMode( Mode.Lobby );
				}
				else
				{
					// The joiner returns only when the session is back in the lobby state, so both
					// sides re-enter the lobby after the host ends the game.
					if( GameNet.GetState() == NetworkSessionState.Lobby )
					{
						if( Battle.IsCleared() )
						{
							m_Win2P++;
						}
						else
						{
							m_Win1P++;
						}

						ChangeMode( Mode.Lobby );
					}
				}
			}
		}

		private static void QuitVSGame()
		{
			Battle.Quit();
		}

		private static void RenderVSGame()
		{
			Battle.Render();
		}

		private static void InitAfterGame()
		{
		}

		private static void UpdateAfterGame()
		{
		}

		private static void QuitAfterGame()
		{
		}

		private static void RenderAfterGame()
		{
		}

		private static void UpdatePauseMenu()
		{
			// Two items: 0 resumes and 1 exits to LevelSelect without recording anything. The exit
			// still runs Battle.Quit through ModeQuit.
			MoveCursor( 2 );

			//さくせん
			if( Input.OnButtonA() )
			{
				GameSound.Play( "decide" );

				if( m_Cursor == 0 )
				{
					m_PauseFlag	= false;
				}
				else
				{
					m_PauseFlag	= false;
					ChangeMode( Mode.LevelSelect );
				}
			}
			else if( Input.OnButtonB() || Input.OnButtonStart() )
			{
				m_PauseFlag	= false;
				GameSound.Play( "cancel" );
			}
		}

		private static void RenderPauseMenu()
		{
			// Dims the full 1280x720 screen at half alpha, then shows the control help under the
			// two items.
			DrawSystem.SpriteRect( (int)Game1.TextureID.UIWhite16, new Rectangle( 0, 0, 1280, 720 ), new Color( (byte)0, (byte)0, (byte)0, (byte)128 ) );

			DrawSystem.SpriteRect( (int)Game1.TextureID.MenuControlHelp, new Rectangle( 208, 288, 864, 384 ), new Color( (byte)192, (byte)192, (byte)192, (byte)192 ) );

			Color	c;
			Color	c2;
			if( m_Cursor == 0 )
			{
				c	= Color.White;
				c2	= Color.Gray;
				DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorL, new Vector2( 468.0f, 128.0f ), m_CursorColor );
				DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorR, new Vector2( 788.0f, 128.0f ), m_CursorColor );
			}
			else
			{
				c	= Color.Gray;
				c2	= Color.White;
				DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorL, new Vector2( 468.0f, 192.0f ), m_CursorColor );
				DrawSystem.Sprite( (int)Game1.TextureID.MenuCursorR, new Vector2( 788.0f, 192.0f ), m_CursorColor );
			}

			DrawSystem.Sprite( (int)Game1.TextureID.MenuResumeGame, new Vector2( 512.0f, 140.0f ), c );
			DrawSystem.Sprite( (int)Game1.TextureID.MenuExitGame, new Vector2( 512.0f, 204.0f ), c2 );
		}


		/// <summary>
		/// The remote player is 2P on the host and 1P on a joiner. This fills the -1 slot that
		/// UpdateLobby waits on.
		/// </summary>
		public static void SetRemotePlayerColor(int colidx)
		{
			if (GameNet.IsHost())
			{
				m_PlayerColor2P = colidx;
			}
			else
			{
				m_PlayerColor1P = colidx;
			}
		}

		public static void ResetRecord()
		{
			m_Win1P = 0;
			m_Win2P = 0;
		}

		/// <summary>
		/// Sets 2P back to unknown, so a host's lobby waits until SetRemotePlayerColor supplies a
		/// color again.
		/// </summary>
		public static void ResetClientColor()
		{
			m_PlayerColor2P = -1;
		}
	}
}
