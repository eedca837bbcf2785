/*
 * Runs one multi-phase boss as a per-frame state machine: Update dispatches on m_Mode through an
 * intro, alternating barrage phases, a fade-out, a series of roaming battery spawns, a revived
 * form that gains a reflector, and a final particle burst that clears the battle. The one
 * hit-point holder m_Target[0] is reused in turn for the body, each battery and the revived body,
 * and phases advance when its life reaches a threshold or zero. After each handler, Update
 * advances m_ModeTimer, rebuilds m_Matrix and eases the wing points, so bullets fired inside a
 * handler start from the previous frame's wing positions. CheckDamage tests the reflector before
 * the target, and Render draws the body only while it is lit, then the battery and reflector.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DrawSystem360;

namespace XboxMechShooter
{
	class EnemyStingray : Enemy
	{
#region 宣言

		/// <summary>
		/// Phases run in this order: Intro, then Wait and Wait2 alternating, Death, Battery, Last,
		/// Last2, Last3, Death2, End. Wait and Wait2 share UpdateWait, which branches on the mode.
		/// </summary>
		enum Mode
		{
			Intro,		// 登場（急旋回）
			Wait,		// 弾幕展開
			Wait2,		// 弾幕展開
			Death,		// 死亡前
			Battery,	// パーツ攻撃
			Last,		// 第二形態登場
			Last2,		// 第二形態回避能力付加
			Last3,		// 第二形態死亡前
			Death2,		// 第二形態死亡→死亡演出
			End,		// 死亡演出終了（後始末中）
		}

		/// <summary>
		/// Sub-state used only while m_Mode is Battery; it stays None until UpdateDeath first calls
		/// StartBattery.
		/// </summary>
		enum BatteryMode
		{
			None,		// なし
			Intro,		// 登場
			Alive,		// 生きてる
			Dead,		// 死んだ
		}

		private Mode m_Mode;
		/// <summary>
		/// Frames since the last mode change. Transitions set it to 0 and Update increments it
		/// after the handler, so the next mode's handler first sees 1; only Initialize lets
		/// UpdateIntro see 0.
		/// </summary>
		private int m_ModeTimer;

		/// <summary>
		/// Body world matrix rebuilt by CalcMatrix from yaw m_Dir, roll m_BodyRoll and translation
		/// m_Pos; wing points, bullets, reflector and particles all derive from it.
		/// </summary>
		private Matrix m_Matrix;

		private Vector3 m_Pos;
		private float m_Dir;

		/// <summary>
		/// Hit flash: set to 1 on a hit, then Update removes 20% of it per frame (1, 0.8, 0.64,
		/// ...). It brightens body and battery colors.
		/// </summary>
		private float m_Flash;
		/// <summary>
		/// Body brightness scale; Render skips the body models once it drops to 0.01 or below.
		/// </summary>
		private float m_Bright;

		/// <summary>
		/// Root points follow m_Matrix exactly each frame; the mid and tip points ease toward their
		/// targets in SetWingPos. m_WingWidth (0 to 1) stretches the mid and tip points outward,
		/// and m_WingEmitPower scales wing particle color and trail lifetime.
		/// </summary>
		private Vector3 m_WingRootLPos;
		private Vector3 m_WingLPos;
		private Vector3 m_WingTopLPos;
		private Vector3 m_WingRootRPos;
		private Vector3 m_WingRPos;
		private Vector3 m_WingTopRPos;
		private float m_WingAngle;
		private float m_WingWidth;
		private float m_WingEmitPower;

		/// <summary>
		/// Orbit angle around the world origin. m_RevSpeed swings as sin(m_RevSpeedAngle) times
		/// 0.003, so the orbit drifts one way, slows and reverses.
		/// </summary>
		private float m_Revolution;
		private float m_RevSpeed;
		private float m_RevSpeedAngle;
		private int m_AttackInterval;
		
		/// <summary>
		/// Battery state: position and wander target on the XZ plane, facing, two independent fire
		/// countdowns, barrier spin angle, and how many batteries have been destroyed.
		/// </summary>
		private BatteryMode m_BatteryMode;
		private int m_BatteryModeTimer;
		private Vector3 m_BatteryPos;
		private Vector3 m_BatteryTagPos;
		private float m_BatteryDir;
		private float m_BatteryMoveDir;
		private int m_BatteryAttackTimer;
		private int m_BatteryAttackTimer2;
		private float m_BatteryBarrier;
		private int m_BatteryCount;

		/// <summary>
		/// Reflector state: whether it exists, swing direction and its 90-frame phase counter,
		/// current pitch, and the counter-fire countdown started by a blocked shot.
		/// </summary>
		private bool m_ReflectEnable;
		private bool m_ReflectFoward;
		private int m_ReflectFowardTimer;
		private float m_ReflectPitch;
		private int m_ReflectTimer;

		/// <summary>
		/// m_BodyRoll is random jitter during Death2; m_DeathBright rises from 0 in Death2 and is
		/// passed as the w component of every body draw's color vector.
		/// </summary>
		private float m_BodyRoll;
		private float m_DeathBright;

		/// <summary>
		/// 初期化
		/// </summary>
		public override void Initialize()
		{
			m_Exist = true;

			m_Mode = Mode.Intro;
			m_ModeTimer = 0;

			m_Pos = new Vector3( 0.0f, -10.0f, -40.0f );
			m_Dir = 0.0f;

			// m_Matrix must be built before SetWingPos, which reads it; passing true snaps the
			// wing points instead of easing them from their default zero vectors.
			CalcMatrix();

			m_Flash = 0.0f;
			m_Bright = 1.0f;

			m_WingWidth = 0.4f;
			m_WingEmitPower = 0.0f;
			SetWingPos( true );

			// Only index 0 is read or written in this class; it starts inactive and is armed at
			// the end of the intro.
			m_Target = new Target[2];
			for ( int t = 0; t < m_Target.Length; t++ )
				m_Target[t] = new Target( 1, false, false, new Vector3( 0, 0, 0 ), 1.0f );

			m_Revolution = 0.0f;
			m_RevSpeed = 0.0f;
			m_RevSpeedAngle = 0.0f;
			m_AttackInterval = 0;

			m_BodyRoll = 0.0f;
			m_DeathBright = 0.0f;

			// ビーコン設置初期化
			InitBattery();
			// The reflector starts disabled, so CheckDamage and RenderReflect skip it until
			// StartReflect runs in UpdateLast.
			InitReflect();
		}

		/// <summary>
		/// 更新
		/// </summary>
		public override void Update()
		{
			switch ( m_Mode )
			{
				case Mode.Intro:            UpdateIntro(); break;
				case Mode.Wait:             UpdateWait(); break;
				case Mode.Wait2:            UpdateWait(); break;
				case Mode.Death:            UpdateDeath(); break;
				case Mode.Battery:          UpdateBattery(); break;
				case Mode.Last:             UpdateLast(); break;
				case Mode.Last2:            UpdateLast2(); break;
				case Mode.Last3:            UpdateLast3(); break;
				case Mode.Death2:           UpdateDeath2(); break;
			}

			// Incremented after the handler, so a handler that resets the timer still sees the
			// count grow by one this frame.
			m_ModeTimer++;

			CalcMatrix();

			// Advances 0.1 rad per frame; EmitWing feeds it to GetColor, so wing colors cycle.
			m_WingAngle = GameMath.RoundAngle( m_WingAngle + 0.1f );
			// Easing rather than snapping lets the wings trail the body when it turns or when
			// m_WingWidth changes.
			SetWingPos( false );
			// Death2 uses the scattering emitter; End emits nothing, so the wings vanish once the
			// boss is cleared.
			if ( m_Mode == Mode.Death2 )
				EmitWingDeath();
			else if ( m_Mode != Mode.End )
				EmitWing();

			m_Flash -= m_Flash * 0.2f;
		}

		/// <summary>
		/// 描画
		/// </summary>
		public override void Render()
		{
			// In End nothing is drawn, including the battery and reflector.
			if ( m_Mode == Mode.End ) return;

			// The body stays hidden while faded out during Death and Battery, but the battery and
			// reflector below are still drawn.
			if ( m_Bright > 0.01f )
			{
				// A flash of 1 doubles the color; m_Bright scales it toward black during fades.
				Vector3 color = new Vector3( 2.0f, 1.0f, 0.5f ) * ( 1.0f + m_Flash )
					* m_Bright;
				Vector3 color2 = new Vector3( 2.0f, 0.25f, 0.25f ) * ( 1.0f + m_Flash )
					* m_Bright ;

				// The wings reuse the body rotation with only the translation replaced by the
				// eased mid-wing points.
				Matrix mtx = m_Matrix;
				mtx.Translation = m_WingRPos;
				DrawSystem.DrawModelColor( (int)Game1.ModelID.Boss03Wing,
					DrawSystem.ShaderPass.MColor, mtx, 0, 0,
					null, null, -1.0f,
					new Vector4(1, 1, 1, m_DeathBright), color );
				mtx.Translation = m_WingLPos;
				DrawSystem.DrawModelColor( (int)Game1.ModelID.Boss03Wing,
					DrawSystem.ShaderPass.MColor, mtx, 0, 0,
					null, null, -1.0f,
					new Vector4(1, 1, 1, m_DeathBright), color );

				DrawSystem.DrawModelColor( (int)Game1.ModelID.Boss03Body,
					DrawSystem.ShaderPass.MColor,
					m_Matrix, 0, 0, null, null,
					-1.0f,
					new Vector4(1, 1, 1, m_DeathBright),
					color );

				DrawSystem.DrawModelColor( (int)Game1.ModelID.Boss03Core,
					DrawSystem.ShaderPass.MColor,
					m_Matrix, 0, 0, null, null,
					-1.0f,
					new Vector4(1, 1, 1, m_DeathBright ),
					color2 );
			}

			// ビーコン描画
			RenderBattery();
			// リフレクタ描画
			RenderReflect();
		}

		public override void Quit()
		{
		}

		/// <summary>
		/// While m_Target[0] is active and alive, newpos comes from GameMath.CheckSphereVsSphereXZ
		/// against the target position with a fixed radius of 2.0; otherwise pos is returned
		/// unchanged and the result is false.
		/// </summary>
		public override bool CheckBodyColi( Vector3 pos, float radius,
			out Vector3 newpos )
		{
			bool ret = false;

			newpos = pos;

			// ターゲット
			if ( m_Target[0].m_Active && m_Target[0].m_Life > 0 )
			{
				if ( GameMath.CheckSphereVsSphereXZ( newpos,
					m_Target[0].m_Pos, 2.0f, out newpos ) )
					ret = true;
			}

			return ret;
		}

		public override bool CheckDamage( Vector3 pos0, Vector3 pos1,
			float radius, int dmg, out Vector3 hitpos )
		{
			// A boss that no longer exists never reports a hit, and hitpos is the segment start.
			if ( !m_Exist )
			{
				hitpos = pos0;
				return false;
			}

			bool ret = false;

			// リフレクタ
			if ( m_ReflectEnable )
			{
				// The cone is built from the reflector's Right and Backward axes and moved 5 units
				// along Backward, the same offset RenderReflect uses to draw it.
				Matrix mtx = Matrix.CreateRotationX( m_ReflectPitch );
				mtx *= m_Matrix;

				Matrix mtx2 = Matrix.CreateWorld( new Vector3(0, 0, 0),
					mtx.Right, mtx.Backward );
				mtx2.Translation = mtx.Translation + mtx.Backward * 5.0f;

				if ( GameMath.CheckLineVsCorn( pos0, pos1, mtx2, 5.0f, 1.0f, out hitpos ) )
				{
					// Moving m_ReflectTimer from 0 to 1 starts UpdateReflect's counter-fire
					// countdown; more hits during the countdown neither restart it nor replay the
					// sound.
					if ( m_ReflectTimer == 0 )
					{
						m_ReflectTimer = 1;
						GameSound.Play( "bs3_reflect", hitpos );
					}
					return true;
				}
			}

			// ターゲット
			if ( m_Target[0].m_Active && m_Target[0].m_Life > 0 )
			{
				// Battery barrier: a segment with either end farther than 5 units from the battery
				// that crosses a 5-unit sphere returns true with no damage. Only segments lying
				// entirely within 5 units reach the damage test.
				if ( m_Mode == Mode.Battery )
				{
					Vector3 tmp,tmp2;
					tmp = m_Target[0].m_Pos - pos0;
					tmp2 = m_Target[0].m_Pos - pos1;
					if ( tmp.LengthSquared() > 5.0f * 5.0f ||
						tmp2.LengthSquared() > 5.0f * 5.0f )
					{
						if ( GameMath.CheckLineVsSphere( pos0, pos1,
							m_Target[0].m_Pos, 5.0f, out hitpos ) )
							return true;
					}
				}

				// The hit radius is the target's own radius plus the shot's radius, for example 3
				// + radius for the body and 1 + radius for a battery.
				if ( GameMath.CheckLineVsSphere( pos0, pos1,
					m_Target[0].m_Pos, m_Target[0].m_Radius + radius,
					out hitpos ) )
				{
					m_Target[0].Damage( dmg );
					Battle.GetCurrentPlayer().SetHit();

					m_Flash = 1.0f;
					GameSound.Play( "bs3_damage", hitpos );
					return true;
				}
			}

			// On a miss, hitpos is the segment end.
			hitpos = pos1;
			return ret;
		}

#endregion
#region 本体

		private void UpdateIntro()
		{
			// The intro is timed in frames: a sound at 15, a rise up to 160, an explosion ring at
			// 160, then a backward glide.
			if ( m_ModeTimer == 15 )
			{
				GameSound.Play( "bs3_intro" );
			}

			// Sixteen delayed bullets on a half ellipse, 16 units wide and 8 high, centered 2
			// units below the body; angle PI*i/16 runs from 0 up to 15/16 PI, so i=8 lands 8 units
			// straight up. The return skips movement on that frame.
			if ( m_ModeTimer == 160 )
			{
				// 出現時の爆発
				for ( int i = 0; i < 16; i++ )
				{
					float angle = GameMath.PI * i / 16.0f;
					Vector3 pos = m_Matrix.Translation - m_Matrix.Up * 2.0f;
					pos += m_Matrix.Right * (float)Math.Cos( angle ) * 16.0f
						+ m_Matrix.Up * (float)Math.Sin( angle ) * 8.0f;
					BulletManager.Fire(
						BulletManager.BulletType.Boss3Delay,
						-1, pos, m_Matrix.Backward, 1.0f, -1 );
				}
				return;
			}

			// Rising 0.25 per frame from Y -10 reaches 13 after 92 frames. The wings then widen
			// from 0.4 to 1 in 20 frames and emit power climbs to 1 in about 34 more, all before
			// frame 160. m_Dir goes from -2.3 to 0 as the body rises, giving the turn.
			if ( m_ModeTimer <= 160 )
			{
				// 横から顔
				m_Pos.Y += 0.25f;
				if ( m_Pos.Y > 13.0f )
				{
					m_Pos.Y = 13.0f;

					m_WingWidth += 0.03f;
					if ( m_WingWidth > 1.0f )
					{
						m_WingWidth = 1.0f;
						m_WingEmitPower += 0.03f;
						if ( m_WingEmitPower > 1.0f )
						{
							m_WingEmitPower = 1.0f;
						}
					}
				}
				m_Dir = ( m_Pos.Y - 13.0f ) * 0.1f;
			}
			else
			{
				// 上から目
				m_Pos.Z -= 0.5f;
				// Over 60 frames Z goes from -40 to -70 and Y from 13 to 20.5. These are exactly
				// DefaultMove's values at revolution 0 (radius 70 along Forward, height 20.5 + sin
				// 0), so the orbit starts with no jump.
				m_Pos.Y += 0.125f;
				if ( m_Pos.Z < -70.0f )
				{
					m_Pos.Z = -70.0f;
					m_Pos.Y = 20.5f;

					m_Mode = Mode.Wait;
					m_ModeTimer = 0;

					m_WingWidth = 1.0f;
					m_WingEmitPower = 1.0f;

					// Arming the target here makes the body damageable only once it reaches its
					// orbit.
					m_Target[0].m_Exist = true;
					m_Target[0].m_Active = true;
					m_Target[0].m_Life = Params.m_Boss3Life;
					m_Target[0].m_LifeMax = Params.m_Boss3Life;
					m_Target[0].m_Pos = m_Pos;
					m_Target[0].m_Radius = 3.0f;

					m_Intro = false;
				}
			}
		}

		private void UpdateWait()
		{
			DefaultMove();

			// 攻撃
			m_AttackInterval++;

			// Counts past 60, so a volley fires every 61 frames.
			if ( m_AttackInterval > 60 )
			{
				// Wait2 drops a Sol bullet at a random floor point within 50 units on X and Z;
				// Wait fires four delayed bullets from the wing mid and tip points along the
				// body's Backward axis.
				if ( m_Mode == Mode.Wait2 )
				{
					// ソル
					Vector3 pos = new Vector3( Game1.GetRandom( -50.0f, 50.0f ), 0.0f,
						Game1.GetRandom( -50.0f, 50.0f ) );
					BulletManager.Fire( BulletManager.BulletType.Boss3Sol,
						-1, pos, new Vector3( 0, 0, 0 ), 0.2f, -1 );
				}
				else
				{
					// 遅延弾発射
					BulletManager.Fire(
						BulletManager.BulletType.Boss3Delay,
						-1, m_WingTopRPos, m_Matrix.Backward, 1.0f, -1 );
					BulletManager.Fire(
						BulletManager.BulletType.Boss3Delay,
						-1, m_WingTopLPos, m_Matrix.Backward, 1.0f, -1 );
					BulletManager.Fire(
						BulletManager.BulletType.Boss3Delay,
						-1, m_WingRPos, m_Matrix.Backward, 1.0f, -1 );
					BulletManager.Fire(
						BulletManager.BulletType.Boss3Delay,
						-1, m_WingLPos, m_Matrix.Backward, 1.0f, -1 );
				}

				m_AttackInterval = 0;
			}

			// 死亡
			if ( m_Target[0].m_Life == 0 )
			{
				m_Target[0].m_Exist = false;
				m_Target[0].m_Active = false;
				
				m_Mode = Mode.Death;
				m_ModeTimer = 0;

				GameSound.Play( "bs3_fade_out", m_Pos );
			}

			// モード切替
			if ( m_ModeTimer > 300 )
			{
				if ( m_Mode == Mode.Wait2 )
				{
					m_Mode = Mode.Wait;
				}
				else
				{
					m_Mode = Mode.Wait2;
				}
				m_ModeTimer = 0;
			}
		}

		private void UpdateDeath()
		{
			// 翼演出
			m_WingEmitPower -= 0.01f;
			if ( m_WingEmitPower < 0.0f )
			{
				m_WingEmitPower = 0.0f;
			}

			// ボディ演出
			m_Bright -= 0.01f;
			if ( m_Bright < 0.0f ) m_Bright = 0.0f;

			// カウントダウン
			if ( m_ModeTimer > 180 )
			{
				// ビーコン攻撃へ移行
				m_Mode = Mode.Battery;
				m_ModeTimer = 0;
				StartBattery();
			}
		}

		private void UpdateBattery()
		{
			ControlBattery();
		}

		private void UpdateLast()
		{
			// 翼演出
			m_WingEmitPower += 0.01f;
			if ( m_WingEmitPower > 1.0f )
			{
				m_WingEmitPower = 1.0f;
			}

			// ボディ演出
			m_Bright += 0.01f;
			if ( m_Bright > 1.0f )
				m_Bright = 1.0f;

			DefaultMove();

			// 攻撃
			m_AttackInterval++;

			// Every 181 frames, one Boss3Round bullet leaves each wing tip, with -0.015 on the
			// right and +0.015 on the left, each with 32 random particles.
			if ( m_AttackInterval > 180 )
			{
				// レイ発射
				BulletManager.Fire(
					BulletManager.BulletType.Boss3Round,
					-1, m_WingTopRPos, m_Matrix.Backward, -0.015f, -1 );
				for ( int i = 0; i < 32; i++ )
				{
					GameEffect.EmitParticle( Game1.GetRandomInt( 20, 40 ),
						m_WingTopRPos,
						new Vector3( Game1.GetRandom( -0.5f, 0.5f ),
						Game1.GetRandom( -0.5f, 0.5f ),
						Game1.GetRandom( -0.5f, 0.5f ) ),
						new Vector3( 0, 0, 0 ),
						new Vector3( 0.2f, 0.8f, 1.0f ),
						new Vector3( 0, 0, 0 ),
						1024.0f, 256.0f, true );
				}

				// レイ発射
				BulletManager.Fire(
					BulletManager.BulletType.Boss3Round,
					-1, m_WingTopLPos, m_Matrix.Backward, 0.015f, -1 );
				for ( int i = 0; i < 32; i++ )
				{
					GameEffect.EmitParticle( Game1.GetRandomInt( 20, 40 ),
						m_WingTopLPos,
						new Vector3( Game1.GetRandom( -0.5f, 0.5f ),
						Game1.GetRandom( -0.5f, 0.5f ),
						Game1.GetRandom( -0.5f, 0.5f ) ),
						new Vector3( 0, 0, 0 ),
						new Vector3( 0.2f, 0.8f, 1.0f ),
						new Vector3( 0, 0, 0 ),
						1024.0f, 256.0f, true );
				}

				m_AttackInterval = 0;
			}

			// 第二形態へ
			if ( m_Target[0].m_Life < m_Target[0].m_LifeMax * 2 / 3 )
			{
				// リフレクタ出現開始
				StartReflect();

				m_Mode = Mode.Last2;
				m_ModeTimer = 0;
				m_AttackInterval = 0;

				// Forces full wing power and brightness even if the fade-in is not finished.
				m_WingEmitPower = 1.0f;
				m_Bright = 1.0f;
			}
		}

		private void UpdateLast2()
		{
			DefaultMove();

			// リフレクタ更新
			UpdateReflect();

			// 攻撃
			m_AttackInterval++;

			if ( m_AttackInterval > 60 )
			{
				// 遅延弾発射
				BulletManager.Fire(
					BulletManager.BulletType.Boss3Delay,
					-1, m_WingTopRPos, m_Matrix.Backward, 1.0f, -1 );
				BulletManager.Fire(
					BulletManager.BulletType.Boss3Delay,
					-1, m_WingTopLPos, m_Matrix.Backward, 1.0f, -1 );
				BulletManager.Fire(
					BulletManager.BulletType.Boss3Delay,
					-1, m_WingRPos, m_Matrix.Backward, 1.0f, -1 );
				BulletManager.Fire(
					BulletManager.BulletType.Boss3Delay,
					-1, m_WingLPos, m_Matrix.Backward, 1.0f, -1 );

				m_AttackInterval = 0;
			}

			// 第二形態死亡演出へ
			if ( m_Target[0].m_Life < m_Target[0].m_LifeMax / 3 )
			{
				m_Mode = Mode.Last3;
				m_ModeTimer = 0;
				m_AttackInterval = 0;
			}
		}

		private void UpdateLast3()
		{
			DefaultMove();

			// リフレクタ更新
			UpdateReflect();

			// 攻撃
			m_AttackInterval++;

			// Last3 fires both the Sol drop and the four delayed bullets on the same 61-frame
			// cycle.
			if ( m_AttackInterval > 60 )
			{
				// ソル
				Vector3 pos = new Vector3( Game1.GetRandom( -50.0f, 50.0f ), 0.0f,
						Game1.GetRandom( -50.0f, 50.0f ) );
				BulletManager.Fire( BulletManager.BulletType.Boss3Sol,
					-1, pos, new Vector3( 0, 0, 0 ), 0.2f, -1 );

				// 遅延弾発射
				BulletManager.Fire(
					BulletManager.BulletType.Boss3Delay,
					-1, m_WingTopRPos, m_Matrix.Backward, 1.0f, -1 );
				BulletManager.Fire(
					BulletManager.BulletType.Boss3Delay,
					-1, m_WingTopLPos, m_Matrix.Backward, 1.0f, -1 );
				BulletManager.Fire(
					BulletManager.BulletType.Boss3Delay,
					-1, m_WingRPos, m_Matrix.Backward, 1.0f, -1 );
				BulletManager.Fire(
					BulletManager.BulletType.Boss3Delay,
					-1, m_WingLPos, m_Matrix.Backward, 1.0f, -1 );

				m_AttackInterval = 0;
			}

			// 死亡
			if ( m_Target[0].m_Life == 0 )
			{
				m_Target[0].m_Exist = false;
				m_Target[0].m_Active = false;

				// 死亡演出へ
				m_Mode = Mode.Death2;
				m_ModeTimer = 0;

				// リフレクタ消滅開始
				QuitReflect();

				GameSound.Play( "bs3_death", m_Pos );
			}
		}

		private void UpdateDeath2()
		{
			// After frame 30 the roll is re-randomized within ±0.1 rad every frame, so the body
			// shakes.
			if ( m_ModeTimer > 30 )
				m_BodyRoll = Game1.GetRandom( -0.1f, 0.1f );

			if ( m_ModeTimer > 120 )
			{
				// Climbing 0.05 per frame from 0, this passes 1 after 21 steps, at about frame
				// 141.
				m_DeathBright += 0.05f;

				if ( m_DeathBright > 1.0f )
				{
					// 点
					for ( int i = 0; i < 512; i++ )
					{
						// PI*i/128 for i up to 511 wraps the circle four times; each particle
						// starts up to 15 units out along the rotated Right axis and up to 3 units
						// above or below.
						Matrix mtx = Matrix.CreateRotationY( GameMath.PI * i / 128.0f );
						mtx *= m_Matrix;
						Vector3 pos = m_Pos + mtx.Up * Game1.GetRandom( -3.0f, 3.0f )
							+ mtx.Right * Game1.GetRandom( 0.0f, 15.0f );
						GameEffect.EmitParticle(
							Game1.GetRandomInt( 150, 240 ),
							pos, new Vector3( Game1.GetRandom( -1.8f, 1.8f ),
							Game1.GetRandom( 0.0f, 1.8f ), Game1.GetRandom( -1.8f, 1.8f ) ),
							new Vector3( 0.0f, -0.03f, 0.0f ),
							new Vector3( 2.0f, 2.0f, 2.0f ), new Vector3( 2.0f, 2.0f, 2.0f ),
							512.0f, 64.0f, false );
					}
					// 炎
					for ( int i = 0; i < 512; i++ )
					{
						Matrix mtx = Matrix.CreateRotationY( GameMath.PI * i / 128.0f );
						mtx *= m_Matrix;
						Vector3 pos = m_Pos + mtx.Up * Game1.GetRandom( -3.0f, 3.0f )
							+ mtx.Right * Game1.GetRandom( 0.0f, 15.0f );
						GameEffect.EmitParticle(
							Game1.GetRandomInt( 150, 240 ),
							pos, new Vector3( Game1.GetRandom( -1.8f, 1.8f ),
							Game1.GetRandom( 0.0f, 1.8f ), Game1.GetRandom( -1.8f, 1.8f ) ),
							new Vector3( 0.0f, -0.03f, 0.0f ),
							new Vector3( 2.0f, 1.0f, 0.5f ), new Vector3( 0.0f, 0.0f, 0.0f ),
							512.0f, 64.0f, true );
					}

					// ここで終了判定
					m_Mode = Mode.End;
					m_Exist = false;
					Battle.SetClear();
					GameSound.Play( "bs3_death2", m_Pos );
				}
			}
		}

		private void DefaultMove()
		{
			// 横回転
			Vector3 vec = Battle.GetCurrentPlayer().GetPos() - m_Pos;
			vec.Y = 0.0f;
			if ( vec.Length() > 1.0f )
			{
				float angle = (float)Math.Atan2( vec.X, vec.Z );
				const float ROTATE_SPEED = 0.015f;
				m_Dir = GameMath.CloseAngle( m_Dir, angle, ROTATE_SPEED );
			}

			// The revolution uses last frame's speed before the speed is recomputed; speed peaks
			// at 0.003 rad per frame.
			m_Revolution = GameMath.RoundAngle( m_Revolution + m_RevSpeed );
			m_RevSpeedAngle = GameMath.RoundAngle( m_RevSpeedAngle + 0.002f );
			m_RevSpeed = (float)Math.Sin( m_RevSpeedAngle ) * 0.003f;

			Matrix mtx = Matrix.CreateRotationY( m_Revolution );
			// The position is set absolutely from the revolution angle: radius 70 about the
			// origin, height 20.5 ± 3 bobbing 32 times per full orbit.
			m_Pos = mtx.Forward * 70.0f;
			m_Pos.Y = 20.5f + (float)Math.Sin( m_Revolution * 32.0f ) * 3.0f;

			// Keeps the hit sphere on the body as it orbits.
			m_Target[0].m_Pos = m_Pos;
		}

		private void CalcMatrix()
		{
			m_Matrix = Matrix.CreateFromYawPitchRoll( m_Dir, 0.0f, m_BodyRoll );
			m_Matrix.Translation = m_Pos;
		}

		/// <summary>
		/// Wing points are offsets in body space: the root sits 4 out and 1 up, the mid 4+9w out
		/// and 3.5 up, the tip 4+18w out and 0.5 up. For example, w=0.4 gives mid 7.6 and tip 11.2;
		/// w=1 gives 13 and 22.
		/// </summary>
		private void SetWingPos( bool fix )
		{
			m_WingRootRPos = m_Matrix.Translation + m_Matrix.Right * 4.0f
				+ m_Matrix.Up * 1.0f;
			Vector3 wingRPos = m_Matrix.Translation + m_Matrix.Right * ( 4.0f + 9.0f * m_WingWidth )
				+ m_Matrix.Up * 3.5f;
			Vector3 wingTopRPos = m_Matrix.Translation + m_Matrix.Right *
				( 4.0f + 18.0f * m_WingWidth ) + m_Matrix.Up * 0.5f;
			m_WingRootLPos = m_Matrix.Translation + m_Matrix.Left * 4.0f
				+ m_Matrix.Up * 1.0f;
			Vector3 wingLPos = m_Matrix.Translation + m_Matrix.Left * ( 4.0f + 9.0f * m_WingWidth )
				+ m_Matrix.Up * 3.5f;
			Vector3 wingTopLPos = m_Matrix.Translation + m_Matrix.Left *
				( 4.0f + 18.0f * m_WingWidth ) + m_Matrix.Up * 0.5f;
			if ( fix )
			{
				m_WingRPos = wingRPos;
				m_WingTopRPos = wingTopRPos;
				m_WingLPos = wingLPos;
				m_WingTopLPos = wingTopLPos;
			}
			else
			{
				// Each frame covers a tenth of the remaining gap, so about 90% of a jump is closed
				// in 22 frames.
				m_WingRPos += ( wingRPos - m_WingRPos ) * 0.1f;
				m_WingTopRPos += ( wingTopRPos - m_WingTopRPos ) * 0.1f;
				m_WingLPos += ( wingLPos - m_WingLPos ) * 0.1f;
				m_WingTopLPos += ( wingTopLPos - m_WingTopLPos ) * 0.1f;
			}
		}

		private void EmitWing()
		{
			// Each wing is two strips: root to mid with 11 points, and mid to tip with 9. Hue
			// rotates a quarter turn along each strip, and power tapers to 25% at the tip.
			const int DIV = 10;
			const int DIV2 = 8;
			
			// 右翼 根本
			EmitWingSub( m_WingRootRPos, m_WingRPos, m_WingAngle,
				m_WingAngle + GameMath.PI * 0.5f,
				m_WingEmitPower, m_WingEmitPower, DIV, new Vector3( 0, 0, 0 ) );
			// 右翼 先っぽ
			EmitWingSub( m_WingRPos, m_WingTopRPos, m_WingAngle + GameMath.PI * 0.5f,
				m_WingAngle + GameMath.PI, m_WingEmitPower, m_WingEmitPower * 0.25f,
				DIV2, new Vector3( 0, 0, 0 ) );

			// 左翼 根本
			EmitWingSub( m_WingRootLPos, m_WingLPos, m_WingAngle,
				m_WingAngle + GameMath.PI * 0.5f,
				m_WingEmitPower, m_WingEmitPower, DIV, new Vector3( 0, 0, 0 ) );
			// 左翼 先っぽ
			EmitWingSub( m_WingLPos, m_WingTopLPos, m_WingAngle + GameMath.PI * 0.5f,
				m_WingAngle + GameMath.PI, m_WingEmitPower, m_WingEmitPower * 0.25f,
				DIV2, new Vector3( 0, 0, 0 ) );
		}

		private void EmitWingSub( Vector3 pos0, Vector3 pos1,
			float ang0, float ang1,
			float pow0, float pow1, int div,
			Vector3 spd )
		{
			// Emits div+1 points, both ends included; callers pass 8 or 10 (0 would make f NaN).
			// Each point gets a 2-frame static glow plus a falling trail whose lifetime starts at
			// 20*pow: pow 1 gives 20, while pow below 0.1 gives time 1 or less and no trail.
			for ( int i = 0; i <= div; i++ )
			{
				float f = (float)i / (float)div;

				Vector3 pos = pos0 * ( 1.0f - f ) + pos1 * f;
				float ang = ang0 * ( 1.0f - f ) + ang1 * f;
				float pow = pow0 * ( 1.0f - f ) + pow1 * f;

				Vector3 col = GetColor( ang );

				GameEffect.EmitParticle( 2, pos, new Vector3( 0, 0, 0 ), new Vector3( 0, 0, 0 ),
					col * pow, col * pow, 512.0f, 512.0f, true );
				int time = (int)(20.0f * pow);
				if ( time > 1 )
				{
					GameEffect.EmitParticle( Game1.GetRandomInt( time, time + 10 ), pos, spd,
						new Vector3( 0, Game1.GetRandom( -0.05f, -0.03f ), 0 ),
						col * pow * 0.5f, new Vector3( 0, 0, 0 ), 512.0f, 512.0f, true );
				}
			}
		}

		private void EmitWingDeath()
		{
			// Same strips as EmitWing, but each strip gets one random velocity, up to 0.6 per axis
			// and shared by all its points, so the wing glow sprays apart during Death2.
			const int DIV = 10;
			const int DIV2 = 8;
			
			// 右翼 根本
			EmitWingSub( m_WingRootRPos, m_WingRPos, m_WingAngle,
				m_WingAngle + GameMath.PI * 0.5f,
				m_WingEmitPower, m_WingEmitPower, DIV,
				new Vector3( Game1.GetRandom( -0.6f, 0.6f ), Game1.GetRandom( -0.6f, 0.6f ),
				Game1.GetRandom( -0.6f, 0.6f ) ) );
			// 右翼 先っぽ
			EmitWingSub( m_WingRPos, m_WingTopRPos, m_WingAngle + GameMath.PI * 0.5f,
				m_WingAngle + GameMath.PI, m_WingEmitPower, m_WingEmitPower * 0.25f,
				DIV2, new Vector3( Game1.GetRandom( -0.6f, 0.6f ), Game1.GetRandom( -0.6f, 0.6f ),
				Game1.GetRandom( -0.6f, 0.6f ) ) );

			// 左翼 根本
			EmitWingSub( m_WingRootLPos, m_WingLPos, m_WingAngle,
				m_WingAngle + GameMath.PI * 0.5f,
				m_WingEmitPower, m_WingEmitPower, DIV,
				new Vector3( Game1.GetRandom( -0.6f, 0.6f ), Game1.GetRandom( -0.6f, 0.6f ),
				Game1.GetRandom( -0.6f, 0.6f ) ) );
			// 左翼 先っぽ
			EmitWingSub( m_WingLPos, m_WingTopLPos, m_WingAngle + GameMath.PI * 0.5f,
				m_WingAngle + GameMath.PI, m_WingEmitPower, m_WingEmitPower * 0.25f,
				DIV2, new Vector3( Game1.GetRandom( -0.6f, 0.6f ), Game1.GetRandom( -0.6f, 0.6f ),
				Game1.GetRandom( -0.6f, 0.6f ) ) );
		}

		private Vector3 GetColor( float angle )
		{
			// Three sine waves 120° apart, each mapped to 0.4 to 1.0. For example, angle 0 gives X
			// 0.7, Y about 0.96 and Z about 0.44.
			return new Vector3
			{
				X = (float)Math.Sin( angle ) * 0.3f + 0.7f,
				Y = (float)Math.Sin( angle + GameMath.PI * 2.0f / 3.0f ) * 0.3f + 0.7f,
				Z = (float)Math.Sin( angle + GameMath.PI * 4.0f / 3.0f ) * 0.3f + 0.7f,
			};
		}

		private void Revive()
		{
			// ターゲット復帰
			m_Target[0].m_Exist = true;
			m_Target[0].m_Active = true;
			m_Target[0].m_Life = Params.m_Boss3Life2;
			m_Target[0].m_LifeMax = Params.m_Boss3Life2;
			m_Target[0].m_Pos = m_Pos;
			m_Target[0].m_Radius = 3.0f;

			// 翼復帰
			m_WingWidth = 1.0f;

			// 復帰演出
			GameSound.Play( "bs3_fade_in", m_Pos );
		}

#endregion
#region ビーコン設置

		private void InitBattery()
		{
			// Puts the battery sub-state back to None with all battery timers, positions and the
			// destroyed count at zero.
			m_BatteryMode = BatteryMode.None;

			m_BatteryModeTimer = 0;
			m_BatteryPos = new Vector3( 0, 0, 0 );
			m_BatteryTagPos = new Vector3( 0, 0, 0 );
			m_BatteryDir = 0.0f;
			m_BatteryMoveDir = 0.0f;
			m_BatteryAttackTimer = 0;
			m_BatteryAttackTimer2 = 0;
			m_BatteryBarrier = 0.0f;
			m_BatteryCount = 0;
		}

		private void StartBattery()
		{
			// Spawn point and first wander target are random within ±40 on X and Z; the first fan
			// fires after 180 to 240 frames. The target is armed only when Intro ends.
			m_BatteryMode = BatteryMode.Intro;

			m_BatteryModeTimer = 0;
			m_BatteryPos = new Vector3( Game1.GetRandom( -40.0f, 40.0f ), 0.0f,
				Game1.GetRandom( -40.0f, 40.0f ) );
			m_BatteryTagPos = new Vector3( Game1.GetRandom( -40.0f, 40.0f ), 0.0f,
				Game1.GetRandom( -40.0f, 40.0f ) );
			m_BatteryDir = Game1.GetRandom( 0.0f, GameMath.PI * 2.0f );
			m_BatteryMoveDir = Game1.GetRandom( 0.0f, GameMath.PI * 2.0f );
			m_BatteryAttackTimer = Game1.GetRandomInt( 180, 240 );
			m_BatteryAttackTimer2 = Game1.GetRandomInt( 60, 120 );

			GameSound.Play( "bs3_battery", m_BatteryPos );
		}

		private void ControlBattery()
		{
			switch ( m_BatteryMode )
			{
				// 出現
				case BatteryMode.Intro:
					if ( m_BatteryModeTimer < 60 )
					{
						// For 60 frames, particles appear 12 units away in a random direction and
						// move back toward the spawn point at 0.8 per frame.
						Matrix mtx = Matrix.CreateFromYawPitchRoll( Game1.GetRandom( 0.0f, GameMath.PI * 2.0f ),
							Game1.GetRandom( 0.0f, GameMath.PI * 0.5f ), 0.0f );

						// ターン
						GameEffect.EmitParticle( Game1.GetRandomInt( 10, 15 ), m_BatteryPos + mtx.Forward * 12.0f,
							mtx.Backward * 0.8f, new Vector3( 0, 0, 0 ), new Vector3( 0, 0, 0 ),
							new Vector3( 1.0f, 1.0f, 0.5f ), 32.0f, 512.0f, true );
						// 点
						for ( int i = 0; i < 8; i++ )
						{
							GameEffect.EmitParticle( Game1.GetRandomInt( 5, 8 ),
								m_BatteryPos + new Vector3( Game1.GetRandom( -0.8f, 0.8f ),
								Game1.GetRandom( -0.8f, 0.8f ), Game1.GetRandom( -0.8f, 0.8f ) ),
								new Vector3( 
								Game1.GetRandom( -0.2f, 0.2f ),
								Game1.GetRandom( -0.2f, 0.2f ),
								Game1.GetRandom( -0.2f, 0.2f ) ),
								new Vector3( 0, 0, 0 ),
								new Vector3( 1.0f, 1.0f, 0.5f ), new Vector3( 0, 0, 0 ), 512.0f, 256.0f, true );
						}
					}
					else
					{
						// 生き
						m_BatteryMode = BatteryMode.Alive;
						m_BatteryModeTimer = 0;

						// The battery becomes damageable, with a small sphere 1 unit above its
						// ground position.
						m_Target[0].m_Exist = true;
						m_Target[0].m_Active = true;
						m_Target[0].m_Life = Params.m_Boss3BatteryLife;
						m_Target[0].m_LifeMax = Params.m_Boss3BatteryLife;
						m_Target[0].m_Pos = m_BatteryPos + new Vector3( 0.0f, 1.0f, 0.0f );
						m_Target[0].m_Radius = 1.0f;

						m_Flash = 1.0f;
					}
					break;

				// 生き
				case BatteryMode.Alive:
					{
						Vector3 vec = Battle.GetCurrentPlayer().GetPos() - m_BatteryPos;
						vec.Y = 0.0f;
						// The battery turns toward the player at 0.02 rad per frame; this facing
						// aims the fan shot.
						if ( vec.Length() > 1.0f )
						{
							float angle = (float)Math.Atan2( vec.X, vec.Z );
							const float ROTATE_SPEED = 0.02f;
							m_BatteryDir = GameMath.CloseAngle( m_BatteryDir, angle, ROTATE_SPEED );
						}

						m_BatteryBarrier = GameMath.RoundAngle( m_BatteryBarrier + 0.1f );

						// The battery walks 0.05 per frame toward its target, so one leg covers at
						// most 12 units in 240 frames. Reaching within 0.05 forces the timer to
						// 240, so a new target is picked next frame.
						if ( m_BatteryModeTimer < 240 )
						{
							// 移動
							Vector3 tmp = m_BatteryTagPos - m_BatteryPos;
							// Stopping before normalizing avoids normalizing a near-zero vector.
							if ( tmp.Length() <= 0.05f )
							{
								m_BatteryModeTimer = 240;
							}
							else
							{
								float angle = (float)Math.Atan2( tmp.X, tmp.Z );
								m_BatteryMoveDir = GameMath.CloseAngle( m_BatteryMoveDir,
									angle, 0.02f );

								tmp.Y = 0.0f;
								tmp.Normalize( );
								m_BatteryPos += tmp * 0.05f;
							}
						}
						else
						{
							// ランダム
							const float MAX = 40.0f;
							const float MIN = -40.0f;
							m_BatteryTagPos = new Vector3( Game1.GetRandom( MIN, MAX ), 0.0f,
								Game1.GetRandom( MIN, MAX ) );
							m_BatteryModeTimer = 0;
						}

						m_Target[0].m_Pos = m_BatteryPos + new Vector3( 0.0f, 1.0f, 0.0f );

						// 攻撃
						m_BatteryAttackTimer--;
						if ( m_BatteryAttackTimer < 0 )
						{
							// 多方向弾発射
							for ( int i = 0; i < 12; i++ )
							{
								// Twelve bullets at offsets (i-5.5)*0.3, from -1.65 to +1.65 rad,
								// symmetric about the battery's facing; the fan then waits 120 to
								// 150 frames.
								float ang = m_BatteryDir + ( i - 5.5f ) * 0.3f;
								Matrix mtx = Matrix.CreateRotationY( ang );
								BulletManager.Fire( BulletManager.BulletType.Boss3Shot,
									-1, m_BatteryPos + new Vector3( 0.0f, 1.0f, 0.0f ) + mtx.Backward,
									mtx.Backward, 0.75f, -1 );
							}

							m_BatteryAttackTimer = Game1.GetRandomInt( 120, 150 );

							GameSound.Play( "bs3_battery_fire", m_BatteryPos );
						}
						m_BatteryAttackTimer2--;
						// An independent timer fires one Boss3Run bullet in a random direction
						// every 60 to 120 frames.
						if ( m_BatteryAttackTimer2 < 0 )
						{
							// ランダム方向へ走る弾
							Matrix mtx = Matrix.CreateRotationY( Game1.GetRandom( 0.0f,
								GameMath.PI * 2.0f ) );
							BulletManager.Fire( BulletManager.BulletType.Boss3Run, -1,
								m_BatteryPos, mtx.Backward, 0.25f, -1 );

							m_BatteryAttackTimer2 = Game1.GetRandomInt( 60, 120 );
						}

						// 死
						if ( m_Target[0].m_Life == 0 )
						{
							m_Target[0].m_Exist = false;
							m_Target[0].m_Active = false;

							// 死演出へ
							m_BatteryMode = BatteryMode.Dead;
							m_BatteryModeTimer = 0;

							// 爆発
							for ( int i = 0; i < 64; i++ )
							{
								Matrix mtx = Matrix.CreateFromYawPitchRoll(
									Game1.GetRandom( 0.0f, GameMath.PI * 2.0f ),
									Game1.GetRandom( 0.0f, GameMath.PI * 2.0f ), 0.0f );

								GameEffect.EmitParticle( Game1.GetRandomInt( 20, 30 ),
									m_BatteryPos + mtx.Forward
									+ new Vector3( 0.0f, 1.0f, 0.0f ),
									mtx.Forward * 0.2f, new Vector3( 0, 0, 0 ), 
									new Vector3( 1.0f, 1.0f, 0.5f ), new Vector3( 0, 0, 0 ), 
									256.0f, 128.0f, true );
							}

							GameSound.Play( "bs3_battery_death", m_BatteryPos );
						}
					}
					break;
					
				// 死
				case BatteryMode.Dead:
					// After more than 60 frames dead, the count rises. Batteries respawn until it
					// reaches Params.m_Boss3BatteriTime (a value of 3 means three batteries), then
					// the body revives in Last.
					if ( m_BatteryModeTimer > 60 )
					{
						m_BatteryCount++;
						if ( m_BatteryCount < Params.m_Boss3BatteriTime )
						{
							StartBattery();
						}
						else
						{
							// 第二形態へ
							m_Mode = Mode.Last;
							// The sub-state stays Dead, and RenderBattery draws nothing outside
							// Alive.
							m_ModeTimer = 0;
							// 復帰演出にも入る
							Revive();
						}
					}
					break;
			}

			m_BatteryModeTimer++;
		}

		private void RenderBattery()
		{
			if ( m_BatteryMode == BatteryMode.Alive )
			{
				// The battery flash is twice as strong as the body's, (1 + 2 * m_Flash).
				Vector3 color = new Vector3( 2.0f, 1.0f, 0.5f ) * ( 1.0f + m_Flash * 2.0f );
				Vector3 color2 = new Vector3( 2.0f, 0.25f, 0.25f ) * ( 1.0f + m_Flash * 2.0f );

				Matrix mtx = Matrix.CreateRotationY( m_BatteryDir );
				mtx.Translation = m_BatteryPos;

				DrawSystem.DrawModelColor( (int)Game1.ModelID.Boss03Battery,
					DrawSystem.ShaderPass.Glare, mtx, 0, 0,
					null, null, 2.0f,
					new Vector4( 1, 1, 1, 0 ), color );
				DrawSystem.DrawModelColor( (int)Game1.ModelID.Boss03BatteryCore,
					DrawSystem.ShaderPass.Glare, mtx, 0, 0,
					null, null, 2.0f,
					new Vector4( 1, 1, 1, 0 ), color2 );

				// The barrier model spins with m_BatteryBarrier, which advances 0.1 rad per frame
				// while Alive.
				mtx = Matrix.CreateRotationY( m_BatteryBarrier );
				mtx.Translation = m_BatteryPos;

				DrawSystem.DrawModelColor( (int)Game1.ModelID.Boss03BatteryBarrier,
					DrawSystem.ShaderPass.Barrier, mtx, 0, 0,
					null, null, 2.0f,
					new Vector4( 1, 1, 1, 0 ), new Vector3( 0.25f, 0.25f, 0.05f ) );
			}
		}

#endregion
#region リフレクタ

		private void InitReflect()
		{
			m_ReflectEnable = false;
			
			// Pitch -PI is the folded-back rest position that StartReflect also uses.
			m_ReflectPitch = -GameMath.PI;
			m_ReflectFoward = false;
			m_ReflectFowardTimer = 0;
			m_ReflectTimer = 0;
		}

		private void StartReflect()
		{
			m_ReflectEnable = true;

			m_ReflectPitch = -GameMath.PI;
			// Starts swinging forward from the folded position.
			m_ReflectFoward = true;
			m_ReflectFowardTimer = 0;
			m_ReflectTimer = 0;
		}

		private void UpdateReflect()
		{
			// Counter-fire and swinging exclude each other: while a countdown runs the pitch
			// freezes, and the swing resumes only after the volley.
			if ( !m_ReflectEnable ) return;

			// 攻撃タイマー
			if( m_ReflectTimer > 0 )
			{
				m_ReflectTimer++;
				// The countdown counts from 1 to 21 frames after the blocked hit, then fires and
				// returns to 0.
				if ( m_ReflectTimer > 20 )
				{
					// 弾発射
					m_ReflectTimer = 0;
					for ( int i = 0; i < 6; i++ )
					{
						// Six bullets 60° apart around the reflector's axis, each starting 5 units
						// out along the rotated Up axis and heading half Up, half Backward.
						float angle = GameMath.PI * i / 3.0f;
						Matrix mtx = Matrix.CreateRotationX( m_ReflectPitch ) * m_Matrix;
						mtx.Translation += mtx.Backward * 5.0f;
						mtx = Matrix.CreateRotationZ( angle ) * mtx;

						Vector3 pos = mtx.Translation + mtx.Up * 5.0f;
						Vector3 vec = ( mtx.Up + mtx.Backward ) * 0.5f;
						BulletManager.Fire( BulletManager.BulletType.Boss3Reflect,
							-1, pos, vec, 1.0f, -1 );

					}
					GameSound.Play( "bs3_reflect_fire", m_Pos );
				}
			}
			else
			{
				m_ReflectFowardTimer++;
				if ( m_ReflectFoward )
				{
					// Forward swing adds 0.1 per frame up to 0.3, about 35 frames from -PI, and
					// holds there until 90 frames pass. The back swing mirrors it.
					m_ReflectPitch += 0.1f;
					if ( m_ReflectPitch > 0.3f )
					{
						m_ReflectPitch = 0.3f;
					}

					// フォワード
					if ( m_ReflectFowardTimer > 90 )
					{
						m_ReflectFoward = false;
						m_ReflectFowardTimer = 0;
					}
				}
				else
				{
					m_ReflectPitch -= 0.1f;
					if ( m_ReflectPitch < -GameMath.PI )
					{
						m_ReflectPitch = -GameMath.PI;
					}

					// バック
					if ( m_ReflectFowardTimer > 90 )
					{
						m_ReflectFoward = true;
						m_ReflectFowardTimer = 0;
					}
				}
			}
		}

		private void RenderReflect()
		{
			if ( !m_ReflectEnable ) return;

			Vector3 color = new Vector3( 2.0f, 1.0f, 0.5f );

			Matrix mtx = Matrix.CreateRotationX( m_ReflectPitch );
			mtx *= m_Matrix;
			mtx.Translation += mtx.Backward * 5.0f;

			DrawSystem.DrawModelColor( (int)Game1.ModelID.Boss03Reflect,
				DrawSystem.ShaderPass.Glare, mtx, 0, 0,
				null, null, -1.0f,
				new Vector4( 1, 1, 1, m_ReflectTimer / 20.0f ), color );
		}

		private void QuitReflect()
		{
			// Only the enable flag is cleared; StartReflect resets everything else if the
			// reflector is started again.
			m_ReflectEnable = false;
		}

#endregion
	}
}
