/*
 * Runs a fixed-size pool of short-lived visual effects: 4096 particles and 128 balls, allocated
 * once by Initialize and then reused rather than created per effect. The emit methods search a
 * pool for the first slot whose life has reached zero and fill it. If every slot is busy, the
 * request is dropped silently. Update and Render walk every slot each frame, and a dead slot skips
 * itself, so a slot's life counter is the only state that marks it free or in use. Initialize must
 * run before any other method, since the pool arrays start null.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XboxMechShooter
{
    // エフェクトクラス
    public class GameEffect
    {
        /// <summary>
        /// Particle pool; a slot whose m_Life is zero or less is free.
        /// </summary>
        private static EffParticle[] m_Particle;
        /// <summary>
        /// Ball pool, following the same free-slot rule as the particle pool.
        /// </summary>
        private static EffBall[] m_Ball;

        // 初期設定
        public static void Initialize()
        {
            int i;
            // The pool sizes set here cap how many effects of each kind can be alive at once.
            m_Particle = new EffParticle[4096];
            for (i = 0; i < m_Particle.Length; i++)
            {
                m_Particle[i] = new EffParticle();
                // Clear only zeroes the life counter, which is enough to mark the new slot free;
                // the other fields are left for Emit to fill.
                m_Particle[i].Clear();
            }
            m_Ball = new EffBall[128];
            for (i = 0; i < m_Ball.Length; i++)
            {
                m_Ball[i] = new EffBall();
                m_Ball[i].Clear();
            }
        }

        // 更新エフェクト
        public static void Update()
        {
            int i;
            // Every slot is stepped whether live or not, so the cost is the full pool size
            // regardless of how many effects are active.
            for (i = 0; i < m_Particle.Length; i++)
            {
                m_Particle[i].Update();
            }
            for (i = 0; i < m_Ball.Length; i++)
            {
                m_Ball[i].Update();
            }
        }

        // 描画エフェクト
        public static void Render()
        {
            int i;
            // Particles are drawn before balls, each pool in slot order.
            for (i = 0; i < m_Particle.Length; i++)
            {
                m_Particle[i].Render();
            }
            for (i = 0; i < m_Ball.Length; i++)
            {
                m_Ball[i].Render();
            }
        }

        // パーティクルを発生させる
        public static void EmitParticle(int life, Vector3 pos, Vector3 spd, Vector3 acc, Vector3 col0, Vector3 col1, float scl0, float scl1, bool glare)
        {
            int i;
            // First-fit linear scan: when all 4096 slots are live, the whole array is scanned and
            // the particle is discarded with no report.
            for (i = 0; i < m_Particle.Length; i++)
            {
                if (m_Particle[i].IsExist() == false)
                {
                    // glare true picks the glare drawing path; false gives a Star particle.
                    if (glare == true)
                    {
                        m_Particle[i].Emit(life, pos, spd, acc, col0, col1, scl0, scl1, EffParticle.Type.Glare);
                        return;
                    }
                    else
                    {
                        m_Particle[i].Emit(life, pos, spd, acc, col0, col1, scl0, scl1, EffParticle.Type.Star);
                        return;
                    }
                }
            }
        }

        // 球を登場させる
        public static void EmitBall(int life, Vector3 pos, Vector3 spd, Vector3 acc, Vector3 col0, Vector3 col1, float scl0, float scl1, bool glare)
        {
            int i;
            // Same first-fit scan over the 128 balls; glare false gives the Water type, which
            // Render draws with reflection and shadow passes.
            for (i = 0; i < m_Ball.Length; i++)
            {
                if (m_Ball[i].IsExist() == false)
                {
                    if (glare == true)
                    {
                        m_Ball[i].Emit(life, pos, spd, acc, col0, col1, scl0, scl1, EffBall.Type.Glare);
                        return;
                    }
                    else
                    {
                        m_Ball[i].Emit(life, pos, spd, acc, col0, col1, scl0, scl1, EffBall.Type.Water);
                        return;
                    }
                }
            }
        }

        // ダッシュ時のエフェクト
        public static void PlayerDash(Vector3 pos)
        {
            int i;
            // Emits 32 sparks at pos with random horizontal speed in -0.3..0.3 and upward speed in
            // 0..0.2, with no acceleration. Each fades from white to orange (1, 0.5, 0) and
            // shrinks from scale 128 to 32 over a life drawn from GetRandomInt(3, 8).
            for (i = 0; i < 32; i++)
            {
                Vector3 vpos, vspd;
                Vector3 vcol0, vcol1;
                vpos = pos;
                vspd = new Vector3(Game1.GetRandom(-0.3f, 0.3f), Game1.GetRandom(0, 0.2f), Game1.GetRandom(-0.3f, 0.3f));
                vcol0 = new Vector3(1, 1, 1);
                vcol1 = new Vector3(1, 0.5f, 0);
                GameEffect.EmitParticle(Game1.GetRandomInt(3, 8), vpos, vspd, new Vector3(0, 0, 0), vcol0, vcol1, 128, 32, true);
            }
            // Adds one stationary glow of life 10 that grows from 256 to 512 while its colour
            // falls from grey 0.15 toward black; with the sparks, each call asks for 33 slots, and
            // any beyond the free ones are lost.
            GameEffect.EmitParticle(10, pos, new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0.15f, 0.15f, 0.15f), new Vector3(0, 0, 0), 256, 512, true);
        }

        // パーティクルクラス
        private class EffParticle
        {
            /// <summary>
            /// The type selects the draw call in Render: Glare uses DrawGlare, Star uses the plain
            /// Draw.
            /// </summary>
            public enum Type
            {
                Glare = 0,
                Star
            };
            private Type m_Type;
            private int m_Life;
            /// <summary>
            /// m_LifeMax keeps the starting life, so Render can compute the fraction of life
            /// remaining.
            /// </summary>
            private int m_LifeMax;
            private Vector3 m_Pos;
            private Vector3 m_Speed;
            private Vector3 m_Accel;
            private Vector3 m_Color0;
            private Vector3 m_Color1;
            private float m_Scale0;
            private float m_Scale1;
            public void Clear()
            {
                m_Life = 0;
            }
            /// <summary>
            /// Every field is overwritten, so a reused slot carries nothing over from its previous
            /// effect; a life of zero or less leaves the slot free and it is never drawn.
            /// </summary>
            public void Emit(int life, Vector3 pos, Vector3 spd, Vector3 acc, Vector3 col0, Vector3 col1, float scl0, float scl1, Type type)
            {
                m_Type = type;
                m_Life = life;
                m_LifeMax = life;
                m_Pos = pos;
                m_Speed = spd;
                m_Accel = acc;
                m_Color0 = col0;
                m_Color1 = col1;
                m_Scale0 = scl0;
                m_Scale1 = scl1;
            }
            /// <summary>
            /// Position moves by the old speed, then speed gains the acceleration, then life drops
            /// by one; a particle emitted with life N stays live for N Update calls.
            /// </summary>
            public void Update()
            {
                if (m_Life > 0)
                {
                    m_Pos += m_Speed;
                    m_Speed += m_Accel;
                    m_Life--;
                }
            }
            public void Render()
            {
                if (m_Life > 0)
                {
                    // m_Life > 0 and m_Life never exceeds m_LifeMax, so the divisor is at least 1;
                    // t is 1 right after Emit and drops by 1/LifeMax per Update, e.g. life 10
                    // gives 1.0, 0.9, 0.8 and so on.
                    float t = ((float)m_Life) / ((float)m_LifeMax);
                    // Colour and scale blend linearly: col0 and scl0 at full life, moving toward
                    // col1 and scl1 as life runs out.
                    Vector3 col = m_Color0 * t + m_Color1 * (1.0f - t);
                    float scl = m_Scale0 * t + m_Scale1 * (1.0f - t);
                    if (m_Type == Type.Glare)
                    {
                        DrawSystem360.Particle.DrawGlare(m_Pos, col, scl);
                    }
                    else
                    {
                        DrawSystem360.Particle.Draw(m_Pos, col, scl);
                    }
                }
            }
            /// <summary>
            /// This is the only test the emit scans use to find a free slot.
            /// </summary>
            public bool IsExist()
            {
                if (m_Life > 0)
                {
                    return true;
                }
                return false;
            }
            public EffParticle()
            {
            }
        } // class EffParticle

        // 球クラス
        private class EffBall
        {
            public enum Type
            {
                Water = 0,
                Glare,
            };
            private Type m_Type;
            private int m_Life;
            private int m_LifeMax;
            private Vector3 m_Pos;
            private Vector3 m_Speed;
            private Vector3 m_Accel;
            private Vector3 m_Color0;
            private Vector3 m_Color1;
            private float m_Scale0;
            private float m_Scale1;
            public void Clear()
            {
                m_Life = 0;
            }
            /// <summary>
            /// As with particles, every field is replaced, and a life of zero or less leaves the
            /// slot free.
            /// </summary>
            public void Emit(int life, Vector3 pos, Vector3 spd, Vector3 acc, Vector3 col0, Vector3 col1, float scl0, float scl1, Type type)
            {
                m_Type = type;
                m_Life = life;
                m_LifeMax = life;
                m_Pos = pos;
                m_Speed = spd;
                m_Accel = acc;
                m_Color0 = col0;
                m_Color1 = col1;
                m_Scale0 = scl0;
                m_Scale1 = scl1;
            }
            /// <summary>
            /// Stepping follows the same order as particles: position, then speed, then life.
            /// </summary>
            public void Update()
            {
                if (m_Life > 0)
                {
                    m_Pos += m_Speed;
                    m_Speed += m_Accel;
                    m_Life--;
                }
            }
            public void Render()
            {
                if (m_Life > 0)
                {
                    float t, scl;
                    Vector3 col;
                    Matrix world;
                    t = ((float)m_Life) / ((float)m_LifeMax);

                    // Uses the same life-fraction blend as particles; for example, scl0 2 and scl1
                    // 0 at half life (t = 0.5) gives scale 1.
                    scl = m_Scale0 * t + m_Scale1 * (1.0f - t);
                    col = m_Color0 * t + m_Color1 * (1.0f - t);
                    // The ball model is scaled uniformly about its origin and then placed at
                    // m_Pos.
                    world = Matrix.CreateScale(scl);

                    // Setting Translation after CreateScale writes the position into the matrix
                    // without disturbing the scale terms.
                    world.Translation = m_Pos;

                    // Glare balls draw once with the glare pass; water balls draw twice with the
                    // same world matrix, a coloured Reflect pass using Map.GetEnvTexID() and an
                    // uncoloured Shadow pass.
                    if (m_Type == Type.Glare)
                    {
                        DrawSystem360.DrawSystem.DrawModelColor(
                            (int)Game1.ModelID.Ball,
                            DrawSystem360.DrawSystem.ShaderPass.GlareTexture, world,
                            0, 0, null, null, 1, new Vector4(1, 1, 1, 0), col);
                    }
                    else
                    {
                        DrawSystem360.DrawSystem.DrawModelColor(
                            (int)Game1.ModelID.Ball,
                            DrawSystem360.DrawSystem.ShaderPass.Reflect, world,
                            (int)Map.GetEnvTexID(), 0, null, null, 1, new Vector4(1, 1, 1, 0), col);

                        DrawSystem360.DrawSystem.DrawModel(
                            (int)Game1.ModelID.Ball,
                            DrawSystem360.DrawSystem.ShaderPass.Shadow, world,
                            0, 0, null, null, 1, new Vector4(1, 1, 1, 0));
                    }
                }
            }
            public bool IsExist()
            {
                if (m_Life > 0)
                {
                    return true;
                }
                return false;
            }
            public EffBall()
            {
            }
        } // class EffBall
    } // class GameEffect
} // XboxMechShooter
