/*
 * Runs every projectile in the game from one fixed pool of Bullet structs. Fire claims the first
 * slot whose Life is zero and sets its lifetime by type. Update advances each live slot through
 * the routine for its type and then counts its Life down by one, and Render draws each live slot
 * through the matching render routine. A slot is live only while Life is above zero, so any
 * routine removes a bullet just by setting Life to 0. Player shots test hits through
 * Battle.CheckDamage with the shooter's index, boss shots only against Battle.GetCurrentPlayer(),
 * and some bullets call Fire during Update to spawn children into the same pool. Initialize must
 * run before any other call; after Quit every call throws a NullReferenceException.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DrawSystem360;

namespace XboxMechShooter
{
    /// <summary>
    /// All state is static, so the whole game shares this one pool, and no instance is ever needed.
    /// </summary>
    public class BulletManager
    {
        /// <summary>
        /// The type picks the lifetime Fire assigns, the update routine and the render routine.
        /// Every member has a case in all three switches. A member added without a case in Fire
        /// would leave Life at 0, so its slot would stay free and the shot would never appear.
        /// </summary>
        public enum BulletType
        {
            Valcan,
            Valcan2,
            Homing,
            ShotGun,
            Tomahawk,
            Phalanx,
            Hornet,
            Bomb,
            BombS,
            /// <summary>
            /// From here on the boss types test hits only against Battle.GetCurrentPlayer(). Their
            /// PlayerIndex is not used for hit tests; Boss3Round only copies it to the shots it
            /// spawns.
            /// </summary>
            BossAttack00,
            BossAttackRoll,
            BossAttackMonolith,
            BossAttackExplode,
			Boss1Extra,
			Boss2Normal,
			Boss2Roll,
			Boss2Extra,
			Boss3Delay,
			Boss3Sol,
			Boss3Shot,
			Boss3Run,
			Boss3Round,
			Boss3Reflect,
			/// <summary>
			/// These four share one update and one render routine. The L and R variants differ only
			/// in which side the extra sideways turn in UpdateVSValcan applies to. The 2 variants
			/// also emit a second trail particle each frame.
			/// </summary>
			VSValcanL,
			VSValcanR,
			VSValcanL2,
			VSValcanR2,
			AntiAirMissile,
			AntiSurfaceBom,
        }

        /// <summary>
        /// This is a value type held in an array. Every routine writes through m_Bullet[idx].Field,
        /// which changes the array element in place. Copying an element into a local variable and
        /// editing the copy would leave the pool unchanged.
        /// </summary>
        struct Bullet
        {
            /// <summary>
            /// This is the dispatch key for Update and Render. It is set only by Fire.
            /// </summary>
            public BulletType Type;
            /// <summary>
            /// Passed to Battle.CheckDamage as the firing player's index. ExplodeBomb and
            /// Boss3Round copy it to the children they fire.
            /// </summary>
            public int PlayerIndex;
            /// <summary>
            /// Holds Fire's tag argument and is looked up with Battle.GetTargetPos for homing.
            /// Children are fired with -1, and UpdateShotGun skips its re-aim when the value is -1.
            /// </summary>
            public int TargetID;
            /// <summary>
            /// This is Life at spawn. Age is MaxLife - Life: it is 0 on the first Update, because
            /// Update decrements only after the type routine runs.
            /// </summary>
            public int MaxLife;
            /// <summary>
            /// Frames left to live; the slot is live only while this is above 0. Update decrements
            /// it once per frame, but routines may also overwrite it: 0 on impact, 75 for a landed
            /// Bomb, 60 for a triggered Boss3Run, 5 for a Boss2Roll that has passed the player.
            /// </summary>
            public int Life;
            public Vector3 Pos;
            /// <summary>
            /// Position at the start of this frame's step, so OldPos to Pos is the segment tested
            /// for hits. Boss3Sol and Boss3Run reuse it as an anchor: the top of the beam, and the
            /// blast centre.
            /// </summary>
            public Vector3 OldPos;
            /// <summary>
            /// Direction of travel, multiplied by Speed each step. It is not always unit length:
            /// Bomb subtracts gravity from its Y, and the Roll types use its Y as fall speed before
            /// landing.
            /// </summary>
            public Vector3 Vector;
            /// <summary>
            /// A distance multiplier for most types. Boss3Round treats it as radians per frame, and
            /// Boss3Sol uses it as its tracking step.
            /// </summary>
            public float Speed;
            /// <summary>
            /// The spawn point, kept so the muzzle glare stays where the shot left while the bullet
            /// moves away.
            /// </summary>
            public Vector3 FirePos;
			/// <summary>
			/// Phalanx turns Vector around this axis each frame. The other types leave it at zero.
			/// </summary>
			public Vector3 Axis;
			/// <summary>
			/// Phalanx radians per frame around Axis; Boss3Run yaw per frame. Fire clears it for
			/// every other type.
			/// </summary>
			public float RotSpeed;
			/// <summary>
			/// Per-type scratch value, cleared to 0 by Fire. It is the ShotGun delay, the Phalanx
			/// retarget countdown, and the phase flag for Bomb, BossAttackRoll, Boss2Roll and
			/// Boss3Run.
			/// </summary>
			public int CommonVal;
        };

        /// <summary>
        /// Null until Initialize and again after Quit. Its length is the most bullets that can be
        /// alive at once; when every slot is busy Fire returns without spawning anything.
        /// </summary>
        private static Bullet[] m_Bullet;

        /// <summary>
        /// Replaces any existing array, so calling this again discards every live bullet.
        /// </summary>
        public static void Initialize()
        {
            m_Bullet = new Bullet[128];

            Reset();
        }


        /// <summary>
        /// Clears Life and motion in every slot so that nothing is updated or drawn. PlayerIndex,
        /// TargetID, Axis, RotSpeed and CommonVal keep old values, but Fire overwrites all of them
        /// before a slot is used again.
        /// </summary>
        public static void Reset()
        {
            for (int i = 0; i < m_Bullet.Length; i++)
            {
                m_Bullet[i].Type = BulletType.Valcan;
                m_Bullet[i].MaxLife = 0;
                m_Bullet[i].Life = 0;
                m_Bullet[i].Pos = new Vector3(0, 0, 0);
                m_Bullet[i].OldPos = new Vector3(0, 0, 0);
                m_Bullet[i].Vector = new Vector3(0, 0, 0);
                m_Bullet[i].Speed = 0;
                m_Bullet[i].FirePos = new Vector3(0, 0, 0);
            }
        }

        /// <summary>
        /// Call once per frame. The scan runs in slot order, and children fired during the scan
        /// take the first free slot. If that slot is above i, the child is updated and aged in this
        /// same pass; otherwise it first moves on the next frame.
        /// </summary>
        public static void Update()
        {
            for (int i = 0; i < m_Bullet.Length; i++)
            {
                if (m_Bullet[i].Life > 0)
                {
                    switch (m_Bullet[i].Type)
                    {
                        case BulletType.Valcan:
                            UpdateValcan(i);
                            break;

                        case BulletType.Valcan2:
                            UpdateValcan2(i);
                            break;

                        case BulletType.Homing:
                            UpdateHoming(i);
                            break;

                        case BulletType.ShotGun:
                            UpdateShotGun(i);
                            break;

						case BulletType.Tomahawk:
                            UpdateTomahawk(i);
                            break;

                        case BulletType.Phalanx:
                            UpdatePhalanx(i);
                            break;

                        case BulletType.Hornet:
                            UpdateHornet(i);
                            break;

						case BulletType.Bomb:
                            UpdateBomb(i);
                            break;

                        case BulletType.BombS:
                            UpdateBombS(i);
                            break;

						case BulletType.BossAttack00:
                            UpdateBossAttack00(i);
                            break;

						case BulletType.BossAttackRoll:
                            UpdateBossAttackRoll(i);
                            break;

						case BulletType.BossAttackMonolith:
                            UpdateBossAttackMonolith(i);
                            break;

                        case BulletType.BossAttackExplode:
                            UpdateBossAttackExplode(i);
                            break;

                        case BulletType.Boss1Extra:
                            UpdateBoss1Extra(i);
                            break;

						case BulletType.Boss2Normal:
							UpdateBoss2Normal(i);
							break;

						case BulletType.Boss2Roll:
							UpdateBoss2Roll(i);
							break;

						case BulletType.Boss2Extra:
							UpdateBoss2Extra(i);
							break;

						case BulletType.Boss3Delay:
							UpdateBoss3Delay(i);
							break;

						case BulletType.Boss3Sol:
							UpdateBoss3Sol(i);
							break;

						case BulletType.Boss3Shot:
							UpdateBoss3Shot(i);
							break;

						case BulletType.Boss3Run:
							UpdateBoss3Run(i);
							break;

						case BulletType.Boss3Round:
							UpdateBoss3Round(i);
							break;

						case BulletType.Boss3Reflect:
							UpdateBoss3Reflect(i);
							break;

						case BulletType.VSValcanL:
						case BulletType.VSValcanR:
						case BulletType.VSValcanL2:
						case BulletType.VSValcanR2:
							UpdateVSValcan(i);
							break;

						case BulletType.AntiAirMissile:
							UpdateAntiAirMissile(i);
							break;

						case BulletType.AntiSurfaceBom:
							UpdateAntiSurfaceBom(i);
							break;
					}

					// Skipped when the type routine already ended the bullet. A routine that finds
					// Life == 1 is running the bullet's last frame, because this decrement then
					// takes it to 0; BossAttackRoll and Boss2Roll explode at that point.
					if (m_Bullet[i].Life > 0)
					{
						m_Bullet[i].Life--;
					}
                }
            }
        }

        /// <summary>
        /// Only draws and changes no state, so it can run any number of times between updates.
        /// Boss3Run and Boss3Round draw nothing here; they are seen only through the particles
        /// their updates emit.
        /// </summary>
        public static void Render()
        {
            for (int i = 0; i < m_Bullet.Length; i++)
            {
                if (m_Bullet[i].Life > 0)
                {
                    switch (m_Bullet[i].Type)
                    {
                        case BulletType.Valcan:
                            RenderValcan(i);
                            break;

                        case BulletType.Valcan2:
                            RenderValcan2(i);
                            break;

                        case BulletType.Homing:
                            RenderHoming(i);
                            break;

                        case BulletType.ShotGun:
                            RenderShotGun(i);
                            break;

						case BulletType.Tomahawk:
                            RenderTomahawk(i);
                            break;

                        case BulletType.Phalanx:
                            RenderPhalanx(i);
                            break;

                        case BulletType.Hornet:
                            RenderHornet(i);
                            break;

                        case BulletType.Bomb:
                            RenderBomb(i);
                            break;

                        case BulletType.BombS:
                            RenderBombS(i);
                            break;

						case BulletType.BossAttack00:
                            RenderBossAttack00(i);
                            break;

						case BulletType.BossAttackRoll:
                            RenderBossAttackRoll(i);
                            break;

						case BulletType.BossAttackMonolith:
                            RenderBossAttackMonolith(i);
                            break;

                        case BulletType.BossAttackExplode:
                            RenderBossAttackExplode(i);
                            break;

						case BulletType.Boss1Extra:
							RenderBoss1Extra(i);
							break;

						case BulletType.Boss2Normal:
							RenderBoss2Normal(i);
							break;

						case BulletType.Boss2Roll:
							RenderBoss2Roll(i);
							break;

						case BulletType.Boss2Extra:
							RenderBoss2Extra(i);
							break;

						case BulletType.Boss3Delay:
							RenderBoss3Delay(i);
							break;

						case BulletType.Boss3Sol:
							RenderBoss3Sol(i);
							break;

						case BulletType.Boss3Shot:
							RenderBoss3Shot(i);
							break;

						case BulletType.Boss3Run:
							RenderBoss3Run(i);
							break;

						case BulletType.Boss3Round:
							RenderBoss3Round(i);
							break;

						case BulletType.Boss3Reflect:
							RenderBoss3Reflect(i);
							break;

						case BulletType.VSValcanL:
						case BulletType.VSValcanR:
						case BulletType.VSValcanL2:
						case BulletType.VSValcanR2:
							RenderVSValcan(i);
							break;

						case BulletType.AntiAirMissile:
							RenderAntiAirMissile(i);
							break;

						case BulletType.AntiSurfaceBom:
						RenderAntiSurfaceBom(i);
							break;
                    }
                }
            }
        }

        /// <summary>
        /// After this, Update, Render, Fire and Reset all dereference null until Initialize runs
        /// again.
        /// </summary>
        public static void Quit()
        {
            m_Bullet = null;
        }

        /// <summary>
        /// tag becomes TargetID; pass -1 for no target. Slots are scanned from 0, so lower indices
        /// fill first. Every field an earlier occupant could have changed is reset before the
        /// per-type lifetime is set.
        /// </summary>
        public static void Fire(BulletType type, int playeridx, Vector3 pos, Vector3 vec, float speed, int tag)
        {
            for (int i = 0; i < m_Bullet.Length; i++)
            {
                if (m_Bullet[i].Life == 0)
                {
                    m_Bullet[i].Type = type;
                    m_Bullet[i].PlayerIndex = playeridx;
                    m_Bullet[i].TargetID = tag;
                    m_Bullet[i].Pos = pos;
                    m_Bullet[i].OldPos = pos;
                    m_Bullet[i].Vector = vec;
                    m_Bullet[i].Speed = speed;
                    m_Bullet[i].FirePos = pos;
					// Because CommonVal starts at 0, the phased types (Bomb, BossAttackRoll,
					// Boss2Roll, Boss3Run) always start in their first phase.
					m_Bullet[i].CommonVal = 0;
					m_Bullet[i].Axis = new Vector3(0, 0, 0);
					m_Bullet[i].RotSpeed = 0;

					switch (type)
					{
						case BulletType.Valcan:
						case BulletType.Valcan2:
							m_Bullet[i].MaxLife = 90;
							m_Bullet[i].Life = 90;
							break;

						case BulletType.Homing:
							m_Bullet[i].MaxLife = 180;
							m_Bullet[i].Life = 180;
							break;

						case BulletType.ShotGun:
							m_Bullet[i].MaxLife = 60;
							m_Bullet[i].Life = 60;
							// This is the number of frames the pellet flies slowly before it
							// re-aims and speeds up; see UpdateShotGun.
							m_Bullet[i].CommonVal = Game1.GetRandomInt(15, 30);
							break;

						case BulletType.Tomahawk:
							m_Bullet[i].MaxLife = 180;
							m_Bullet[i].Life = 180;
							break;

                        case BulletType.Hornet:
							m_Bullet[i].MaxLife = 60;
							m_Bullet[i].Life = 60;
							break;

						case BulletType.Phalanx:
							m_Bullet[i].MaxLife = 180;
							m_Bullet[i].Life = 180;
							// With RotSpeed 0 this axis has no effect. The first retarget in
							// UpdatePhalanx, after 10 to 25 frames set by CommonVal, replaces both
							// Axis and RotSpeed.
							m_Bullet[i].Axis = new Vector3(1, 0, 0);
							m_Bullet[i].RotSpeed = 0;
							m_Bullet[i].CommonVal = Game1.GetRandomInt(10, 25);
							break;

						case BulletType.Bomb:
							m_Bullet[i].MaxLife = 60;
							m_Bullet[i].Life = 60;
							break;

						case BulletType.BombS:
							// A random lifetime of 10 to 15 frames gives each fragment from
							// ExplodeBomb a different range.
							m_Bullet[i].MaxLife = Game1.GetRandomInt(10, 15);
							m_Bullet[i].Life = m_Bullet[i].MaxLife;
							break;

						case BulletType.BossAttack00:
							m_Bullet[i].MaxLife = 120;
							m_Bullet[i].Life = 120;
							break;

						case BulletType.BossAttackRoll:
							m_Bullet[i].MaxLife = 200;
							m_Bullet[i].Life = 200;
							break;

						case BulletType.BossAttackMonolith:
							m_Bullet[i].MaxLife = 90;
							m_Bullet[i].Life = 90;
							break;

						case BulletType.BossAttackExplode:
							m_Bullet[i].MaxLife = 15;
							m_Bullet[i].Life = 15;
							break;

						case BulletType.Boss1Extra:
							m_Bullet[i].MaxLife = 150;
							m_Bullet[i].Life = 150;
							break;

						case BulletType.Boss2Normal:
							m_Bullet[i].MaxLife = 120;
							m_Bullet[i].Life = 120;
							break;

						case BulletType.Boss2Roll:
							m_Bullet[i].MaxLife = 200;
							m_Bullet[i].Life = 200;
							break;

						case BulletType.Boss2Extra:
							m_Bullet[i].MaxLife = 150;
							m_Bullet[i].Life = 150;
							break;

						case BulletType.Boss3Delay:
							// Update does nothing until Life drops below 210. A bullet therefore
							// idles for MaxLife - 210 frames, and bullets fired in the same frame
							// launch at different frames.
							m_Bullet[i].MaxLife = Game1.GetRandomInt(210, 250);
							m_Bullet[i].Life = m_Bullet[i].MaxLife;
							break;

						case BulletType.Boss3Sol:
							m_Bullet[i].MaxLife = 180;
							m_Bullet[i].Life = 180;
							break;

						case BulletType.Boss3Shot:
							m_Bullet[i].MaxLife = 120;
							m_Bullet[i].Life = 120;
							break;

						case BulletType.Boss3Run:
							m_Bullet[i].MaxLife = 180;
							m_Bullet[i].Life = 180;
							// A random constant yaw per frame makes each Boss3Run curve its own
							// way across the ground.
							m_Bullet[i].RotSpeed = Game1.GetRandom(-0.05f, 0.05f);
							break;

						case BulletType.Boss3Round:
							m_Bullet[i].MaxLife = 120;
							m_Bullet[i].Life = 120;
							break;

						case BulletType.Boss3Reflect:
							m_Bullet[i].MaxLife = 150;
							m_Bullet[i].Life = 150;
							break;

						case BulletType.VSValcanL:
						case BulletType.VSValcanR:
						case BulletType.VSValcanL2:
						case BulletType.VSValcanR2:
							m_Bullet[i].MaxLife = 90;
							m_Bullet[i].Life = 90;
							break;

						case BulletType.AntiAirMissile:
							m_Bullet[i].MaxLife = 120;
							m_Bullet[i].Life = 120;
							break;

						case BulletType.AntiSurfaceBom:
							m_Bullet[i].MaxLife = 60;
							m_Bullet[i].Life = 60;
							break;
					}

					// Stops after the first free slot, so one call claims at most one slot.
					break;
                }
            }
        }

        /// <summary>
        /// This step order is shared by most shot types. Save OldPos, move by Vector * Speed, emit
        /// the trail, steer, test the OldPos-to-Pos segment, then test the terrain. Steering comes
        /// after the move, so a new heading takes effect on the next frame's step.
        /// </summary>
        private static void UpdateValcan(int idx)
        {
            m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
            m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

            // The trail particle is placed half a Vector length behind the new position, which
            // puts it between the old and new points.
            GameEffect.EmitParticle(5, m_Bullet[idx].Pos - m_Bullet[idx].Vector * 0.5f, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
                                       new Vector3(6, 7, 3), new Vector3(0, 0, 0), 96, 32, true);

            Vector3 target;
            // When GetTargetPos reports no target, the shot keeps its current heading and flies
            // straight.
            if (Battle.GetTargetPos(m_Bullet[idx].TargetID, out target))
            {
                Vector3 vec;
                vec = target - m_Bullet[idx].Pos;
                vec.Normalize();
                // The turn rate comes from Params.m_NormalShotHoming, which Valcan2 and the VS
                // shots share.
                m_Bullet[idx].Vector = GameMath.RotateVector(m_Bullet[idx].Vector, vec, Params.m_NormalShotHoming);
            }

            Vector3 hitpos1;
            // Passes the whole segment travelled this frame, not only the new point, with 0.1 as
            // the size argument.
            if (Battle.CheckDamage(m_Bullet[idx].PlayerIndex, m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 0.1f, Params.m_NormalShotDamage, 0, out hitpos1))
            {
                GameEffect.EmitParticle(5, hitpos1, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
                                           new Vector3(10, 7, 5), new Vector3(0, 0, 0), 64, 256, true);

                m_Bullet[idx].Life = 0;
                GameSound.Play("right_hit", hitpos1); 
            }

			// Terrain is checked only if the hit test left the shot alive, so one bullet never
			// plays two impact effects in the same frame.
			if (m_Bullet[idx].Life > 0)
			{
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 >= m_Bullet[idx].Pos.Y)
				{
					// Lifts Pos to the ground height so the impact particle and sound sit on the
					// surface, not under it.
					m_Bullet[idx].Pos.Y = y1;

					GameEffect.EmitParticle(5, m_Bullet[idx].Pos, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
												new Vector3(10, 7, 5), new Vector3(0, 0, 0), 64, 256, true);
					
					m_Bullet[idx].Life = 0;
					GameSound.Play("right_hit", m_Bullet[idx].Pos); 
				}
			}

		}

        private static void RenderValcan(int idx)
        {
            // CreateWorld takes Vector as the forward axis and world Y as up, so the model points
            // along the direction of travel. Translation is set afterwards because the matrix was
            // built at the origin.
            Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
            mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.Bullet, DrawSystem.ShaderPass.Trans, mat, 0, 0,
                                    null, null, 1, new Vector4(1, 1, 1, 0));

            // Age is 0, 1 or 2 for the first three renders after Fire, so the muzzle glare flashes
            // briefly at FirePos.
            if (m_Bullet[idx].MaxLife - m_Bullet[idx].Life < 3)
            {
                Particle.DrawGlare(m_Bullet[idx].FirePos, new Vector3(1, 0.7f, 0.5f), 128);
            }
        }

        /// <summary>
        /// Same path as UpdateValcan, but with a larger trail particle and Params.m_PowerShotDamage
        /// instead of the normal damage.
        /// </summary>
        private static void UpdateValcan2(int idx)
        {
            m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
            m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

            GameEffect.EmitParticle(7, m_Bullet[idx].Pos - m_Bullet[idx].Vector * 0.5f, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
                                       new Vector3(6, 7, 3), new Vector3(0, 0, 0), 128, 48, true);

            Vector3 target;
            if (Battle.GetTargetPos(m_Bullet[idx].TargetID, out target))
            {
                Vector3 vec;
                vec = target - m_Bullet[idx].Pos;
                vec.Normalize();
                m_Bullet[idx].Vector = GameMath.RotateVector(m_Bullet[idx].Vector, vec, Params.m_NormalShotHoming);
            }

            Vector3 hitpos1;
            if (Battle.CheckDamage(m_Bullet[idx].PlayerIndex, m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 0.1f, Params.m_PowerShotDamage, 0, out hitpos1))
            {
                GameEffect.EmitParticle(5, hitpos1, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
                                           new Vector3(10, 7, 5), new Vector3(0, 0, 0), 64, 256, true);

                m_Bullet[idx].Life = 0;
                GameSound.Play("right_hit", hitpos1); 
            }

			if (m_Bullet[idx].Life > 0)
			{
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1;

					GameEffect.EmitParticle(5, m_Bullet[idx].Pos, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
												new Vector3(10, 7, 5), new Vector3(0, 0, 0), 64, 256, true);
					
					m_Bullet[idx].Life = 0;
					GameSound.Play("right_hit", m_Bullet[idx].Pos); 
				}
			}
		}
        
        private static void RenderValcan2(int idx)
        {
            Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
            mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.Bullet, DrawSystem.ShaderPass.Trans, mat, 0, 0,
                                    null, null, 1, new Vector4(1, 1, 1, 0));

            if (m_Bullet[idx].MaxLife - m_Bullet[idx].Life < 3)
            {
                Particle.DrawGlare(m_Bullet[idx].FirePos, new Vector3(1, 0.7f, 0.5f), 128);
            }
        }

        /// <summary>
        /// Same path as Valcan, but uses the dash homing and damage parameters and a longer trail
        /// offset. It emits no impact particles and plays the dash hit sound.
        /// </summary>
        private static void UpdateHoming(int idx)
        {
            m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
            m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

            GameEffect.EmitParticle(7, m_Bullet[idx].Pos - m_Bullet[idx].Vector * 0.75f, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
                                       new Vector3(6, 7, 3), new Vector3(0, 0, 0), 128, 64, true);

            Vector3 target;
            if (Battle.GetTargetPos(m_Bullet[idx].TargetID, out target))
            {
                Vector3 vec;
                vec = target - m_Bullet[idx].Pos;
                vec.Normalize();
                m_Bullet[idx].Vector = GameMath.RotateVector(m_Bullet[idx].Vector, vec, Params.m_DashShotHoming);
            }

            Vector3 hitpos1;
            if (Battle.CheckDamage(m_Bullet[idx].PlayerIndex, m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 0.1f, Params.m_DashShotDamage, 0, out hitpos1))
            {
                m_Bullet[idx].Life = 0;
                GameSound.Play("right_dash_hit", hitpos1); 
            }

			if (m_Bullet[idx].Life > 0)
			{
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1;

					m_Bullet[idx].Life = 0;
					GameSound.Play("right_dash_hit", m_Bullet[idx].Pos); 
				}
			}
		}
        
        /// <summary>
        /// Uses the Bullet2 model and draws no muzzle glare.
        /// </summary>
        private static void RenderHoming(int idx)
        {
            Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
            mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.Bullet2, DrawSystem.ShaderPass.Trans, mat, 0, 0,
                                    null, null, 1, new Vector4(1, 1, 1, 0));
        }

        /// <summary>
        /// The pellet flies in two phases split by CommonVal. For example, with CommonVal 20 it
        /// moves at Speed for ages 0 to 20, re-aims at age 20, and from age 21 moves at 1.5 × Speed
        /// with a trail. With MaxLife 60 that leaves 39 fast frames.
        /// </summary>
        private static void UpdateShotGun(int idx)
        {
            m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
			// Age is measured before this frame's decrement, so on the first Update it is 0.
			if (m_Bullet[idx].MaxLife - m_Bullet[idx].Life > m_Bullet[idx].CommonVal)
            {
                m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed * 1.5f;

                GameEffect.EmitParticle(4, m_Bullet[idx].Pos - m_Bullet[idx].Vector * 0.5f, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
                                           new Vector3(6, 7, 3), new Vector3(0, 0, 0), 48, 24, true);
            }
			else
			{
				m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;
	
				// Exact equality makes the re-aim happen once, on the last slow frame.
				if (m_Bullet[idx].MaxLife - m_Bullet[idx].Life == m_Bullet[idx].CommonVal)
				{
					if (m_Bullet[idx].TargetID != -1)
					{
						Vector3 target;
						if (Battle.GetTargetPos(m_Bullet[idx].TargetID, out target))
						{
							Vector3 vec;
							vec = target - m_Bullet[idx].Pos;
							vec.Normalize();
							// This replaces the heading outright instead of turning it gradually,
							// so the pellet snaps straight at the target's position at that
							// moment.
							m_Bullet[idx].Vector = vec;
						}
					}
				}
			}

            Vector3 hitpos1;
            // Hits use Params.m_JumpShotDamage.
            if (Battle.CheckDamage(m_Bullet[idx].PlayerIndex, m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 0.1f, Params.m_JumpShotDamage, 0, out hitpos1))
            {
                GameEffect.EmitParticle(5, hitpos1, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
                                           new Vector3(10, 7, 5), new Vector3(0, 0, 0), 64, 256, true);

                m_Bullet[idx].Life = 0;
                GameSound.Play("right_hit", hitpos1); 
            }

			if (m_Bullet[idx].Life > 0)
			{
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1;

					GameEffect.EmitParticle(5, m_Bullet[idx].Pos, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
												new Vector3(10, 7, 5), new Vector3(0, 0, 0), 64, 256, true);
					
					m_Bullet[idx].Life = 0;
					GameSound.Play("right_hit", m_Bullet[idx].Pos); 
				}
			}
		}
        
        /// <summary>
        /// Uses the reflect pass with the map's environment texture and draws no muzzle glare.
        /// </summary>
        private static void RenderShotGun(int idx)
        {
            Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
            mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.Bullet, DrawSystem.ShaderPass.Reflect, mat, (int)(Map.GetEnvTexID()), 0,
                                    null, null, 1, new Vector4(1, 1, 1, 0));
        }

		/// <summary>
		/// Valcan-style homing plus an extra sideways yaw that each variant applies only on one
		/// side. Hits, terrain and sounds match UpdateValcan.
		/// </summary>
		private static void UpdateVSValcan(int idx)
		{
			m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
			m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

			GameEffect.EmitParticle(5, m_Bullet[idx].Pos - m_Bullet[idx].Vector * 0.5f, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
									   new Vector3(6, 7, 3), new Vector3(0, 0, 0), 96, 32, true);

			// The 2 variants emit the same trail particle a second time.
			if (m_Bullet[idx].Type == BulletType.VSValcanL2 || m_Bullet[idx].Type == BulletType.VSValcanR2)
			{
				GameEffect.EmitParticle(5, m_Bullet[idx].Pos - m_Bullet[idx].Vector * 0.5f, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
										   new Vector3(6, 7, 3), new Vector3(0, 0, 0), 96, 32, true);
			}

			Vector3 target;
			if (Battle.GetTargetPos(m_Bullet[idx].TargetID, out target))
			{
				Vector3 vec;
				vec = target - m_Bullet[idx].Pos;
				vec.Normalize();
				m_Bullet[idx].Vector = GameMath.RotateVector(m_Bullet[idx].Vector, vec, Params.m_NormalShotHoming);

				// f is the difference between the yaw toward the target and the yaw of the current
				// heading, passed through GameMath.RoundAngle2. Its sign says which side the
				// target lies on.
				float ang1 = GameMath.GetAngle(m_Bullet[idx].Pos, target);
				float ang2 = GameMath.GetAngle(m_Bullet[idx].Pos, m_Bullet[idx].Pos + m_Bullet[idx].Vector);
				float f = GameMath.RoundAngle2(ang1 - ang2);

				// Only differences between 0 and 1.5 in size are acted on, and each variant turns
				// only toward its own side. For example, with f = 0.3 and m_OffsetShotHoming =
				// 0.1, an L shot yaws an extra 0.1 and an R shot does not change.
				if (f > 0 && f < 1.5f)
				{
					if (m_Bullet[idx].Type == BulletType.VSValcanL || m_Bullet[idx].Type == BulletType.VSValcanL2)
					{
						// Min caps the extra turn at m_OffsetShotHoming, so a small f is corrected
						// exactly and a large one only partly.
						Matrix mat = Matrix.CreateRotationY(System.Math.Min(f, Params.m_OffsetShotHoming));
						m_Bullet[idx].Vector = Vector3.TransformNormal(m_Bullet[idx].Vector, mat);

					}
				}
				if (f < 0 && f > -1.5f)
				{
					if (m_Bullet[idx].Type == BulletType.VSValcanR || m_Bullet[idx].Type == BulletType.VSValcanR2)
					{
						// This is the mirror of the L case: Max with the negative offset caps the
						// turn for negative f.
						Matrix mat = Matrix.CreateRotationY(System.Math.Max(f, -Params.m_OffsetShotHoming));
						m_Bullet[idx].Vector = Vector3.TransformNormal(m_Bullet[idx].Vector, mat);
					}
				}
			}

			Vector3 hitpos1;
			if (Battle.CheckDamage(m_Bullet[idx].PlayerIndex, m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 0.1f, Params.m_NormalShotDamage, 0, out hitpos1))
			{
				GameEffect.EmitParticle(5, hitpos1, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
										   new Vector3(10, 7, 5), new Vector3(0, 0, 0), 64, 256, true);

				m_Bullet[idx].Life = 0;
				GameSound.Play("right_hit", hitpos1); 
			}

			if (m_Bullet[idx].Life > 0)
			{
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1;

					GameEffect.EmitParticle(5, m_Bullet[idx].Pos, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
												new Vector3(10, 7, 5), new Vector3(0, 0, 0), 64, 256, true);
					
					m_Bullet[idx].Life = 0;
					GameSound.Play("right_hit", m_Bullet[idx].Pos); 
				}
			}
		}
        
		private static void RenderVSValcan(int idx)
		{
            Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
            mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.Bullet, DrawSystem.ShaderPass.Trans, mat, 0, 0,
                                    null, null, 1, new Vector4(1, 1, 1, 0));

			if (m_Bullet[idx].MaxLife - m_Bullet[idx].Life < 3)
			{
				Particle.DrawGlare(m_Bullet[idx].FirePos, new Vector3(1, 0.7f, 0.5f), 128);
			}
		}

		/// <summary>
		/// A homing missile whose turn rate depends on whether the targeted player is in jump mode.
		/// </summary>
		private static void UpdateAntiAirMissile(int idx)
		{
			m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
			m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

			GameEffect.EmitParticle(7, m_Bullet[idx].Pos - m_Bullet[idx].Vector * 0.75f, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
									   new Vector3(6, 7, 3), new Vector3(0, 0, 0), 128, 64, true);

			Vector3 target;
			if (Battle.GetTargetPos(m_Bullet[idx].TargetID, out target))
			{
				Vector3 vec;
				vec = target - m_Bullet[idx].Pos;
				vec.Normalize();
				// GetPlayer is reached only after GetTargetPos has succeeded for the same
				// TargetID.
				if (Battle.GetPlayer(m_Bullet[idx].TargetID).IsJumpMode())
				{
					m_Bullet[idx].Vector = GameMath.RotateVector(m_Bullet[idx].Vector, vec, Params.m_AntiAirAirHoming);
				}
				else
				{
                    m_Bullet[idx].Vector = GameMath.RotateVector(m_Bullet[idx].Vector, vec, Params.m_AntiAirGroundHoming);
				}
			}

			Vector3 hitpos1;
			// The same air damage value applies whether the target was airborne or grounded.
			if (Battle.CheckDamage(m_Bullet[idx].PlayerIndex, m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 0.1f, Params.m_AntiAirAirDamage, 0, out hitpos1))
			{
				m_Bullet[idx].Life = 0;
				GameSound.Play("right_dash_hit", hitpos1); 
			}

			if (m_Bullet[idx].Life > 0)
			{
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1;

					m_Bullet[idx].Life = 0;
					GameSound.Play("right_dash_hit", m_Bullet[idx].Pos); 
				}
			}
		}
        
		private static void RenderAntiAirMissile(int idx)
		{
            Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
            mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.Bullet2, DrawSystem.ShaderPass.Trans, mat, 0, 0,
                                    null, null, 1, new Vector4(1, 1, 1, 0));
		}

		/// <summary>
		/// Flies straight with no homing. On contact with anything or with the ground it ends and
		/// triggers an area blast through ExplAntiSurfaceBom.
		/// </summary>
		private static void UpdateAntiSurfaceBom(int idx)
		{
			m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
			m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

			GameEffect.EmitParticle(5, m_Bullet[idx].Pos - m_Bullet[idx].Vector * 0.5f, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
									   new Vector3(6, 7, 3), new Vector3(0, 0, 0), 256, 128, true);

			Vector3 hitpos1;
			// A damage of 0 makes this a contact test only; the real damage comes from the blast.
			if (Battle.CheckDamage(m_Bullet[idx].PlayerIndex, m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 0.1f, 0, 0, out hitpos1))
			{
				m_Bullet[idx].Life = 0;

				ExplAntiSurfaceBom(idx);
			}

			if (m_Bullet[idx].Life > 0)
			{
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1;

					// Life is cleared before the blast. The blast reads only Pos and OldPos, so
					// the order does not affect it.
					m_Bullet[idx].Life = 0;

					ExplAntiSurfaceBom(idx);
				}
			}
		}

		private static void RenderAntiSurfaceBom(int idx)
		{
            Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
            mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.Bullet, DrawSystem.ShaderPass.Trans, mat, 0, 0,
                                    null, null, 1, new Vector4(1, 1, 1, 0));

            if (m_Bullet[idx].MaxLife - m_Bullet[idx].Life < 3)
			{
				Particle.DrawGlare(m_Bullet[idx].FirePos, new Vector3(1, 0.7f, 0.5f), 64);
			}
		}
        /// <summary>
        /// Emits 256 particles spread over a half dome, then applies area damage and plays the bomb
        /// sound.
        /// </summary>
        private static void ExplAntiSurfaceBom(int idx)
		{
			for (int i = 0; i < 256; i++)
			{
				// Random yaw over a full circle and pitch between 0 and a quarter turn. Each
				// particle starts up to 2 units out along its direction and moves along it at 0.25
				// to 0.5.
				Matrix mat = Matrix.CreateFromYawPitchRoll(Game1.GetRandom(0, GameMath.PI * 2), Game1.GetRandom(0, GameMath.PI * 0.5f), 0);
				Vector3 pos = m_Bullet[idx].Pos + mat.Forward * Game1.GetRandom(0, 2);
				GameEffect.EmitParticle(Game1.GetRandomInt(10, 15), pos, mat.Forward * Game1.GetRandom(0.25f, 0.5f), new Vector3(0, 0f, 0),
										   new Vector3(1, 0.7f, 0.3f), new Vector3(0, 0, 0), 256, 64, true);
			}

			Vector3 hit;
			// Damage is tested along a 0.1-unit vertical segment at OldPos with size argument 8.
			// OldPos is where the bomb started its final frame, which can differ from the Pos
			// where the sound plays.
			Battle.CheckDamage(m_Bullet[idx].PlayerIndex, m_Bullet[idx].OldPos, m_Bullet[idx].OldPos + new Vector3(0, 0.1f, 0), 8, Params.m_AntiAirGroundDamage, 0.3f, out hit);
			GameSound.Play("bs1_bom", m_Bullet[idx].Pos); 
		}
		/// <summary>
		/// Coasts for its first 31 frames (ages 0 to 30) at Speed with a small trail and no
		/// steering. After that it moves at 3 × Speed with a larger trail and homes on
		/// Params.m_TomahawkHoming. With MaxLife 180 that gives up to 149 boosted frames.
		/// </summary>
		private static void UpdateTomahawk(int idx)
        {
			m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
			if (m_Bullet[idx].MaxLife - m_Bullet[idx].Life > 30)
			{
				m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed * 3.0f;

				GameEffect.EmitParticle(8, m_Bullet[idx].Pos - m_Bullet[idx].Vector * 0.75f, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
											new Vector3(6, 7, 3), new Vector3(0, 0, 0), 200, 96, true);
			}
			else
			{
				m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

				GameEffect.EmitParticle(7, m_Bullet[idx].Pos - m_Bullet[idx].Vector * 0.75f, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
											new Vector3(6, 7, 3), new Vector3(0, 0, 0), 128, 64, true);
			}

			Vector3 target;
			// Homing uses the same age test as the boost, so the missile cannot turn while it is
			// coasting.
			if (m_Bullet[idx].MaxLife - m_Bullet[idx].Life > 30)
			{
				if (Battle.GetTargetPos(m_Bullet[idx].TargetID, out target))
				{
					Vector3 vec;
					vec = target - m_Bullet[idx].Pos;
					vec.Normalize();
					m_Bullet[idx].Vector = GameMath.RotateVector(m_Bullet[idx].Vector, vec, Params.m_TomahawkHoming);
				}
			}

			Vector3 hitpos1;
            if (Battle.CheckDamage(m_Bullet[idx].PlayerIndex, m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 0.1f, Params.m_TomahawkDamage, 0, out hitpos1))
            {
                m_Bullet[idx].Life = 0;
                GameSound.Play("right_dash_hit", hitpos1); 
            }

			if (m_Bullet[idx].Life > 0)
			{
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1;

					m_Bullet[idx].Life = 0;
					GameSound.Play("right_dash_hit", m_Bullet[idx].Pos); 
				}
			}
		}
        
		private static void RenderTomahawk(int idx)
		{
            Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
            mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.Bullet2, DrawSystem.ShaderPass.Trans, mat, 0, 0,
                                    null, null, 1, new Vector4(1, 1, 1, 0));
		}

        /// <summary>
        /// Curls through the air by turning Vector around Axis every frame. At random intervals it
        /// picks a new axis that bends the path toward the target, or toward a random direction
        /// when there is no target.
        /// </summary>
        private static void UpdatePhalanx(int idx)
        {
            m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
            m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

			GameEffect.EmitParticle(7, m_Bullet[idx].Pos - m_Bullet[idx].Vector * 0.5f, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
                                       new Vector3(6, 7, 3), new Vector3(0, 0, 0), 96, 64, true);

			// Rotation happens after the move, so this frame's new heading is used on the next
			// step.
			Matrix mat1 = Matrix.CreateFromAxisAngle(m_Bullet[idx].Axis, m_Bullet[idx].RotSpeed);
			m_Bullet[idx].Vector = Vector3.TransformNormal(m_Bullet[idx].Vector, mat1);

			// CommonVal counts frames until the next retarget.
			if (m_Bullet[idx].CommonVal > 0)
			{
				m_Bullet[idx].CommonVal--;
			}
			else
			{
				// Both yaw and pitch span a full circle, so this fallback direction can point
				// anywhere. It is used only when GetTargetPos fails.
				float ang1 = Game1.GetRandom(0, GameMath.PI * 2);
				float ang2 = Game1.GetRandom(0, GameMath.PI * 2);
				Matrix mat2 = Matrix.CreateFromYawPitchRoll(ang1, ang2, 0);
				Vector3 vec = mat2.Forward;
				Vector3 target;
				if (Battle.GetTargetPos(m_Bullet[idx].TargetID, out target))
				{
					vec = target - m_Bullet[idx].Pos;
					vec.Normalize();
				}
				// The next retarget comes 5 to 15 frames later.
				m_Bullet[idx].CommonVal = Game1.GetRandomInt(5, 15);

				// The cross product is perpendicular to both the heading and vec, so rotating
				// around it turns Vector in the plane the two share. Nothing stops the turn when
				// the heading lines up with vec; it keeps turning at RotSpeed until the countdown
				// ends.
				m_Bullet[idx].Axis = Vector3.Cross(m_Bullet[idx].Vector, vec);
				m_Bullet[idx].Axis.Normalize();
				m_Bullet[idx].RotSpeed = Game1.GetRandom(0.02f, 0.1f);
			}

            Vector3 hitpos1;
            if (Battle.CheckDamage(m_Bullet[idx].PlayerIndex, m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 0.1f, Params.m_PhalanxDamage, 0, out hitpos1))
            {
                GameEffect.EmitParticle(5, hitpos1, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
                                           new Vector3(10, 7, 5), new Vector3(0, 0, 0), 64, 256, true);

                m_Bullet[idx].Life = 0;
                GameSound.Play("right_hit", hitpos1); 
            }

			if (m_Bullet[idx].Life > 0)
			{
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1;

					GameEffect.EmitParticle(5, m_Bullet[idx].Pos, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
												new Vector3(10, 7, 5), new Vector3(0, 0, 0), 64, 256, true);
					
					m_Bullet[idx].Life = 0;
					GameSound.Play("right_hit", m_Bullet[idx].Pos); 
				}
			}
		}
        
		private static void RenderPhalanx(int idx)
		{
            Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
            mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.Bullet, DrawSystem.ShaderPass.Trans, mat, 0, 0,
                                    null, null, 1, new Vector4(1, 1, 1, 0));
		}

		/// <summary>
		/// Flies straight with no trail and no homing. It ends on a hit or on the ground with the
		/// usual impact effect.
		/// </summary>
		private static void UpdateHornet(int idx)
		{
			m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
			m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

			Vector3 hitpos1;
			if (Battle.CheckDamage(m_Bullet[idx].PlayerIndex, m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 0.1f, Params.m_HornetDamage, 0, out hitpos1))
			{
				GameEffect.EmitParticle(5, hitpos1, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
										   new Vector3(10, 7, 5), new Vector3(0, 0, 0), 64, 256, true);

				m_Bullet[idx].Life = 0;
				GameSound.Play("right_hit", hitpos1); 
			}

			if (m_Bullet[idx].Life > 0)
			{
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1;

					GameEffect.EmitParticle(5, m_Bullet[idx].Pos, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
												new Vector3(10, 7, 5), new Vector3(0, 0, 0), 64, 256, true);
					
					m_Bullet[idx].Life = 0;
					GameSound.Play("right_hit", m_Bullet[idx].Pos); 
				}
			}
		}
        
		/// <summary>
		/// Like RenderValcan, but with a smaller muzzle glare.
		/// </summary>
		private static void RenderHornet(int idx)
		{
            Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
            mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.Bullet, DrawSystem.ShaderPass.Trans, mat, 0, 0,
                                    null, null, 1, new Vector4(1, 1, 1, 0));

            if (m_Bullet[idx].MaxLife - m_Bullet[idx].Life < 3)
            {
                Particle.DrawGlare(m_Bullet[idx].FirePos, new Vector3(1, 0.7f, 0.5f), 64);
            }
		}

        /// <summary>
        /// Two phases set by CommonVal. While it is 0 the bomb falls under gravity; once it lands
        /// it stays put and sprays BombS fragments every frame until its Life runs out.
        /// </summary>
        private static void UpdateBomb(int idx)
		{
			if (m_Bullet[idx].CommonVal == 0)
			{
				m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
				m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;
				// Gravity is applied to the direction, and the step is Vector * Speed, so the drop
				// per frame grows with Speed. For example, starting level, after 10 frames
				// Vector.Y is -0.7.
				m_Bullet[idx].Vector.Y -= 0.07f;

				Vector3 hitpos1;
				// Damage is 0, so touching a target only makes a puff and removes the bomb, with
				// no fragments.
				if (Battle.CheckDamage(m_Bullet[idx].PlayerIndex, m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 0.1f, 0, 0, out hitpos1))
				{
					GameEffect.EmitParticle(10, hitpos1, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
											   new Vector3(1, 1, 1), new Vector3(0, 0, 0), 512, 256, true);

					m_Bullet[idx].Life = 0;
				}

				if (m_Bullet[idx].Life > 0)
				{
					float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
					if (y1 >= m_Bullet[idx].Pos.Y)
					{
						// Resting half a unit above the ground places the fragment spawn points
						// just over the surface.
						m_Bullet[idx].Pos.Y = y1 + 0.5f;

						// Update then decrements this to 74, so ExplodeBomb runs on the next 74
						// frames (Life 74 down to 1) before the bomb disappears.
						m_Bullet[idx].Life = 75;
						m_Bullet[idx].CommonVal = 1;

						GameSound.Play("bom_explode", m_Bullet[idx].Pos);
					}
				}
			}
			else
			{
				ExplodeBomb(idx);
			}

		}

		/// <summary>
		/// Drawn in both phases. After landing, Vector no longer changes, so the model keeps its
		/// last falling orientation.
		/// </summary>
		private static void RenderBomb(int idx)
		{
			Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
			mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.Bomb, DrawSystem.ShaderPass.Trans, mat, 0, 0,
                                 null, null, 1, new Vector4(1, 1, 1, 0));
		}

		/// <summary>
		/// Fires one BombS per call, one unit from the bomb along a random direction with yaw
		/// anywhere and pitch up to a quarter pi. Its speed is 1 to 1.5 and it has no target. Each
		/// fragment lasts 10 to 15 frames, so a landed bomb keeps roughly that many slots busy.
		/// </summary>
		private static void ExplodeBomb(int idx)
		{
			Matrix mat = Matrix.CreateFromYawPitchRoll(Game1.GetRandom(0, GameMath.PI * 2), Game1.GetRandom(0, GameMath.PI * 0.25f), 0);
			Fire(BulletType.BombS, m_Bullet[idx].PlayerIndex, m_Bullet[idx].Pos + mat.Forward, mat.Forward, Game1.GetRandom(1.0f, 1.5f), -1);

			// A smoke particle drifts along the same direction as the fragment.
			GameEffect.EmitParticle(10, m_Bullet[idx].Pos, mat.Forward * 0.25f, new Vector3(0, 0.01f, 0),
									   new Vector3(1, 1, 1), new Vector3(0, 0, 0), 512, 256, true);
		}
        
		/// <summary>
		/// Straight fragment with Params.m_BombDamage. It ends on a hit, on the ground, or after
		/// its short random lifetime.
		/// </summary>
		private static void UpdateBombS(int idx)
		{
			m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
			m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

			Vector3 hitpos1;
			if (Battle.CheckDamage(m_Bullet[idx].PlayerIndex, m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 0.1f, Params.m_BombDamage, 0, out hitpos1))
			{
				GameEffect.EmitParticle(5, hitpos1, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
                                           new Vector3(10, 10, 10), new Vector3(0, 0, 0), 64, 256, true);

				m_Bullet[idx].Life = 0;
				GameSound.Play("right_hit", hitpos1); 
			}

			if (m_Bullet[idx].Life > 0)
			{
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1;

					GameEffect.EmitParticle(5, m_Bullet[idx].Pos, new Vector3(0, 0, 0), new Vector3(0, 0, 0),
												new Vector3(10, 10, 10), new Vector3(0, 0, 0), 64, 256, true);
					
					m_Bullet[idx].Life = 0;
					GameSound.Play("right_hit", m_Bullet[idx].Pos); 
				}
			}

		}
        
		private static void RenderBombS(int idx)
		{
			Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
			mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.BombS, DrawSystem.ShaderPass.Trans, mat, 0, 0,
                                 null, null, 1, new Vector4(1, 1, 1, 0));
		}

		/// <summary>
		/// Straight boss shot tested against the current player with size argument 1. It bursts
		/// through BossAttackExpl on a hit or on the ground.
		/// </summary>
		private static void UpdateBossAttack00(int idx)
		{
			m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
			m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

			GameEffect.EmitParticle(10, m_Bullet[idx].OldPos, new Vector3(0, 0, 0), new Vector3(0, 0f, 0.0f),
									   new Vector3(0.5f, 0.2f, 0.1f), new Vector3(0, 0, 0), 1024, 128, true);

			Vector3 hitpos1;
            if (Battle.GetCurrentPlayer().CheckDamage(m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 1, Params.m_Boss1AttackDamage, 0, out hitpos1))
			{
				// Moving Pos to the reported hit point makes the burst appear at the contact point
				// instead of past it.
				m_Bullet[idx].Pos = hitpos1;
				BossAttackExpl(idx);
                m_Bullet[idx].Life = 0;
			}
			else
			{
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1;
					BossAttackExpl(idx);
					m_Bullet[idx].Life = 0;
				}
			}
		}
        
		private static void RenderBossAttack00(int idx)
		{
			Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
			mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.Boss00Bullet, DrawSystem.ShaderPass.Reflect, mat, (int)(Map.GetEnvTexID()), 0,
                                    null, null, 1, new Vector4(1, 1, 1, 0));
		}

		/// <summary>
		/// Two phases. While CommonVal is 0 the ball drops straight down under gravity. After
		/// landing it rolls along the terrain toward the player and explodes on contact or on its
		/// final frame.
		/// </summary>
		private static void UpdateBossAttackRoll(int idx)
		{
			m_Bullet[idx].OldPos = m_Bullet[idx].Pos;

			if (m_Bullet[idx].CommonVal == 0)
			{
				// Only Y changes in this phase, so the ball falls at its fired X and Z however
				// Vector is set horizontally.
				m_Bullet[idx].Pos.Y += m_Bullet[idx].Vector.Y;
				m_Bullet[idx].Vector.Y -= 0.05f;
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				// The ball counts as landed when its centre is within one unit of the ground, and
				// it then rests at ground height + 1.
				if (y1 + 1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1 + 1.0f;
					m_Bullet[idx].CommonVal = 1;
					m_Bullet[idx].Vector.Y = 0;
				}
			}
			else
			{
				m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;
				// Y is pinned to the terrain + 1 every frame, so the ball follows slopes instead
				// of flying off them.
				m_Bullet[idx].Pos.Y = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z) + 1.0f;
				Vector3 vec = Battle.GetCurrentPlayer().GetHitPos() - m_Bullet[idx].Pos;
				vec.Normalize();
				// After turning toward the player's hit position, Y is zeroed and the vector
				// renormalised. This keeps the roll horizontal at exactly Speed per frame.
				m_Bullet[idx].Vector = GameMath.RotateVector(m_Bullet[idx].Vector, vec, 0.02f);
				m_Bullet[idx].Vector.Y = 0;
				m_Bullet[idx].Vector.Normalize();

				GameEffect.EmitParticle(8, m_Bullet[idx].OldPos, new Vector3(0, 0, 0), new Vector3(0, 0f, 0.0f),
										   new Vector3(0.7f, 0.5f, 0.3f), new Vector3(0, 0, 0), 1024, 256, true);

				Vector3 hitpos1;
                if (Battle.GetCurrentPlayer().CheckDamage(m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 1,
                                                          Params.m_Boss1RollDamage, 0, out hitpos1))
				{
					m_Bullet[idx].Pos = hitpos1;
					BossAttackExpl(idx);
					m_Bullet[idx].Life = 0;
				}

				// Explodes on the last frame before expiry. A hit has already set Life to 0, so
				// the same ball never bursts twice. A ball still falling at that point disappears
				// with no burst.
				if (m_Bullet[idx].Life == 1)
				{
					BossAttackExpl(idx);
				}
			}
		}
        
		/// <summary>
		/// Draws the shared boss bullet model twice, once with the reflect pass and once with the
		/// Edge2 pass, using the same spinning matrix.
		/// </summary>
		private static void RenderBossAttackRoll(int idx)
		{
			Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
			// The spin angle is Life * 0.1 radians, which changes as Life counts down and makes
			// the ball appear to roll.
			Matrix mat2 = Matrix.CreateRotationX(m_Bullet[idx].Life * 0.1f);
			// Multiplying the spin first applies it in the model's own frame, before the world
			// orientation from CreateWorld.
			mat = mat2 * mat;
			mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.Boss00Bullet, DrawSystem.ShaderPass.Reflect, mat, (int)(Map.GetEnvTexID()), 0,
                                 null, null, 1, new Vector4(1, 1, 1, 0));

            DrawSystem.DrawModel((int)Game1.ModelID.Boss00Bullet, DrawSystem.ShaderPass.Edge2, mat, 0, 0,
                                 null, null, 1, new Vector4(1, 1, 1, 0));
		}
        
		/// <summary>
		/// Straight heavy shot that bursts through BossAttackExpl on a hit with the current player
		/// or on the ground.
		/// </summary>
		private static void UpdateBossAttackMonolith(int idx)
		{
			m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
			m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

			GameEffect.EmitParticle(2, m_Bullet[idx].OldPos, new Vector3(0, 0, 0), new Vector3(0, 0f, 0.0f),
									   new Vector3(0.3f, 0.1f, 0.1f), new Vector3(0, 0, 0), 1024, 512, true);

			Vector3 hitpos1;
            if (Battle.GetCurrentPlayer().CheckDamage(m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 1,
                                                          Params.m_Boss1MonolithDamage, 0, out hitpos1))
			{
				m_Bullet[idx].Pos = hitpos1;
				BossAttackExpl(idx);
                m_Bullet[idx].Life = 0;
			}
			else
			{
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1;
					BossAttackExpl(idx);
					m_Bullet[idx].Life = 0;
				}
			}
		}
        
		private static void RenderBossAttackMonolith(int idx)
		{
			Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
			// A quarter turn around X is applied before the heading is built, which changes how
			// the monolith model lies along its flight direction.
			Matrix mat2 = Matrix.CreateRotationX(GameMath.PI * 0.5f);
			mat = mat2 * mat;
			mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.Monolith, DrawSystem.ShaderPass.Reflect, mat, (int)(Map.GetEnvTexID()), 0,
                                 null, null, 1, new Vector4(1, 1, 1, 0));
		}

		/// <summary>
		/// Stationary blast with a lifetime of 15 frames. Damage and sound happen only when Life is
		/// 10, which is the sixth update after Fire. The blast volume is a 0.1-unit vertical
		/// segment at OldPos, the spawn point, with size argument 8.
		/// </summary>
		private static void UpdateBossAttackExplode(int idx)
		{
			if (m_Bullet[idx].Life == 10)
			{
				GameSound.Play("bs1_bom", m_Bullet[idx].Pos); 
				Vector3 hit;
				Battle.GetCurrentPlayer().CheckDamage(m_Bullet[idx].OldPos, m_Bullet[idx].OldPos + new Vector3(0, 0.1f, 0), 8, Params.m_Boss1BombDamage, 0.3f, out hit);
			}
		}
        
		private static void RenderBossAttackExplode(int idx)
		{
			// f is the fraction of life used. For example, at Life 10 of 15, f is 1/3, the scale
			// is about 0.67 and the first colour component is about 0.67. The model grows from
			// 0.333 while that component fades.
			float f = 1 - (float)m_Bullet[idx].Life / (float)m_Bullet[idx].MaxLife;
			float f2 = 0.333f + f; 

			Matrix mat = Matrix.CreateScale(f2);
			mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.Boss00Explode, DrawSystem.ShaderPass.Glare, mat, (int)(Map.GetEnvTexID()), 0,
                                 null, null, 1, new Vector4(1 - f, 1, 1, 0));

        }

		/// <summary>
		/// Turns hard toward the player (rate 0.1) for its first 30 frames. After that it turns
		/// gently (0.015) only while the player is still ahead. It bursts through BossAttackExpl3.
		/// </summary>
		private static void UpdateBoss1Extra(int idx)
        {
			m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
			m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

			GameEffect.EmitParticle(10, m_Bullet[idx].OldPos, new Vector3(0, 0, 0), new Vector3(0, 0f, 0.0f),
									   new Vector3(0.95f, 0.75f, 0.25f), new Vector3(0.3f, 0.0f, 0), 512, 128, true);

			Vector3 vec = Battle.GetCurrentPlayer().GetHitPos() - m_Bullet[idx].Pos;
			vec.Normalize();
            if (m_Bullet[idx].MaxLife - m_Bullet[idx].Life < 30)
            {
                m_Bullet[idx].Vector = GameMath.RotateVector(m_Bullet[idx].Vector, vec, 0.1f);
            }
            else
            {
                // A positive dot product means the player is in front. Once the shot has passed,
                // it stops turning and flies straight on.
                if (Vector3.Dot(m_Bullet[idx].Vector, vec) > 0)
                {
                    m_Bullet[idx].Vector = GameMath.RotateVector(m_Bullet[idx].Vector, vec, 0.015f);
                }
            }

			Vector3 hitpos1;
            if (Battle.GetCurrentPlayer().CheckDamage(m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 1, Params.m_Boss1AttackDamage, 0, out hitpos1))
			{
				m_Bullet[idx].Pos = hitpos1;
                m_Bullet[idx].Life = 0;
				BossAttackExpl3(idx);
			}
			else
			{
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1;
					m_Bullet[idx].Life = 0;
					BossAttackExpl3(idx);
				}
			}
		}
        
		private static void RenderBoss1Extra(int idx)
		{
            Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
            mat.Translation = m_Bullet[idx].Pos;

			DrawSystem.DrawModelColor((int)Game1.ModelID.Bullet2, DrawSystem.ShaderPass.Glare, mat, 0, 0,
                                      null, null, 1, new Vector4(1, 1, 1, 0), new Vector3(1, 0.7f, 0.5f));
		}

		/// <summary>
		/// Straight boss shot that bursts through BossAttackExpl2 on a hit or on the ground.
		/// </summary>
		private static void UpdateBoss2Normal(int idx)
		{
			m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
			m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

			GameEffect.EmitParticle(10, m_Bullet[idx].OldPos, new Vector3(0, 0, 0), new Vector3(0, 0f, 0.0f),
									   new Vector3(0.15f, 0.05f, 0.1f), new Vector3(0, 0, 0), 512, 64, true);

			Vector3 hitpos1;
            if (Battle.GetCurrentPlayer().CheckDamage(m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 1, Params.m_Boss2AttackDamage, 0, out hitpos1))
			{
				m_Bullet[idx].Pos = hitpos1;
				m_Bullet[idx].Life = 0;
				BossAttackExpl2(idx);
			}
			else
			{
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1;
					m_Bullet[idx].Life = 0;
					BossAttackExpl2(idx);
				}
			}
		}
        
		private static void RenderBoss2Normal(int idx)
		{
			Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
			// Spins the model around its own forward axis by Life * 0.25 radians per frame of
			// remaining life.
			Matrix mat2 = Matrix.CreateRotationZ(m_Bullet[idx].Life * 0.25f);
			mat = mat2 * mat;
			mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.Boss02Bullet, DrawSystem.ShaderPass.Trans, mat, (int)(Map.GetEnvTexID()), 0,
                                 null, null, 1, new Vector4(1, 1, 1, 0));
		}

		/// <summary>
		/// Same drop-then-roll phases as UpdateBossAttackRoll, with three differences: turning
		/// stops once the player is behind, the remaining life is cut short at that point, and it
		/// bursts with water splashes through Boss2Expl.
		/// </summary>
		private static void UpdateBoss2Roll(int idx)
		{
			m_Bullet[idx].OldPos = m_Bullet[idx].Pos;

			if (m_Bullet[idx].CommonVal == 0)
			{
				m_Bullet[idx].Pos.Y += m_Bullet[idx].Vector.Y;
				m_Bullet[idx].Vector.Y -= 0.05f;
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 + 1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1 + 1.0f;
					m_Bullet[idx].CommonVal = 1;
					m_Bullet[idx].Vector.Y = 0;
				}
			}
			else
			{
				m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;
				m_Bullet[idx].Pos.Y = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z) + 1.0f;
				Vector3 vec = Battle.GetCurrentPlayer().GetHitPos() - m_Bullet[idx].Pos;
				vec.Normalize();
                // Turning (rate 0.03) happens only while the player is ahead. Y is flattened and
                // the vector renormalised as in the other Roll type.
                if (Vector3.Dot(m_Bullet[idx].Vector, vec) > 0)
                {
                    m_Bullet[idx].Vector = GameMath.RotateVector(m_Bullet[idx].Vector, vec, 0.03f);
                    m_Bullet[idx].Vector.Y = 0;
                    m_Bullet[idx].Vector.Normalize();
                }
                else if (m_Bullet[idx].Life > 5)
                {
                    m_Bullet[idx].Life = 5;
                }
				Vector3 hitpos1;
                if (Battle.GetCurrentPlayer().CheckDamage(m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 1,
                                                          Params.m_Boss2Attack2Damage, 0, out hitpos1))
				{
					m_Bullet[idx].Pos = hitpos1;
					Boss2Expl(idx);
					m_Bullet[idx].Life = 0;
				}

				if (m_Bullet[idx].Life == 1)
				{
					Boss2Expl(idx);
				}
			}

            // The splashes run in both phases, four per frame, scattered up to 0.7 units around
            // OldPos.
            for (int i = 0; i < 4; i++)
            {
                Map.EmitSplash(5, m_Bullet[idx].OldPos + new Vector3(Game1.GetRandom(-0.7f, 0.7f), Game1.GetRandom(-0.7f, 0.7f), Game1.GetRandom(-0.7f, 0.7f)),
                               new Vector3(0, 0, 0), new Vector3(0, 0, 0),
                               new Vector3(2, 0, 0), 1024, 128);
            }
		}
        
		/// <summary>
		/// Uses only the Edge2 pass with no spin, unlike RenderBossAttackRoll.
		/// </summary>
		private static void RenderBoss2Roll(int idx)
		{
			Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
            mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModel((int)Game1.ModelID.Boss00Bullet, DrawSystem.ShaderPass.Edge2, mat, 0, 0,
                                 null, null, 1, new Vector4(1, 1, 1, 0));
		}
        
		/// <summary>
		/// Turning depends on age. There is none for ages 0 to 14, a hard turn (0.1) for ages 15 to
		/// 29, then a gentle turn (0.01) only while the player is ahead. Hits use
		/// Params.m_Boss1AttackDamage.
		/// </summary>
		private static void UpdateBoss2Extra(int idx)
        {
			m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
			m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

			GameEffect.EmitParticle(14, m_Bullet[idx].OldPos, new Vector3(0, 0, 0), new Vector3(0, 0f, 0.0f),
									   new Vector3(1, 1, 1), new Vector3(0, 0, 0), 256, 64, true);

			Vector3 vec = Battle.GetCurrentPlayer().GetHitPos() - m_Bullet[idx].Pos;
			vec.Normalize();

			if (m_Bullet[idx].MaxLife - m_Bullet[idx].Life >= 15)
			{
				if (m_Bullet[idx].MaxLife - m_Bullet[idx].Life < 30)
				{
					m_Bullet[idx].Vector = GameMath.RotateVector(m_Bullet[idx].Vector, vec, 0.1f);
				}
				else
				{
					if (Vector3.Dot(m_Bullet[idx].Vector, vec) > 0)
					{
						m_Bullet[idx].Vector = GameMath.RotateVector(m_Bullet[idx].Vector, vec, 0.01f);
					}
				}
			}

			Vector3 hitpos1;
            if (Battle.GetCurrentPlayer().CheckDamage(m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 1, Params.m_Boss1AttackDamage, 0, out hitpos1))
			{
				m_Bullet[idx].Pos = hitpos1;
                m_Bullet[idx].Life = 0;
				BossAttackExpl3(idx);
			}
			else
			{
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1;
					m_Bullet[idx].Life = 0;
					BossAttackExpl3(idx);
				}
			}
		}
        
		private static void RenderBoss2Extra(int idx)
		{
            Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
            mat.Translation = m_Bullet[idx].Pos;

			DrawSystem.DrawModelColor((int)Game1.ModelID.Bullet2, DrawSystem.ShaderPass.Glare, mat, 0, 0,
                                      null, null, 1, new Vector4(1, 1, 1, 0), new Vector3(1, 1, 1));
		}

        /// <summary>
        /// The timeline is set by Life. It sits idle from MaxLife down to 210, charges with
        /// particles from 209 to 151, and launches at 150. For example, with MaxLife 230 it idles
        /// 21 frames, charges 59 and flies 150. It homes only while Life is above 100.
        /// </summary>
        private static void UpdateBoss3Delay(int idx)
		{
			m_Bullet[idx].OldPos = m_Bullet[idx].Pos;

			if (m_Bullet[idx].Life < 210 && m_Bullet[idx].Life > 150)
			{
				if (m_Bullet[idx].Life == 209)
				{
					GameSound.Play("bs3_delay", m_Bullet[idx].Pos); 
				}
				for (int i = 0; i < 2; i++)
				{
					GameEffect.EmitParticle(Game1.GetRandomInt(5, 10), m_Bullet[idx].Pos,
											new Vector3(Game1.GetRandom(-0.4f, 0.4f), Game1.GetRandom(-0.4f, 0.4f), Game1.GetRandom(-0.4f, 0.4f)), new Vector3(0, 0, 0),
											new Vector3(1, 1, 0.5f), new Vector3(0, 0, 0), 256, 64, true);
				}
			}
			else if (m_Bullet[idx].Life <= 150)
			{
				if (m_Bullet[idx].Life == 150)
				{
					GameSound.Play("bs3_missile_fire", m_Bullet[idx].Pos); 
				}

				m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

				GameEffect.EmitParticle(10, m_Bullet[idx].OldPos, new Vector3(0, 0, 0), new Vector3(0, 0f, 0.0f),
										   new Vector3(0.3f, 0.3f, 0.2f), new Vector3(0, 0, 0), 512, 128, true);

				Vector3 hitpos1;
				// Homing is limited to the first 50 flight frames, and only while the player is
				// ahead. After that the missile keeps its heading.
				if (m_Bullet[idx].Life > 100)
				{
					Vector3 vec = Battle.GetCurrentPlayer().GetHitPos() - m_Bullet[idx].Pos;
					vec.Normalize();
					if (Vector3.Dot(m_Bullet[idx].Vector, vec) > 0)
					{
						m_Bullet[idx].Vector = GameMath.RotateVector(m_Bullet[idx].Vector, vec, 0.02f);
					}
				}

				if (Battle.GetCurrentPlayer().CheckDamage(m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 1, Params.m_Boss3MissileDamage, 0, out hitpos1))
				{
					m_Bullet[idx].Pos = hitpos1;
					m_Bullet[idx].Life = 0;
					BossAttackExpl3(idx);
				}
				else
				{
					float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
					if (y1 >= m_Bullet[idx].Pos.Y)
					{
						m_Bullet[idx].Pos.Y = y1;
						m_Bullet[idx].Life = 0;
						BossAttackExpl3(idx);
					}
				}
			}
		}
        
		/// <summary>
		/// Nothing is drawn during the idle and charge stages, so only the charge particles show
		/// before launch.
		/// </summary>
		private static void RenderBoss3Delay(int idx)
		{
			if (m_Bullet[idx].Life <= 150)
			{
				Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
				mat.Translation = m_Bullet[idx].Pos;

                DrawSystem.DrawModelColor((int)Game1.ModelID.Bullet2, DrawSystem.ShaderPass.Glare, mat, 0, 0,
                                          null, null, 1, new Vector4(1, 1, 1, 0), new Vector3(2, 1, 0.5f));
			}
		}

		/// <summary>
		/// A ground marker that follows the player horizontally while Life is above 40, holds still
		/// for Life 40 to 31, and strikes once at Life 30. It then jitters and makes waves until it
		/// expires. Pos.Y is never adjusted to the terrain.
		/// </summary>
		private static void UpdateBoss3Sol(int idx)
		{
			if (m_Bullet[idx].Life == 30)
			{
				// The strike tests a vertical segment from 30 units above Pos down to Pos with
				// size argument 2. This is the only frame that deals damage.
				m_Bullet[idx].OldPos = m_Bullet[idx].Pos + new Vector3(0, 30, 0);
				Vector3 hit;
                Battle.GetCurrentPlayer().CheckDamage(m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 2, Params.m_Boss3SolDamage, 0.3f, out hit);
				GameSound.Play("bs3_sol", m_Bullet[idx].Pos); 
			}
			else if (m_Bullet[idx].Life < 30)
			{
				// The chained assignment first adds the random offset to OldPos and then copies it
				// to Pos. The offsets therefore add up into a random walk around the strike point.
				m_Bullet[idx].Pos.X = m_Bullet[idx].OldPos.X += Game1.GetRandom(-0.1f, 0.1f);
				m_Bullet[idx].Pos.Z = m_Bullet[idx].OldPos.Z += Game1.GetRandom(-0.1f, 0.1f);
				if (m_Bullet[idx].Life > 10)
				{
					for (int i = 0; i < 8; i++)
					{
						GameEffect.EmitParticle(Game1.GetRandomInt(5, 10), m_Bullet[idx].Pos,
												new Vector3(Game1.GetRandom(-0.7f, 0.7f), Game1.GetRandom(0, 0.2f), Game1.GetRandom(-0.7f, 0.7f)), new Vector3(0, 0, 0),
												new Vector3(0.7f, 0.7f, 0.2f), new Vector3(0, 0, 0), 512, 256, true);
					}
				}
				Map.SetMap03Wave(m_Bullet[idx].Pos, 8, 8);
			}
			else
			{
				if (m_Bullet[idx].Life > 40)
				{
					Vector3 vec = Battle.GetCurrentPlayer().GetHitPos() - m_Bullet[idx].Pos;
					vec.Y = 0;
					// It moves only when more than one step away, so it stops at the player
					// instead of stepping back and forth across them.
					if (vec.Length() > m_Bullet[idx].Speed)
					{
						vec.Normalize();
						m_Bullet[idx].Pos += vec * m_Bullet[idx].Speed;
					}
				}
				GameEffect.EmitParticle(Game1.GetRandomInt(5, 10), m_Bullet[idx].Pos,
										new Vector3(Game1.GetRandom(-0.2f, 0.2f), Game1.GetRandom(0, 0.2f), Game1.GetRandom(-0.2f, 0.2f)), new Vector3(0, 0, 0),
										new Vector3(1, 0.2f, 0.2f), new Vector3(0, 0, 0), 128, 32, true);
				GameEffect.EmitParticle(Game1.GetRandomInt(10, 15), m_Bullet[idx].Pos + new Vector3(0, 0.01f, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0),
										new Vector3(1, 0.2f, 0.2f), new Vector3(0, 0, 0), 256, 32, true);
				Map.SetMap03Wave(m_Bullet[idx].Pos, 2, 2);
			}
		}
        
		private static void RenderBoss3Sol(int idx)
		{
			// At Life 30 down to 10 the beam is 0.5 wide. Below 10 it narrows as Life / 20; for
			// example, Life 5 gives 0.25. Before the strike a 0.025-wide red line marks the spot.
			// The height of 30 matches the damage segment.
			if (m_Bullet[idx].Life <= 30)
			{
				float f;
				if (m_Bullet[idx].Life < 10)
				{
					f = (float)m_Bullet[idx].Life / 20;
				}
				else
				{
					f = 0.5f;
				}
				Matrix mat = Matrix.CreateScale(f, 30, f);
				mat.Translation = m_Bullet[idx].Pos;

                DrawSystem.DrawModelColor((int)Game1.ModelID.Cylinder, DrawSystem.ShaderPass.LightTex, mat, (int)Game1.TextureID.Bar, 0,
                                          null, null, -1, new Vector4(1, 1, 1, 0), new Vector3(2, 2, 0.7f));
			}
			else
			{
				Matrix mat = Matrix.CreateScale(0.025f, 30, 0.025f);
				mat.Translation = m_Bullet[idx].Pos;

                DrawSystem.DrawModelColor((int)Game1.ModelID.Cylinder, DrawSystem.ShaderPass.LightTex, mat, (int)Game1.TextureID.Bar, 0,
                                          null, null, -1, new Vector4(1, 1, 1, 0), new Vector3(1, 0.2f, 0.1f));
			}
		}

		/// <summary>
		/// Straight shot spawned by Boss3Round. It has no terrain test, so a miss flies on until
		/// its 120 frames run out.
		/// </summary>
		private static void UpdateBoss3Shot(int idx)
        {
			m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
			m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

			GameEffect.EmitParticle(10, m_Bullet[idx].OldPos, new Vector3(0, 0, 0), new Vector3(0, 0f, 0.0f),
									   new Vector3(0.3f, 0.3f, 0.2f), new Vector3(0, 0, 0), 256, 64, true);

			Vector3 hitpos1;
            if (Battle.GetCurrentPlayer().CheckDamage(m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 1, Params.m_Boss3BatteryDamage, 0, out hitpos1))
			{
				m_Bullet[idx].Pos = hitpos1;
                m_Bullet[idx].Life = 0;
				BossAttackExpl3(idx);
			}

		}
        
		private static void RenderBoss3Shot(int idx)
		{
            Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
            mat.Translation = m_Bullet[idx].Pos;

			DrawSystem.DrawModelColor((int)Game1.ModelID.Bullet, DrawSystem.ShaderPass.Glare, mat, 0, 0,
                                      null, null, 1, new Vector4(1, 1, 1, 0), new Vector3(2, 1, 0.5f));
		}
        
		/// <summary>
		/// Crawls along the ground on a curving path until the player is within 5 units
		/// horizontally. It then stops for 60 frames, shows a warning ring, and blasts on its final
		/// frame. If it never gets that close, it expires after 180 frames with no blast.
		/// </summary>
		private static void UpdateBoss3Run(int idx)
        {
			if (m_Bullet[idx].CommonVal == 0)
			{
				m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
				m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;
				// Y is snapped to the terrain each frame, so it follows the ground exactly.
				m_Bullet[idx].Pos.Y = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);

				Matrix mat = Matrix.CreateRotationY(m_Bullet[idx].RotSpeed);
				m_Bullet[idx].Vector = Vector3.TransformNormal(m_Bullet[idx].Vector, mat);

				for (int i = 0; i < 3; i++)
				{
					GameEffect.EmitParticle(30, m_Bullet[idx].Pos,
							new Vector3(0, Game1.GetRandom(0, 0.4f), 0), new Vector3(0, -0.03f, 0),
											new Vector3(0.1f, 0.4f, 0.5f), new Vector3(0, 0, 0), 256, 64, true);
				}

                GameEffect.EmitParticle(30, m_Bullet[idx].Pos,
										new Vector3(0, 0f, 0), new Vector3(0, 0f, 0),
										new Vector3(0.1f, 0.4f, 0.5f), new Vector3(0, 0, 0), 256, 64, true);

				// Uses the player's GetPos, not GetHitPos, with Y removed. Length squared below 25
				// means closer than 5 units.
				Vector3 vec = Battle.GetCurrentPlayer().GetPos() - m_Bullet[idx].Pos;
                vec.Y = 0;
				if (vec.LengthSquared() < 25)
				{
					m_Bullet[idx].CommonVal = 1;
					m_Bullet[idx].Life = 60;
					GameSound.Play("bs3_run_pre", m_Bullet[idx].Pos); 
				}

				Map.SetMap03Wave(m_Bullet[idx].Pos, 4, 4);
            }
			else if (m_Bullet[idx].CommonVal == 1)
			{
				// Particles at a random angle on a 6-unit circle mark the edge of the coming
				// blast.
				for (int i = 0; i < 4; i++)
				{
					Matrix mat = Matrix.CreateRotationY(Game1.GetRandom(0, GameMath.PI * 2));
					GameEffect.EmitParticle(15, m_Bullet[idx].Pos + mat.Forward * 6,
											new Vector3(0, 0.1f, 0), new Vector3(0, 0, 0),
											new Vector3(2, 2, 2), new Vector3(2, 2, 2), 256, 64, false);
				}

				if (m_Bullet[idx].Life == 1)
				{
					for (int i = 0; i < 128; i++)
					{
						Matrix mat = Matrix.CreateRotationY(Game1.GetRandom(0, GameMath.PI * 2));
						// Squaring a uniform value favours small f, so the 1 - f radius favours
						// the 6-unit edge of the ring.
						float f = Game1.GetRandom(0, 1);
						f *= f;
						GameEffect.EmitParticle(Game1.GetRandomInt(10, 30), m_Bullet[idx].Pos + mat.Forward * 6 * (1 - f),
												new Vector3(0, Game1.GetRandom(0, 0.3f), 0), new Vector3(0, 0, 0),
												new Vector3(0.1f, 0.4f, 0.5f), new Vector3(0, 0, 0), 512, 256, true);
					}

					Vector3 hitpos1;
					// The blast tests a 1-unit vertical segment at OldPos with size argument 6.
					// OldPos was last written at the start of the final crawl frame, so the centre
					// is one step behind Pos.
					Battle.GetCurrentPlayer().CheckDamage(m_Bullet[idx].OldPos, m_Bullet[idx].OldPos + new Vector3(0, 1, 0),
														  6, Params.m_Boss3BatteryDamage2, 0.3f, out hitpos1);
					GameSound.Play("bs3_run_exp", m_Bullet[idx].Pos);
					Map.SetMap03Wave(m_Bullet[idx].Pos, 16, 8);
				}
			}
		}
        
		private static void RenderBoss3Run(int idx)
		{
		}
        
		/// <summary>
		/// Orbits and fires Boss3Shot at the player every 30 frames. MaxLife is 120, so shots leave
		/// at Life 120, 90, 60 and 30: four shots, the first on the first Update.
		/// </summary>
		private static void UpdateBoss3Round(int idx)
        {
			m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
			Matrix mat = Matrix.CreateRotationY(m_Bullet[idx].Speed);
			// TransformNormal applies only the rotation, so Pos turns Speed radians around the
			// world Y axis through the origin. The orbit keeps the fired radius and height; Vector
			// is unused.
			m_Bullet[idx].Pos = Vector3.TransformNormal(m_Bullet[idx].Pos, mat);

			for (int i = 0; i < 4; i++)
			{
				GameEffect.EmitParticle(Game1.GetRandomInt(45, 90), m_Bullet[idx].OldPos,
						new Vector3(Game1.GetRandom(-0.1f, 0.1f), Game1.GetRandom(-0.2f, 0.2f), Game1.GetRandom(-0.1f, 0.1f)), new Vector3(0, 0, 0),
										new Vector3(0.1f, 0.4f, 0.5f), new Vector3(0, 0, 0), 1024, 256, true);
			}

            if (m_Bullet[idx].Life <= 120)
            {
                if ((m_Bullet[idx].Life % 30) == 0)
                {
                    Vector3 vec = Battle.GetCurrentPlayer().GetHitPos() - m_Bullet[idx].Pos;
                    vec.Normalize();
                    // The child keeps this bullet's PlayerIndex, has no target and moves at speed
                    // 1.
                    Fire(BulletType.Boss3Shot, m_Bullet[idx].PlayerIndex, m_Bullet[idx].Pos, vec, 1, -1);
                    GameSound.Play("bs3_missile_fire", m_Bullet[idx].Pos);
                }
            }

		}
        
		private static void RenderBoss3Round(int idx)
		{
		}
		/// <summary>
		/// Gentle homing (0.02) only while the player is ahead. It bursts through BossAttackExpl3
		/// on a hit or on the ground.
		/// </summary>
		private static void UpdateBoss3Reflect(int idx)
        {
			m_Bullet[idx].OldPos = m_Bullet[idx].Pos;
			m_Bullet[idx].Pos += m_Bullet[idx].Vector * m_Bullet[idx].Speed;

			GameEffect.EmitParticle(10, m_Bullet[idx].OldPos, new Vector3(0, 0, 0), new Vector3(0, 0f, 0.0f),
                                    new Vector3(0.25f, 0.25f, 0.25f), new Vector3(0, 0, 0), 512, 128, true);

            Vector3 vec = Battle.GetCurrentPlayer().GetHitPos() - m_Bullet[idx].Pos;
            vec.Normalize();
            if (Vector3.Dot(m_Bullet[idx].Vector, vec) > 0)
            {
                m_Bullet[idx].Vector = GameMath.RotateVector(m_Bullet[idx].Vector, vec, 0.02f);
            }

			Vector3 hitpos1;
            if (Battle.GetCurrentPlayer().CheckDamage(m_Bullet[idx].OldPos, m_Bullet[idx].Pos, 1, 
                                                      Params.m_Boss3ReflectDamage, 0, out hitpos1))
			{
				m_Bullet[idx].Pos = hitpos1;
                m_Bullet[idx].Life = 0;
				BossAttackExpl3(idx);
			}
			else
			{
				float y1 = Map.GetHeight(m_Bullet[idx].Pos.X, m_Bullet[idx].Pos.Z);
				if (y1 >= m_Bullet[idx].Pos.Y)
				{
					m_Bullet[idx].Pos.Y = y1;
					m_Bullet[idx].Life = 0;
					BossAttackExpl3(idx);
				}
			}
		}
        
		private static void RenderBoss3Reflect(int idx)
		{
			Matrix mat = Matrix.CreateWorld(new Vector3(0, 0, 0), m_Bullet[idx].Vector, new Vector3(0, 1, 0));
			mat.Translation = m_Bullet[idx].Pos;

            DrawSystem.DrawModelColor((int)Game1.ModelID.Bullet2, DrawSystem.ShaderPass.Glare, mat, 0, 0,
                                      null, null, 1, new Vector4(1, 1, 1, 0), new Vector3(1, 1, 1));
		}

		/// <summary>
		/// Emits 24 particles with random outward and upward velocity, then plays the impact sound.
		/// Callers set Pos to the hit point first.
		/// </summary>
		private static void BossAttackExpl(int idx)
		{
			for (int i = 0; i < 24; i++)
			{
				GameEffect.EmitParticle(Game1.GetRandomInt(15, 20), m_Bullet[idx].Pos,
										new Vector3(Game1.GetRandom(-0.3f, 0.3f), Game1.GetRandom(0, 0.3f), Game1.GetRandom(-0.3f, 0.3f)), new Vector3(0, 0, 0),
										new Vector3(0.5f, 0.3f, 0.1f), new Vector3(0, 0, 0), 640, 128, true);
			}
			GameSound.Play("bs1_attach_hit", m_Bullet[idx].Pos);
		}
        
		/// <summary>
		/// Same burst pattern as BossAttackExpl, with a different colour, smaller particle values
		/// and a different sound.
		/// </summary>
		private static void BossAttackExpl2(int idx)
		{
			for (int i = 0; i < 24; i++)
			{
				GameEffect.EmitParticle(Game1.GetRandomInt(15, 20), m_Bullet[idx].Pos,
										new Vector3(Game1.GetRandom(-0.3f, 0.3f), Game1.GetRandom(0, 0.3f), Game1.GetRandom(-0.3f, 0.3f)), new Vector3(0, 0, 0),
										new Vector3(0.3f, 0.1f, 0.2f), new Vector3(0, 0, 0), 320, 64, true);
			}
			GameSound.Play("bs2_attack_hit", m_Bullet[idx].Pos); 
		}
        
		/// <summary>
		/// Same 24-burst pattern, but made of map water splashes with a downward pull of 0.03 per
		/// frame instead of particles.
		/// </summary>
		private static void Boss2Expl(int idx)
		{
			for (int i = 0; i < 24; i++)
			{
				Map.EmitSplash(Game1.GetRandomInt(15, 20), m_Bullet[idx].Pos,
							   new Vector3(Game1.GetRandom(-0.3f, 0.3f), Game1.GetRandom(0, 0.3f), Game1.GetRandom(-0.3f, 0.3f)), new Vector3(0, -0.03f, 0),
											new Vector3(2, 0, 0), 1024, 128);
			}
			GameSound.Play("bs2_attack2_hit", m_Bullet[idx].Pos); 
		}
        
		/// <summary>
		/// Same burst as BossAttackExpl with a yellow tint. It is shared by Boss1Extra, Boss2Extra,
		/// Boss3Delay, Boss3Shot and Boss3Reflect.
		/// </summary>
		private static void BossAttackExpl3(int idx)
		{
			for (int i = 0; i < 24; i++)
			{
				GameEffect.EmitParticle(Game1.GetRandomInt(15, 20), m_Bullet[idx].Pos,
										new Vector3(Game1.GetRandom(-0.3f, 0.3f), Game1.GetRandom(0, 0.3f), Game1.GetRandom(-0.3f, 0.3f)), new Vector3(0, 0, 0),
										new Vector3(0.4f, 0.4f, 0.1f), new Vector3(0, 0, 0), 256, 128, true);
			}
			GameSound.Play("bs3_missile_hit", m_Bullet[idx].Pos); 
		}
    }
}
