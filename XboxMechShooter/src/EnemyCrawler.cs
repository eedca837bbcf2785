/*
 * Runs a multi-phase boss with a floating body and six physics-chain legs, using a Mode state
 * machine that Update advances once per frame. In Intro the body jumps out and lands, and then
 * Wait and Attack take turns while the core (target slot 0) is alive. When the core's life reaches
 * zero, Death shrinks the body, and Crawl wakes the legs in pairs as crawling sub-enemies over
 * three rounds that get faster each time. After that, Revive builds a new body with new legs, Last
 * drops falling extra attacks, and Death2 clears the battle. Render, CheckBodyColi and CheckDamage
 * read the same mode, leg and target state, and target slots 1 to 6 map by index to legs and
 * crawlers 0 to 5.
 */
using System;
using Microsoft.Xna.Framework;

namespace XboxMechShooter
{
    // Structured enemy: "Crawler" (spider)
    class EnemyCrawler:Enemy
    {
        // State Machine
        private Mode m_Mode;
        /// <summary>
        /// Frames spent in the current mode. Every mode change resets it to 0, and Update
        /// increments it after the mode handler runs, so a check such as == 30 fires on the 31st
        /// call of that handler.
        /// </summary>
        private Int32 m_ModeTimer;

        // Basic Status
        private Matrix m_Matrix;
        /// <summary>
        /// World position of the body's center. It is also the center for body collision and the
        /// origin of the death and splash effects.
        /// </summary>
        private Vector3 m_Pos;
        /// <summary>
        /// Yaw of the body in radians. Only UpdateLast turns it (0.01 per frame), and StartRevive
        /// resets it to 0.
        /// </summary>
        private float m_Dir;
        private Vector3 m_Speed;
        /// <summary>
        /// Hue phase from 0 to 1, passed as the x component of the rainbow shader vector. At +0.05
        /// per frame it wraps every 20 frames.
        /// </summary>
        private float m_RainbowVal;
        /// <summary>
        /// Countdown in frames. In Attack and Last, a leg fires when it drops below 0, and then it
        /// is refilled with a random value.
        /// </summary>
        private int m_FireInterval;
        /// <summary>
        /// m_FloatAngle drives both the hover bob (cosine added to the height in Wait) and how far
        /// the body tilts. m_FloatPitch below sets the yaw direction of that tilt.
        /// </summary>
        private float m_FloatAngle;
        private float m_FloatPitch;
        /// <summary>
        /// Hover offset above the terrain for the first body, used for landing in Intro and for the
        /// bob in Wait.
        /// </summary>
        private float m_BodyHeight;
        /// <summary>
        /// Fixed height above the world origin where the revived body is placed and where the
        /// revive particles gather.
        /// </summary>
        private float m_BodyHeight2;
        /// <summary>
        /// Vertical scale in the first phase and uniform scale in the second. The death modes
        /// shrink it toward 0 and Revive grows it back to 1, and Render skips the body below 0.05.
        /// </summary>
        private float m_BodyScale;

        // Leg Status
        private Leg[] m_Leg;
        /// <summary>
        /// Frame counter that is never reset. SetLegTarget and SetLegTarget2 reduce it modulo 150
        /// to drive the legs' swaying cycle.
        /// </summary>
        private int m_LegTimer;
        /// <summary>
        /// Index of the leg that SetLegTarget aims at the player instead of floating, or -1 when no
        /// leg defends.
        /// </summary>
        private int m_DefenseLeg;
        /// <summary>
        /// Frames since the defense leg was last picked during Wait.
        /// </summary>
        private int m_DefenseLegTimer;
        /// <summary>
        /// Terrain-collision flag passed to Leg.Update in Intro and Wait. It stays false until
        /// frame 40 of Intro, so the legs are not pushed while the body is still coming out of the
        /// ground.
        /// </summary>
        private bool m_EnableLegColi;

        // Sub-Enemy Status
        private Crawler[] m_Crawler;
        /// <summary>
        /// Crawl round, from 0 to 2. Round n wakes legs n and n+3 and indexes the speed and
        /// fire-time tables, and reaching 3 triggers StartRevive.
        /// </summary>
        private int m_CrawlerStep;
        /// <summary>
        /// Crawler move speed for each round, indexed by m_CrawlerStep.
        /// </summary>
        private float[] m_CrawlSpeed;
        /// <summary>
        /// Base fire interval for each round in frames. CheckFireTiming waits a random time between
        /// this value and twice it.
        /// </summary>
        private int[] m_CrawlFireTime;

        // Extra Attack
        private Boss2ExAttarck m_ExAttack;

        // Initialize
        public override void Initialize()
        {
            // The boss counts as existing from the start, so collision and damage checks run even
            // while it is still hidden under the ground in Intro.
            m_Exist = true;
            m_Mode = Mode.Intro;
            m_ModeTimer = 0;
            // Starts 10 units down. UpdateIntro moves it to Y = -1 with an upward velocity at
            // frame 30.
            m_Pos = new Vector3(-40, -10, -40);
            m_Dir = 0.0f;
            m_Speed = new Vector3(0, 0, 0);
            m_EnableLegColi = false;
            m_LegTimer = 0;
            m_DefenseLeg = -1;
            m_FireInterval = 0;
            // cos(PI) = -1, so the tilt factor (cos + 1) in Update is 0 and the body starts
            // upright.
            m_FloatAngle = GameMath.PI;
            m_FloatPitch = 0.0f;
            // Built here so the legs below can be laid out from the body's current pose.
            m_Matrix = Matrix.CreateRotationY(m_Dir);
            m_Matrix.Translation = m_Pos;
            m_RainbowVal = 0.0f;
            m_BodyHeight = 3.0f;
            m_BodyHeight2 = 14.0f;
            m_BodyScale = 1.0f;

            // Seven targets: slot 0 is used as the core and slots 1 to 6 as the leg tips. The code
            // everywhere reaches them as m_Target[i + 1] for leg i.
            m_Target = new Target[7];
            for (int i = 0; i < m_Target.Length; i++)
            {
                m_Target[i] = new Target(0, false, false, new Vector3(0, 0, 0), 1.0f);
            }

            // Six legs on spokes spaced PI/3 (60 degrees) apart around Y. Each is a chain of 6
            // nodes starting 10 units out from the body along its spoke and laid outward. The flag
            // false makes these legs fire Boss2Normal bullets.
            m_Leg = new Leg[6];
            for (int i = 0; i < m_Leg.Length; i++)
            {
                m_Leg[i] = new Leg();
                // Leg i sits on the spoke at angle i * PI/3 relative to the body. The same
                // rotation is rebuilt in every per-leg loop below, so leg indices keep the same
                // directions.
                Matrix mtx = Matrix.CreateRotationY(((float)i) * GameMath.PI / 3.0f);
                mtx = mtx * m_Matrix;
                m_Leg[i].Initialize(6, ((mtx.Translation + mtx.Forward * 10.0f)),
                                    mtx.Forward, 2.0f, false);
            }

            // The crawlers are only placeholders here. WakeupLeg sets their real position,
            // heading, speed and fire time when a round starts.
            m_Crawler = new Crawler[6];
            for (int i = 0; i < m_Crawler.Length; i++)
            {
                m_Crawler[i] = new Crawler();
                m_Crawler[i].Initialize(new Vector3(0, 0, 0), 0, 0, 0);
            }

            m_CrawlerStep = 0;
            // Each round is faster: speed goes 0.10, 0.15, 0.20, while the base fire time drops
            // from 60 to 45 to 30 frames.
            m_CrawlSpeed = new float[3];
            m_CrawlSpeed[0] = 0.10f;
            m_CrawlSpeed[1] = 0.15f;
            m_CrawlSpeed[2] = 0.20f;

            m_CrawlFireTime = new int[3];
            m_CrawlFireTime[0] = 60;
            m_CrawlFireTime[1] = 45;
            m_CrawlFireTime[2] = 30;

            // A single extra-attack instance. Each Emit replaces any projectile still in flight.
            m_ExAttack = new Boss2ExAttarck();
            m_ExAttack.Initialize();
        }

        // Update
        public override void Update()
        {
            // Wait and Attack share UpdateWait, which branches on m_Mode inside. End does nothing,
            // but the code after the switch still runs.
            switch (m_Mode)
            {
                case Mode.Intro:
                    UpdateIntro();
                    break;

                case Mode.Wait:
                case Mode.Attack:
                    UpdateWait();
                    break;

                case Mode.Death:
                    UpdateDeath();
                    break;

                case Mode.Crawl:
                    UpdateCrawl();
                    break;

                case Mode.Revive:
                    UpdateRevive();
                    break;

                case Mode.Last:
                    UpdateLast();
                    break;

                case Mode.Death2:
                    UpdateDeath2();
                    break;

                case Mode.End:
                    break;
            }

            // Runs after the handler, so a handler that just changed mode ends the frame with a
            // timer of 1.
            m_ModeTimer++;

            // Update Matrix
            Vector3 floatvec;
            {
                // Tilts the up vector toward yaw m_FloatPitch by 0.1 * (cos(m_FloatAngle) + 1),
                // which ranges from 0 to 0.2. For example, m_FloatAngle = 0 gives the full 0.2
                // tilt and PI gives none, so a rotating pitch makes the body wobble.
                Matrix mtx = Matrix.CreateRotationY(m_FloatPitch);
                floatvec = mtx.Forward * 0.1f * ((float)Math.Cos(m_FloatAngle) + 1.0f) +
                           new Vector3(0, 1.0f, 0);
            }
            // XNA's CreateWorld keeps the forward direction (from m_Dir) exactly and builds an
            // orthogonal frame from the tilted up vector.
            m_Matrix = Matrix.CreateWorld(new Vector3(0, 0, 0), Matrix.CreateRotationY(m_Dir).Forward, floatvec);
            m_Matrix.Translation = m_Pos;

            // The comparison relies on the enum's declaration order: Intro to Crawl are the first
            // body, Revive onward the second. The core sits 8 units above the body first and 2
            // units below it later.
            if (m_Mode < Mode.Revive)
            {
                m_Target[0].m_Pos = m_Matrix.Translation + m_Matrix.Up * 8.0f;
                if (m_Target[0].m_Active && m_Target[0].m_Exist)
                {
                    EmitCore(m_Target[0].m_Pos);
                }
            }
            else
            {
                m_Target[0].m_Pos = m_Matrix.Translation - m_Matrix.Up * 2.0f;
                if (m_Target[0].m_Active && m_Target[0].m_Exist)
                {
                    EmitCore2(m_Target[0].m_Pos);
                }
            }

            // Shared rainbow phase for the body and core. The legs keep their own phase.
            m_RainbowVal += 0.05f;
            if (m_RainbowVal > 1)
            {
                m_RainbowVal -= 1;
            }

            m_LegTimer++;

            m_ExAttack.Update();
        }

        // Draw
        public override void Render()
        {
            // Only the body and core are skipped when nearly vanished. The legs and the extra
            // attack are still drawn.
            if (m_BodyScale > 0.05f)
            {
                if (m_Mode < Mode.Revive)
                {
                    // The first body squashes only vertically as it dies, while the second body
                    // scales uniformly as it grows in Revive.
                    Matrix mtx = Matrix.CreateScale(1.0f, m_BodyScale, 1.0f) * m_Matrix;
                    // Body
                    DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Body, DrawSystem360.DrawSystem.ShaderPass.TransRainbow,
                                                        mtx,
                                                        (int)Map.GetEnvTexID(), 0, null, null, -1,
                                                        new Vector4(m_RainbowVal, 1.0f, 1.0f, 0.0f));
                    // The model is drawn twice, once with the rainbow pass and once with the Edge
                    // pass, using the same matrix. Every model in this file follows this pattern.
                    DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Body,
                                                        DrawSystem360.DrawSystem.ShaderPass.Edge,
                                                        mtx,
                                                        0, 0, null, null, -1);
                    // The core model appears only while target 0 exists, so it disappears as soon
                    // as the core is destroyed.
                    if (m_Target[0].m_Exist)
                    {
                        DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Core, DrawSystem360.DrawSystem.ShaderPass.TransRainbow,
                                                            mtx,
                                                            (int)Map.GetEnvTexID(), 0, null, null, -1,
                                                            new Vector4(m_RainbowVal, 1.0f, 1.0f, 0.0f));
                    }
                }
                else
                {
                    // The second body uses its own models and uniform scale.
                    Matrix mtx = Matrix.CreateScale(m_BodyScale) * m_Matrix;
                    // Body
                    DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Body2, DrawSystem360.DrawSystem.ShaderPass.TransRainbow,
                                                        mtx,
                                                        (int)Map.GetEnvTexID(), 0, null, null, -1,
                                                        new Vector4(m_RainbowVal, 1.0f, 1.0f, 0.0f));
                    DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Body2,
                                                        DrawSystem360.DrawSystem.ShaderPass.Edge,
                                                        mtx,
                                                        0, 0, null, null, -1);
                    if (m_Target[0].m_Exist)
                    {
                        DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Core2, DrawSystem360.DrawSystem.ShaderPass.TransRainbow,
                                                            mtx,
                                                            (int)Map.GetEnvTexID(), 0, null, null, -1,
                                                            new Vector4(m_RainbowVal, 1.0f, 1.0f, 0.0f));
                        DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Core2,
                                                            DrawSystem360.DrawSystem.ShaderPass.Edge,
                                                            mtx,
                                                            0, 0, null, null, -1);
                    }
                }
            }

            // Legs
            for (int i = 0; i < m_Leg.Length; i++)
            {
                // Leg.Render returns early for dead legs, so legs disabled by StartRevive are not
                // drawn.
                m_Leg[i].Render();
            }

            // Extra Attack
            m_ExAttack.Render();
        }

        // Quit
        public override void Quit()
        {
        }

        // Check Body Collision with Character
        public override bool CheckBodyColi(Vector3 pos, float radius, out Vector3 newpos)
        {
            // Once the boss no longer exists (set at the end of Death2), the character is never
            // pushed and false is returned.
            if (!m_Exist)
            {
                newpos = pos;
                return false;
            }

            bool ret = false;

            // newpos is passed through each test in turn, so each check starts from where the
            // previous one pushed the character. Changing the order changes the final position.
            newpos = pos;

            // Body
            // Center Collision
            // Collision is by a Sphere and a Cylinder
            if (m_Target[0].m_Exist)
            {
                // The body only blocks while the core exists. The first body is a horizontal
                // circle of radius 11 around m_Pos. The second body is a cylinder from m_Pos to 2
                // units along its up axis with radius 10 that also uses the character radius.
                if (m_Mode < Mode.Revive)
                {
                    // Sphere
                    if (GameMath.CheckSphereVsSphereXZ(newpos, m_Pos, 11.0f, out newpos))
                    {
                        ret = true;
                    };
                }
                else
                {
                    // Cylinder
                    Vector3 p0 = m_Pos;
                    // The cylinder's axis follows the body's tilt, since it uses m_Matrix.Up.
                    Vector3 p1 = p0 + m_Matrix.Up * 2.0f;
                    if(GameMath.CheckSphereVsCylinder(newpos, radius, p0, p1, 10.0f, out newpos))
                    {
                        ret = true;
                    }
                }
            }

            // Legs
            for (int i = 0; i < m_Leg.Length; i++)
            {
                // Dead legs are skipped. Each living node pushes the character out as a horizontal
                // circle of the node's radius plus 1.
                if (m_Leg[i].IsAlive())
                {
                    for (int j = 0; j < m_Leg[i].m_Pos.Length; j++)
                    {
                        if(GameMath.CheckSphereVsSphereXZ(newpos, m_Leg[i].m_Pos[j], m_Leg[i].m_Radius[j] + 1.0f, out newpos))
                        {
                            ret = true;
                        }
                    }
                }
            }

            // True if any body or leg test moved the character.
            return ret;
        }

        // Check Damage
        public override bool CheckDamage(Vector3 pos0, Vector3 pos1, float radius, int dmg, out Vector3 hitpos)
        {
            // When the boss no longer exists, hitpos is the shot start and nothing is hit.
            if (!m_Exist)
            {
                hitpos = pos0;
                return false;
            }

            // Tracks whether any blocking shape was hit. Blocking shapes only shorten the shot and
            // do no damage.
            bool ret = false;

            // Cube
            if (m_Target[0].m_Exist)
            {
                if (m_Mode < Mode.Revive)
                {
                    // In the first phase the blocking shape sits 2.5 units below the body center,
                    // with both size arguments 11.
                    Matrix mtx = m_Matrix;
                    mtx.Translation += m_Matrix.Down * 2.5f;
                    if (GameMath.CheckLineVsCorn(pos0, pos1, mtx, 11.0f, 11.0f, out hitpos))
                    {
                        // Each hit moves pos1 to the hit point, so later tests only see the part
                        // of the shot before it. A core or tip behind a blocking shape therefore
                        // cannot be damaged through it.
                        pos1 = hitpos;
                        ret = true;
                    }
                }
                else
                {
                    // The second phase tests the shape twice: once with the body matrix and once
                    // rotated half a turn about X, which mirrors it to the other side of the body.
                    if (GameMath.CheckLineVsCorn(pos0, pos1, m_Matrix, 10.0f, 2.0f, out hitpos))
                    {
                        pos1 = hitpos;
                        ret = true;
                    }
                    {
                        Matrix mtx = Matrix.CreateRotationX(GameMath.PI);
                        mtx = mtx * m_Matrix;
                        if (GameMath.CheckLineVsCorn(pos0, pos1, mtx, 10.0f, 2.0f, out hitpos))
                        {
                            pos1 = hitpos;
                            ret = true;
                        }
                    }
                }
            }

            // Legs
            for (int i = 0; i < m_Leg.Length; i++)
            {
                if (m_Leg[i].IsAlive())
                {
                    int k;
                    // While a leg's tip target can take damage, the tip node is left out of the
                    // blocking list. The leg-root check further down handles it as a damageable
                    // sphere instead.
                    if (m_Target[i + 1].IsDamageEnable())
                    {
                        k = m_Leg[i].m_Pos.Length - 1;
                    }
                    else
                    {
                        k = m_Leg[i].m_Pos.Length;
                    }
                    // k nodes are tested: all 6 normally, or 5 when the tip is damageable.
                    for (int j = 0; j < k; j++)
                    {
                        if (GameMath.CheckLineVsSphere(pos0, pos1, m_Leg[i].m_Pos[j], m_Leg[i].m_Radius[j], out hitpos))
                        {
                            pos1 = hitpos;
                            ret = true;
                        }
                    }
                }
            }


            // Core
            if (m_Target[0].m_Active && m_Target[0].m_Life > 0)
            {
                // The core sphere is widened by the shot radius. A core hit damages slot 0, flags
                // the player hit, plays the sound and returns at once, so at most one target is
                // damaged per shot.
                if (GameMath.CheckLineVsSphere(pos0, pos1, m_Target[0].m_Pos, m_Target[0].m_Radius + radius, out hitpos))
                {
                    // Only the core and leg tips ever take damage. The body and the other leg
                    // nodes just stop the shot.
                    m_Target[0].Damage(dmg);
                    Battle.GetCurrentPlayer().SetHit();
                    GameSound.Play("bs2_damage", hitpos);

                    return true;
                }
            }
            // Leg root
            for (int i = 0; i < m_Leg.Length; i++)
            {
                // Checks the last node of each leg (its tip, which follows the crawler in Crawl
                // mode) against the shortened shot. A hit damages slot i+1 and makes crawler i
                // start its charge.
                if (m_Target[i + 1].IsDamageEnable() &&                    
                    GameMath.CheckLineVsSphere(pos0, pos1, m_Leg[i].m_Pos[m_Leg[i].m_Pos.Length - 1],
                                               m_Leg[i].m_Radius[m_Leg[i].m_Pos.Length - 1], out hitpos))
                {
                    m_Target[i + 1].Damage(dmg);
                    Battle.GetCurrentPlayer().SetHit();
                    GameSound.Play("bs2_damage", hitpos);

                    // A hit during a charge does not restart the charge's 60-frame wind-up.
                    if (!m_Crawler[i].IsAttackMode())
                    {
                        m_Crawler[i].StartAttack();
                    }

                    return true;
                }
            }

            // Nothing damageable was hit, so hitpos is the end of the shot after any shortening,
            // and ret reports whether a blocking shape stopped it. With no hit at all, hitpos
            // equals the original pos1.
            hitpos = pos1;
            return ret;
        }

        // Intro
        private void UpdateIntro()
        {
            // For the first 30 frames the body stays buried and only the legs update. At frame 30
            // it jumps to Y = -1 with velocity (0.5, 1.75, 0.5) and makes a big splash.
            if (m_ModeTimer == 30)
            {
                m_Speed = new Vector3(0.5f, 1.75f, 0.5f);
                m_Pos = new Vector3(-40, -1, -40);
                {
                    Map.BigSplash(m_Pos);
                }
            }
            else if (m_ModeTimer > 30)
            {
                // Enable Collision
                if (m_ModeTimer == 40)
                {
                    // Leg terrain collision starts 10 frames after the jump.
                    m_EnableLegColi = true;
                }

                // Position update
                m_Pos += m_Speed;

                // Height
                float height = Map.GetHeight(m_Pos.X, m_Pos.Z);
                // Landing only counts while falling. The body is clamped to 3 above the ground,
                // horizontal speed keeps 25% and vertical speed bounces back at half. For example,
                // Y speed -0.6 becomes +0.3. The landing sound plays only for impacts faster than
                // 0.45.
                if (m_Speed.Y < 0 && m_Pos.Y <= height + m_BodyHeight)
                {
                    if (m_Speed.Y < -0.45f)
                    {
                        GameSound.Play("bs2_intro", m_Pos);
                    }
                    m_Pos.Y = height + m_BodyHeight;
                    m_Speed.X *= 0.25f;
                    m_Speed.Z *= 0.25f;
                    m_Speed.Y *= -0.5f;
                }
                else
                {
                    // Gravity of 0.05 per frame. From the jump speed of 1.75, the body rises for
                    // about 35 frames before falling.
                    m_Speed.Y -= 0.05f;
                }

                // Next?
                if (m_ModeTimer > 180)
                {
                    // Mode change
                    m_Mode = Mode.Wait;
                    // After 180 frames the boss enters Wait. All legs start steering toward
                    // SetLegTarget positions, a defense leg is picked, and the core becomes a live
                    // target with full life from Params.
                    m_ModeTimer = 0;
                    for (int i = 0; i < m_Leg.Length; i++)
                    {
                        m_Leg[i].SetTargetEnable(true);
                    }
                    // Sets the targets right away, so the legs do not steer toward the zero vector
                    // for one frame.
                    SetLegTarget(m_LegTimer);

                    // Defense leg
                    m_DefenseLegTimer = 0;
                    // SelectDefenseLeg reads the player's hit position and m_Matrix, so the leg
                    // facing the player is chosen.
                    SelectDefenseLeg();

                    // Core Initializing
                    EmitCoreStart(m_Matrix.Translation + m_Matrix.Up * 8.0f);
                    // Target 0 becomes damageable only here. Before this the core cannot be hit,
                    // and its effect is not emitted.
                    m_Target[0].m_Exist = true;
                    m_Target[0].m_Active = true;
                    m_Target[0].m_Life = Params.m_Boss2CoreLife;
                    m_Target[0].m_LifeMax = Params.m_Boss2CoreLife;

                    // Intro Done
                    m_Intro = false;

                    // Fire Init
                    m_FireInterval = 120;
                }
            }

            // Legs
            for (int i = 0; i < m_Leg.Length; i++)
            {
                // Matrix
                Matrix mtx = Matrix.CreateRotationY((float)i * GameMath.PI / 3.0f);
                mtx *= m_Matrix;

                // Grav
                Vector3 grav;
                // Steering legs get only a weak downward pull so their targets can dominate. Free
                // legs sag outward along their spoke and down.
                if (m_Leg[i].m_TargetEnable)
                {
                    grav = new Vector3(0, -0.02f, 0);
                }
                else
                {
                    grav = ((mtx.Forward * 0.03f) + new Vector3(0, -0.04f, 0));
                }

                // The root node is pinned 10 units out on the leg's spoke, so the chain hangs from
                // the body as it moves.
                m_Leg[i].Update(m_EnableLegColi, mtx.Translation + mtx.Forward * 10, grav);
            }
        }

        // Wait
        private void UpdateWait()
        {
            // Float
            m_FloatPitch += 0.04f;
            // The pitch and angle wrap at 2 PI to keep them small. They advance at 0.04 and 0.05
            // rad per frame.
            if (m_FloatPitch > GameMath.PI * 2.0f)
            {
                m_FloatPitch -= GameMath.PI * 2.0f;
            }
            m_FloatAngle += 0.05f;
            if (m_FloatAngle > GameMath.PI * 2.0f)
            {
                m_FloatAngle -= GameMath.PI * 2.0f;
            }
            float height = Map.GetHeight(m_Pos.X, m_Pos.Z);
            // Hovers 3 + 1 + cos(m_FloatAngle) above the terrain, so between 3 and 5. For example,
            // m_FloatAngle = 0 gives 5 and PI gives 3.
            m_Pos.Y = height + m_BodyHeight + 1.0f + (float)Math.Cos(m_FloatAngle);

            // Legs
            SetLegTarget(m_LegTimer);

            // Core damaged
            if (m_Target[0].m_Life == 0)
            {
                // Mode Change
                EmitCoreStart(m_Target[0].m_Pos);
                // The core is destroyed. It is hidden and deactivated, the mode switches to Death,
                // the legs stop steering, their rainbow freezes, and they get a random upward kick
                // (SetDown 1.5 gives Y from 0.75 to 1.5 and X and Z within ±0.375). The return
                // skips the leg update this frame.
                m_Target[0].m_Exist = false;
                m_Target[0].m_Active = false;
                m_Mode = Mode.Death;
                m_ModeTimer = 0;
                for (int i = 0; i < m_Leg.Length; i++)
                {
                    m_Leg[i].SetTargetEnable(false);
                    m_Leg[i].SetRainbowSpeed(0.0f);
                    m_Leg[i].SetDown(1.5f);
                }
                // No leg defends in the death phases.
                m_DefenseLeg = -1;
                GameSound.Play("bs2_death", m_Pos);
                return;
            }

            // In Wait, the defense leg is picked again once its timer passes 180. The timer is
            // then reset to a random value from 0 to about 60, so the next pick comes roughly 120
            // to 180 frames later.
            if (m_Mode == Mode.Wait)
            {
                // Select Defense leg
                m_DefenseLegTimer++;
                if (m_DefenseLegTimer > 180)
                {
                    SelectDefenseLeg();
                    m_DefenseLegTimer = Game1.GetRandomInt(0, 60);
                }

                // Next Mode
                if (m_ModeTimer > 180)
                {
                    // After 180 frames of Wait the boss attacks. All legs return to floating
                    // (defense cleared), and the first shot comes after 10 to 15 frames.
                    m_Mode = Mode.Attack;
                    m_ModeTimer = 0;
                    m_DefenseLeg = -1;
                    m_FireInterval = Game1.GetRandomInt(10, 15);
                }
            }
            else
            {
                // Fire
                int max, wait;
                // Normal difficulty fires spaced 7 to 15 frames apart for 360 frames. Other
                // difficulties fire every 4 to 8 frames, but Attack lasts only 60 frames.
                if (Battle.m_Difficulty == Battle.EnumDifficulty.Normal)
                {
                    max = 15;
                    wait = 360;
                }
                else
                {
                    max = 8;
                    wait = 60;
                }
                m_FireInterval--;
                if (m_FireInterval < 0)
                {
                    // SetFlash restarts the leg's flash, which runs from root to tip over 25
                    // frames and then fires the bullet from the tip (see Leg.Update). A leg
                    // flashed again before it fires restarts its chain.
                    Leg leg = m_Leg[Game1.GetRandomInt(0, m_Leg.Length)];
                    leg.SetFlash();
                    // Refills the interval from max / 2 to max. Integer division gives 7 to 15 on
                    // Normal and 4 to 8 otherwise.
                    m_FireInterval = Game1.GetRandomInt(max / 2, max);
                }

                // Mode change
                if (m_ModeTimer > wait)
                {
                    // Next Mode
                    m_Mode = Mode.Wait;
                    // Back to Wait with a freshly picked defense leg and its timer reset.
                    m_ModeTimer = 0;

                    // Defense leg
                    SelectDefenseLeg();
                    m_DefenseLegTimer = 0;
                }
            }

            // Legs
            for (int i = 0; i < m_Leg.Length; i++)
            {
                // Matrix
                Matrix mtx = Matrix.CreateRotationY((float)i * GameMath.PI / 3.0f);
                mtx *= m_Matrix;

                // Grav
                Vector3 grav = (mtx.Forward * (0.03f) + new Vector3(0, -0.04f, 0));

                // Even while steering, every leg gets outward and downward gravity here. The
                // steering in Leg.Update pushes the tip by 0.1 per frame toward its target on top
                // of that.
                m_Leg[i].Update(m_EnableLegColi, mtx.Translation + mtx.Forward * 10, grav);
            }
        }

        // Destroyed
        private void UpdateDeath()
        {
            // Float
            m_FloatPitch = Game1.GetRandom(0, GameMath.PI * 2.0f);
            // cos(PI/2) = 0, so the tilt stays at 0.1, while a new random tilt direction each
            // frame makes the body shake.
            m_FloatAngle = GameMath.PI * 0.5f;

            // Effect
            if (m_ModeTimer < 120)
            {
                // Two random splashes per frame for the first 120 frames.
                EmitDeath(1.5f, 2);
            }

            // Destroy
            if (m_ModeTimer > 60)
            {
                // Shrinks by 1/64 per frame from frame 61 and reaches 0 around frame 125.
                m_BodyScale -= 1 / 64.0f;
                if (m_BodyScale < 0.0f)
                {
                    m_BodyScale = 0.0f;
                }

                if (m_ModeTimer == 120)
                {
                    // A one-time burst of 256 splashes at frame 120.
                    EmitDeath(2.0f, 256);
                    GameSound.Play("bs2_death2", m_Pos);
                }

                // Next Mode
                if (m_ModeTimer > 180)
                {
                    // After 180 frames the first crawl round starts with legs 0 and 3
                    // (m_CrawlerStep is still 0).
                    m_Mode = Mode.Crawl;
                    m_ModeTimer = 0;

                    // Start Crawlers
                    WakeupLeg(m_CrawlerStep, m_CrawlerStep);
                    WakeupLeg(m_CrawlerStep + 3, m_CrawlerStep);
                }
            }

            // Legs
            for (int i = 0; i < m_Leg.Length; i++)
            {
                // A null root unpins the legs from the body, so they fall freely under gravity
                // with terrain collision on.
                m_Leg[i].Update(true, null,
                                (new Vector3(0, -0.05f, 0)));
            }
        }

        // Crawling
        private void UpdateCrawl()
        {
            // Set while any crawler's tip target is still damageable or any leg is still playing
            // its death animation. The next round starts only when neither is true.
            bool ThirdMode = false;

            // Crawler
            for (int i = 0; i < m_Crawler.Length; i++)
            {
                // Each target follows its leg's tip every frame, including legs that are not
                // awake.
                m_Target[i + 1].m_Pos = m_Leg[i].GetFirstPos();

                // Living crawlers move, and their leg's tip node is overwritten with the crawler's
                // position after the crawler moves, so the crawler drags the whole chain. Fire
                // timing flashes the leg, which makes its tip shoot.
                if (m_Target[i + 1].IsDamageEnable())
                {
                    // Alive
                    m_Crawler[i].Update();

                    // Attack Effect
                    if (m_Crawler[i].IsAttackEnable())
                    {
                        // During the charge the leg's attack glow is held at full brightness.
                        // Leg.Update fades it by 10% per frame once the charge ends.
                        m_Leg[i].SetAttackBright(1.0f);
                    }

                    m_Leg[i].m_Pos[m_Leg[i].m_Pos.Length - 1] = m_Crawler[i].m_Pos;

                    if (m_Crawler[i].CheckFireTiming())
                    {
                        m_Leg[i].SetFlash();
                    }
                    ThirdMode = true;
                }
                else if (m_Target[i + 1].m_Exist && m_Target[i + 1].m_Life == 0)
                {
                    // Destroyed
                    m_Leg[i].SetWeight(0.5f);
                    // A destroyed crawler runs this branch only once, because m_Exist is cleared
                    // at the end. The leg gets an even weight, an upward kick and a frozen
                    // rainbow, then starts its death timer.
                    m_Leg[i].SetDown(2.0f);
                    m_Leg[i].SetRainbowSpeed(0.0f);
                    m_Leg[i].SetDeath();
                    EmitCoreStart(m_Leg[i].GetFirstPos());
                    m_Target[i + 1].m_Exist = false;
                    m_Target[i + 1].m_Active = false;
                }
            }

            // Wait destroyed legs
            for (int i = 0; i < m_Leg.Length; i++)
            {
                // Legs still bursting apart hold the round open until they are gone (120 frames
                // after SetDeath).
                if (m_Leg[i].IsDeathWait())
                {
                    ThirdMode = true;
                }
            }

            // Next
            if (!ThirdMode)
            {
                // Rounds 1 and 2 wake legs 1 and 4, then 2 and 5. After the third round
                // StartRevive begins the second phase.
                m_CrawlerStep++;
                if (m_CrawlerStep < 3)
                {
                    WakeupLeg(m_CrawlerStep, m_CrawlerStep);
                    WakeupLeg(m_CrawlerStep + 3, m_CrawlerStep);
                }
                else
                {
                    StartRevive();
                }
            }

            // Legs
            for (int i = 0; i < m_Leg.Length; i++)
            {
                // All legs keep simulating unpinned. An awake leg is dragged by its tip, which was
                // written above.
                m_Leg[i].Update(true, null,
                                (new Vector3(0, -0.05f, 0)));
            }

        }

        // Revive
        private void UpdateRevive()
        {
            // Egg Revive Effects
            if (m_ModeTimer < 120)
            {
                // For the first 120 frames, a stream of particles spawns on a random point of a
                // ring 40 to 60 units from the Y axis at height 14. Its speed of dist / cnt per
                // frame makes it reach the axis after cnt frames. For example, dist 50 with cnt 40
                // moves 1.25 per frame.
                float dist = Game1.GetRandom(40.0f, 60.0f);
                Matrix mtx = Matrix.CreateRotationY(Game1.GetRandom(0.0f, GameMath.PI * 2.0f));
                Vector3 speed = mtx.Backward;
                Vector3 src = mtx.Forward * dist + new Vector3(0, m_BodyHeight2, 0);
                int cnt = Game1.GetRandomInt(30, 40);
                GameEffect.EmitBall(cnt, src, speed * dist / (float)cnt, new Vector3(0, 0, 0), new Vector3(1, 1, 1), new Vector3(1, 1, 1),
                                  0.1f, 1.0f, false);
            }

            // Appear
            if (m_ModeTimer > 30)
            {
                // Grows by 1/128 per frame from frame 31, reaching full size about 128 frames
                // later.
                m_BodyScale += 1 / 128.0f;
                if (m_BodyScale > 1.0f)
                {
                    m_BodyScale = 1.0f;
                }
            }

            // Legs
            if (m_ModeTimer == 180)
            {
                // Legs
                for (int i = 0; i < m_Leg.Length; i++)
                {
                    // At frame 180 all six legs are replaced with new chains built from the body's
                    // current pose, with the flag true so they fire rolling bullets. Particles
                    // burst from every node.
                    m_Leg[i] = new Leg();
                    Matrix mtx = Matrix.CreateRotationY(((float)i) * GameMath.PI / 3.0f);
                    mtx = mtx * m_Matrix;
                    m_Leg[i].Initialize(6, ((mtx.Translation + mtx.Forward * 10.0f)),
                                        mtx.Forward, 2.0f, true);

                    // Emit
                    for (int j = 0; j < m_Leg[i].m_Pos.Length; j++)
                    {
                        m_Leg[i].EmitStart(m_Leg[i].m_Pos[j]);
                    }
                }
                GameSound.Play("bs2_revive2", m_Pos);
                
            }

            // Next mode
            if (m_ModeTimer > 210)
            {
                // Next Mode
                m_Mode = Mode.Last;
                // After 210 frames the Last mode starts. The core comes back with its own life
                // value from Params, and the first shot comes 120 frames later.
                m_ModeTimer = 0;

                // Core Initializing
                m_Target[0].m_Exist = true;
                m_Target[0].m_Active = true;
                m_Target[0].m_Life = Params.m_Boss2Core2Life;
                m_Target[0].m_LifeMax = Params.m_Boss2Core2Life;

                // Fire
                m_FireInterval = 120;
                {
                    // The burst is placed 2 below the body, where Update puts the second-phase
                    // core.
                    EmitCoreStart(m_Pos + new Vector3(0, -2, 0));
                }
            }
        }

        // Last
        private void UpdateLast()
        {
            // Float
            m_FloatPitch = GameMath.RoundAngle(m_FloatPitch + 0.06f);
            // The body spins slowly at 0.01 rad per frame, so the legs' spokes and targets rotate
            // with it. GameMath.RoundAngle keeps the angles bounded.
            m_Dir = GameMath.RoundAngle(m_Dir + 0.01f);
            m_FloatAngle = GameMath.RoundAngle(m_FloatAngle + 0.06f);

            // Legs
            SetLegTarget2(m_LegTimer);
            for (int i = 0; i < m_Leg.Length; i++)
            {
                // The second legs always steer toward targets from SetLegTarget2.
                m_Leg[i].SetTargetEnable(true);

                Matrix mtx = Matrix.CreateRotationY(((float)i) * GameMath.PI / 3.0f);
                mtx = mtx * m_Matrix;

                // Grav
                Vector3 grav = (mtx.Forward * (0.03f) + new Vector3(0, 0.04f, 0));

                // The upward pull of 0.04 plus the negative target heights keep these legs hanging
                // below the body. Terrain collision is off and the root stays pinned.
                m_Leg[i].Update(false, mtx.Translation + mtx.Forward * 10, grav);
            }

            // Fire
            m_FireInterval--;
            if (m_FireInterval < 0)
            {
                // Each shot flashes a random leg (which fires a rolling bullet from its tip) and
                // drops an extra attack from the core with zero initial speed. Normal difficulty
                // waits 60 to 120 frames between shots, others 45 to 90.
                Leg leg = m_Leg[Game1.GetRandomInt(0, m_Leg.Length)];
                leg.SetFlash();
                m_ExAttack.Emit(m_Target[0].m_Pos, Vector3.Zero);
                if (Battle.m_Difficulty == Battle.EnumDifficulty.Normal)
                {
                    m_FireInterval = Game1.GetRandomInt(60, 120);
                }
                else
                {
                    m_FireInterval = Game1.GetRandomInt(45, 90);
                }
            }

            // Damaged
            if (m_Target[0].m_Life == 0)
            {
                // Mode Change
                EmitCoreStart(m_Target[0].m_Pos);
                // The second core is destroyed. The legs stop steering, get an even weight and an
                // upward kick, and start their death timers in the same frame.
                m_Target[0].m_Exist = false;
                m_Target[0].m_Active = false;
                m_Mode = Mode.Death2;
                m_ModeTimer = 0;
                for (int i = 0; i < m_Leg.Length; i++)
                {
                    m_Leg[i].SetTargetEnable(false);
                    m_Leg[i].SetRainbowSpeed(0.0f);
                    m_Leg[i].SetWeight(0.5f);
                    m_Leg[i].SetDown(1.5f);
                    m_Leg[i].SetDeath();
                }
                GameSound.Play("bs2_death", m_Pos);
            }
        }

        // Final destruction
        private void UpdateDeath2()
        {
            // Float
            m_FloatPitch = Game1.GetRandom(0, GameMath.PI * 2.0f);
            // Same shake as in UpdateDeath: a fixed 0.1 tilt in a random direction each frame.
            m_FloatAngle = GameMath.PI * 0.5f;

            // Effect
            if (m_ModeTimer < 120)
            {
                EmitDeath(1.5f, 2);
            }

            // Destroy
            if (m_ModeTimer > 60)
            {
                // Shrinks the second body by 1/64 per frame from frame 61, clamped at 0.
                m_BodyScale -= 1 / 64.0f;
                if (m_BodyScale < 0.0f)
                {
                    m_BodyScale = 0.0f;
                }

                if (m_ModeTimer == 120)
                {
                    EmitDeath(2.0f, 256);
                    // At frame 120 the boss stops existing, so CheckBodyColi and CheckDamage
                    // return false from then on, and the battle is marked cleared.
                    m_Exist = false;
                    GameSound.Play("bs2_death2", m_Pos);
                    Battle.SetClear();
                }
            }

            // Legs
            for (int i = 0; i < m_Leg.Length; i++)
            {
                // The dying legs keep falling and bursting apart after the battle is cleared.
                m_Leg[i].Update(true, null,
                                (new Vector3(0, -0.05f, 0)));
            }
        }

        // Leg Target
        private void SetLegTarget(int timer)
        {
            // Phase over a 150-frame cycle, from 0 to 2 PI. Each leg adds i * PI/3, so
            // neighbouring legs are a sixth of a cycle apart.
            float val = GameMath.PI * 2.0f * (timer % 150) / 150.0f;

            for (int i = 0; i < m_Leg.Length; i++)
            {
                float pitch = val + GameMath.PI * i / 3.0f;
                Matrix mtx = Matrix.CreateRotationY(((float)i) * GameMath.PI / 3.0f);
                mtx = mtx * m_Matrix;
                if (m_DefenseLeg == i)
                {
                    // Defense
                    Vector3 dirp = Battle.GetCurrentPlayer().GetHitPos() - m_Target[0].m_Pos;
                    // The defense leg's target lies on the line from the core toward the player,
                    // turned with GameMath.RotateVector against the leg's spoke by PI/6. Its
                    // distance from the core is 20 ± 2 and it bobs 1 unit in Y.
                    dirp.Normalize();
                    dirp = GameMath.RotateVector(mtx.Forward, dirp, GameMath.PI / 6.0f);
                    Vector3 target = m_Target[0].m_Pos + dirp * (20.0f + (float)Math.Cos(pitch * 2.0f) * 2.0f);
                    target.Y += (float)Math.Sin(pitch);
                    m_Leg[i].SetTargetPos(target);
                }
                else
                {
                    // Float
                    float dist = 20.0f + (float)Math.Cos(pitch * 2.0f) * 4.0f;
                    // Floating legs reach 20 ± 4 units along their spoke and 7 to 13 units up the
                    // body axis. For example, timer 0 and leg 0 give pitch 0, so distance 24 and
                    // height 10.
                    float height = 10.0f + (float)Math.Sin(pitch) * 3.0f;
                    Vector3 target = (mtx.Translation + mtx.Forward * dist +
                                     mtx.Up * height);
                    m_Leg[i].SetTargetPos(target);
                }
            }
        }

        // Leg Target 2
        private void SetLegTarget2(int timer)
        {
            // Same 150-frame phase as SetLegTarget, but with a longer reach and the targets below
            // the body.
            float val = GameMath.PI * 2.0f * (timer % 150) / 150.0f;

            for (int i = 0; i < m_Leg.Length; i++)
            {
                float pitch = val + GameMath.PI * i / 3.0f;
                Matrix mtx = Matrix.CreateRotationY(((float)i) * GameMath.PI / 3.0f);
                mtx = mtx * m_Matrix;

                // Float
                float dist = 24.0f + (float)Math.Cos(pitch * 2.0f) * 4.0f;
                // Height runs from -5 to -11 along the body's up axis, and distance 24 ± 4 along
                // the spoke.
                float height = -8.0f - (float)Math.Sin(pitch) * 3.0f;
                Vector3 target = (mtx.Translation + mtx.Forward * dist +
                                  mtx.Up * height);
                m_Leg[i].SetTargetPos(target);
            }
        }

        // Defense Leg
        private void SelectDefenseLeg()
        {
            // Picks the spoke whose direction best matches the horizontal direction to the player,
            // using the largest dot product. Leg 0 is always accepted first through the < 0 check,
            // and the strict > keeps the lower index on ties.
            m_DefenseLeg = -1;
            float val = -1.0f;
            Vector3 dirp = Battle.GetCurrentPlayer().GetHitPos() - m_Pos;
            dirp.Y = 0.0f;
            dirp.Normalize();
            for (int i = 0; i < m_Leg.Length; i++)
            {
                Matrix mtx = Matrix.CreateRotationY(((float)i) * GameMath.PI / 3.0f);
                mtx = mtx * m_Matrix;
                float t = Vector3.Dot(dirp, mtx.Forward);
                if (m_DefenseLeg < 0 || t > val)
                {
                    m_DefenseLeg = i;
                    val = t;
                }
            }
        }

        // Start Revive
        private void StartRevive()
        {
            // Next Mode
            m_Mode = Mode.Revive;
            m_ModeTimer = 0;
            // Moves the body to height 14 above the world origin at zero scale, upright and
            // unrotated. It grows there during Revive.
            m_Intro = false;

            // Egg
            m_Pos = new Vector3(0, m_BodyHeight2, 0);
            m_FloatPitch = 0;
            m_FloatAngle = 0;
            m_Dir = 0;
            m_BodyScale = 0.0f;
            // The core's position is set right away so the revive effects and later checks use the
            // new place before Update recomputes it.
            m_Target[0].m_Pos = new Vector3(0, m_BodyHeight2 - 2, 0);

            for (int i = 0; i < m_Leg.Length; i++)
            {
                // Dead legs skip Update and Render and are ignored by the collision checks in
                // CheckBodyColi and the blocking loop in CheckDamage. UpdateRevive replaces them.
                m_Leg[i].SetAlive(false);
            }
            GameSound.Play("bs2_revive", m_Pos);
        }

        // Wakeup Leg
        private void WakeupLeg(int idx, int level)
        {
            // Starts the crawler at the leg's tip, heading by GameMath.GetAngle between the last
            // two nodes, with the round's speed and fire time. The leg gets weight 1, a visible
            // core and a rainbow speed equal to the crawler speed.
            m_Crawler[idx].Initialize(m_Leg[idx].GetFirstPos(),
                        GameMath.GetAngle(m_Leg[idx].GetSecondPos(), m_Leg[idx].GetFirstPos()),
                        m_CrawlSpeed[level], m_CrawlFireTime[level]);
            m_Leg[idx].SetWeight(1.0f);
            m_Leg[idx].SetDrawCore(true);
            m_Leg[idx].SetRainbowSpeed(m_CrawlSpeed[level]);
            m_Target[idx + 1].m_Exist = true;
            m_Target[idx + 1].m_Active = true;
            // The tip target gets a full life from Params and the radius of node 0. All nodes
            // share one radius, so this matches the tip.
            m_Target[idx + 1].m_Life = Params.m_Boss2CrawlerLife;
            m_Target[idx + 1].m_LifeMax = Params.m_Boss2CrawlerLife;
            m_Target[idx + 1].m_Pos = m_Leg[idx].GetFirstPos();
            m_Target[idx + 1].m_Radius = m_Leg[idx].m_Radius[0];
            EmitCoreStart(m_Leg[idx].GetFirstPos());
        }

        // Core effect
        private void EmitCore(Vector3 pos)
        {
            // Eight drifting particles per frame while the first core is active, with a slight
            // upward acceleration.
            for (int i = 0; i < 8; i++)
            {
                GameEffect.EmitParticle(Game1.GetRandomInt(15, 25),
                                    pos,
                                    new Vector3(Game1.GetRandom(-0.15f, 0.15f), Game1.GetRandom(-0.15f, 0.15f), Game1.GetRandom(-0.15f, 0.15f)),
                                    new Vector3(0, 0.03f, 0), new Vector3(0.15f, 0.05f, 0.1f), new Vector3(0, 0, 0), 256.0f, 512.0f, true);
            }
        }

        // Core effect2
        private void EmitCore2(Vector3 pos)
        {
            // Same as EmitCore, but the particles accelerate downward, matching the second core
            // that sits under the body.
            for (int i = 0; i < 8; i++)
            {
                GameEffect.EmitParticle(Game1.GetRandomInt(15, 25), pos,
                                    new Vector3(Game1.GetRandom(-0.15f, 0.15f), Game1.GetRandom(-0.15f, 0.15f), Game1.GetRandom(-0.15f, 0.15f)),
                                    new Vector3(0, -0.03f, 0), new Vector3(0.15f, 0.05f, 0.1f), new Vector3(0, 0, 0), 256.0f, 512.0f, true);
            }
        }

        // Core start effect
        private void EmitCoreStart(Vector3 pos)
        {
            // A 64-particle burst with faster random velocities. It marks a core or tip target
            // appearing or being destroyed.
            for (int i = 0; i < 64; i++)
            {
                GameEffect.EmitParticle(Game1.GetRandomInt(20, 30), pos,
                                new Vector3(Game1.GetRandom(-0.5f, 0.5f), Game1.GetRandom(-0.5f, 0.5f), Game1.GetRandom(-0.5f, 0.5f)),
                                new Vector3(0, 0.0f, 0), new Vector3(0.3f, 0.1f, 0.2f), new Vector3(0, 0, 0), 512.0f, 64.0f, true);
            }
        }

        // Death effect
        private void EmitDeath(float power, int num)
        {
            // Each of num iterations emits one terrain splash and one particle. Each gets a random
            // horizontal heading with speed 0.25 to 0.75 times power and an upward speed of 0.25
            // to 1 times power. yp is copied before Y is set, so the start point moves 0 to 5
            // units outward horizontally and 0 to 2 units down from m_Pos.
            for (int i = 0; i < num; i++)
            {
                Matrix mtx = Matrix.CreateRotationY(Game1.GetRandom(0.0f, GameMath.PI * 2.0f));
                Vector3 speed = mtx.Forward * Game1.GetRandom(0.25f, 0.75f) * power;
                Vector3 yp = speed;
                speed.Y = Game1.GetRandom(0.25f, 1.0f) * power;
                yp.Normalize();
                Map.EmitSplash(Game1.GetRandomInt(40, 60), m_Pos + yp * Game1.GetRandom(0.0f, 5.0f) +
                    new Vector3(0, Game1.GetRandom(-2.0f, 0.0f), 0), speed, new Vector3(0, -0.05f, 0),
                    Game1.GetRandom(1024.0f, 2048.0f), 512.0f);
                mtx = Matrix.CreateRotationY(Game1.GetRandom(0.0f, GameMath.PI * 2.0f));
                speed = mtx.Forward * Game1.GetRandom(0.25f, 0.75f) * power;
                yp = speed;
                speed.Y = Game1.GetRandom(0.25f, 1.0f) * power;
                yp.Normalize();
                GameEffect.EmitParticle(Game1.GetRandomInt(40, 60), m_Pos + yp * Game1.GetRandom(0.0f, 5.0f) +
                    new Vector3(0, Game1.GetRandom(-2.0f, 0.0f), 0), speed, new Vector3(0, -0.05f, 0),
                    new Vector3(2, 2, 2), new Vector3(2, 2, 2), Game1.GetRandom(256.0f, 512.0f), 128.0f, false);
            }
        }

        // Death2 effect
        private void EmitDeath2(float power, int num)
        {
            // Splashes from m_Pos with each velocity component random within ±power and a downward
            // pull of 0.03.
            for (int i = 0; i < num; i++)
            {
                Map.EmitSplash(Game1.GetRandomInt(40, 60), m_Pos,
                    new Vector3(Game1.GetRandom(-power, power), Game1.GetRandom(-power, power), Game1.GetRandom(-power, power)), new Vector3(0, -0.03f, 0),
                    Game1.GetRandom(1024.0f, 2048.0f), 512.0f);
            }
        }

        // Mode
        private enum Mode
        {
            /// <summary>
            /// The declaration order matters: Update, Render and the collision checks compare modes
            /// with &lt; Mode.Revive to tell the two phases apart.
            /// </summary>
            Intro,
            Wait,
            Attack,
            Death,
            Crawl,
            Revive,
            Last,
            Death2,
            End,
        }

        // Leg
        private class Leg
        {
            // Status
            private bool m_Alive;     // Alive
            /// <summary>
            /// 0 means the leg is not dying. SetDeath sets it to 1, and it then counts up each
            /// Update. From 90 on, one segment bursts every 5 frames, and the leg is dead at 90 + 5
            /// × node count (120 for 6 nodes).
            /// </summary>
            private int m_DeathTimer; // Death timer

            // Position etc.
            public Vector3[] m_Pos;     // Position
            /// <summary>
            /// Positions before this frame's move. After the constraints, speed is recomputed as
            /// position minus old position, so every push from a constraint becomes velocity.
            /// </summary>
            public Vector3[] m_OldPos;  // Old position
            public Vector3[] m_Speed;   // Speed
            /// <summary>
            /// Every node is created with the same radius, and neighbours are held at exactly the
            /// sum of their radii apart.
            /// </summary>
            public float[] m_Radius;    // Node Radius
            /// <summary>
            /// Brightness for each node, which tints the segment that starts at that node. It
            /// decays by 20% per frame.
            /// </summary>
            public float[] m_Flash;     // Flash status
            /// <summary>
            /// When true, the tip (last node) is pulled toward m_TargetPos every Update.
            /// </summary>
            public bool m_TargetEnable; // Enable Target setting
            public Vector3 m_TargetPos; // Target position

            // System
            private int m_FlashTimer;   // Flash timer
            private float m_Weight;     // Weight. 0-1. when = 1, its too many times calc, it move no where.
            /// <summary>
            /// Decides whether the core model is drawn on the tip segment. Only WakeupLeg turns it
            /// on.
            /// </summary>
            private bool m_DrawCore;    // Core draw enable
            private float m_RainbowVal; // Rainbow core color.
            private float m_RainbowValSpeed;   // Rainbow speed

            // Fire Effect
            private float m_AttackAngle;
            /// <summary>
            /// Glow of the spinning attack model on the tip segment. It loses 10% per frame and is
            /// drawn only above 0.01.
            /// </summary>
            private float m_AttackBright;

            // Torpedo
            private bool m_SecondAttack;

            // Initialize
            public void Initialize(int num, Vector3 pos, Vector3 vec, float radius, bool second)
            {
                m_Alive = true;
                m_DeathTimer = 0;
                vec.Normalize();
                m_Pos = new Vector3[num];
                m_OldPos = new Vector3[num];
                m_Speed = new Vector3[num];
                m_Radius = new float[num];
                m_Flash = new float[num];
                for (int i = 0; i < m_Pos.Length; i++)
                {
                    // Nodes are laid in a straight line along vec, spaced 2 × radius, so
                    // neighbours start exactly touching.
                    m_Pos[i] = pos + vec * (float)i * radius * 2.0f;
                    m_OldPos[i] = m_Pos[i];
                    m_Speed[i] = new Vector3(0, 0, 0);
                    m_Radius[i] = radius;
                    m_Flash[i] = 0.0f;
                }
                m_TargetEnable = false;
                m_TargetPos = new Vector3(0, 0, 0);
                // Starting at num × 5 puts the flash counter past its end, so no flash or shot
                // happens until SetFlash resets it.
                m_FlashTimer = num * 5;
                m_Weight = 0.5f;
                m_DrawCore = false;
                m_RainbowVal = 0.0f;
                m_RainbowValSpeed = 0.05f;
                m_AttackAngle = 0.0f;
                m_AttackBright = 0.0f;
                m_SecondAttack = second;
            }

            // Update
            public void Update(bool checkcoli, Vector3? root, Vector3 grav)
            {
                // These run before the alive check, so the attack glow keeps fading and spinning
                // even on a dead leg.
                m_AttackAngle = GameMath.RoundAngle(m_AttackAngle + 0.3f);
                m_AttackBright -= m_AttackBright * 0.1f;

                if (!m_Alive)
                {
                    return;
                }

                // Target Position setting
                if (m_TargetEnable)
                {
                    // Steering adds up to 0.1 per frame to the tip's speed toward the target. When
                    // the tip is already very close, the short vector is left unnormalized, so the
                    // push is tiny.
                    Vector3 dirp = m_TargetPos - m_Pos[m_Pos.Length - 1];
                    if (dirp.LengthSquared() > 0.001f)
                    {
                        dirp.Normalize();
                    }
                    m_Speed[m_Pos.Length - 1] += dirp * 0.1f;
                }

                // Matrix setting
                for (int i = 0; i < m_Pos.Length; i++)
                {
                    // Flash
                    if (m_Flash[i] > 0.0001f)
                    {
                        // Exponential fade, snapped to exactly 0 once it drops below 0.0001.
                        m_Flash[i] -= m_Flash[i] * 0.2f;
                    }
                    else
                    {
                        m_Flash[i] = 0.0f;
                    }

                    // Gravity and speed are applied to every node, including the root, before the
                    // constraints pin it.
                    m_OldPos[i] = m_Pos[i];
                    m_Speed[i] += grav;
                    m_Pos[i] += m_Speed[i];

                    if (checkcoli)
                    {
                        // Ground
                        float hgt = Map.GetHeight(m_Pos[i].X, m_Pos[i].Z);
                        // A node sinking into the terrain is lifted so it rests on the surface.
                        if (hgt > m_Pos[i].Y - m_Radius[i])
                        {
                            m_Pos[i].Y = hgt + m_Radius[i];
                            // Refrect
                            Vector3 normal = Map.GetNormal(m_Pos[i].X, m_Pos[i].Z);
                            float dot = Vector3.Dot(m_Speed[i], normal);
                            if (dot < 0.0f)
                            {
                                // Bounce: the part of the speed along the normal is removed, the
                                // rest is halved, and half the normal part is added back reversed.
                                // For example, speed (1, -2, 0) on flat ground becomes (0.5, 1,
                                // 0). Resetting the old position keeps this bounce speed through
                                // the speed recompute at the end.
                                Vector3 newspd = m_Speed[i] - normal * dot;
                                newspd *= 0.5f;
                                newspd -= normal * dot * 0.5f;
                                m_Speed[i] = newspd;
                                m_OldPos[i] = m_Pos[i] - m_Speed[i];
                            }

                            // Wave
                            {
                                // Ripples the water or terrain surface where the node touches it.
                                Map.SetWaveOnly(new Vector3(m_Pos[i].X, hgt, m_Pos[i].Z), 1.0f, 24.0f);
                            }
                        }
                    }
                }

                // Collision Check & Reflect
                for (int k = 0; k < 3; k++)
                {
                    // Root pos
                    if (root != null)
                    {
                        // Three relaxation passes. The root is pinned again at the start of each
                        // one, so the other nodes are pulled back toward the attachment point.
                        m_Pos[0] = (Vector3)root;
                    }

                    // Near Conditions
                    for (int i = 0; i < m_Pos.Length - 1; i++)
                    {
                        Vector3 yp = m_Pos[i] - m_Pos[i + 1];
                        float dist = yp.Length();
                        // Neighbours are moved apart or together by half the error each, which
                        // keeps them exactly touching. For example, radii of 2 at distance 5 give
                        // an error of -1, so each node moves 0.5 toward the other.
                        float val = m_Radius[i] + m_Radius[i + 1] - dist;
                        yp.Normalize();
                        m_Pos[i] += yp * val * 0.5f;
                        m_Pos[i + 1] -= yp * val * 0.5f;
                    }

                    // Everywhere Conditions
                    for (int i = 0; i < m_Pos.Length - 2; i++)
                    {
                        // Non-neighbour nodes are only pushed apart, and only while they overlap.
                        // This keeps the chain from folding onto itself.
                        for (int j = i + 2; j < m_Pos.Length; j++)
                        {
                            Vector3 yp = m_Pos[i] - m_Pos[j];
                            float dist = yp.Length();
                            float val = m_Radius[i] + m_Radius[j];
                            if (dist < val)
                            {
                                val = val - dist;
                                yp.Normalize();
                                // m_Weight splits the push: node i moves by weight and node j by 1
                                // - weight. At 0.5 both move equally, and at 1.0 (set by
                                // WakeupLeg) only the lower-index node moves.
                                m_Pos[i] += yp * val * m_Weight;
                                m_Pos[j] -= yp * val * (1.0f - m_Weight);
                            }
                        }
                    }
                }

                for (int i = 0; i < m_Pos.Length; i++)
                {
                    // Object
                    Vector3 n;
                    // Nodes overlapping map objects are replaced with the position GameMath
                    // returns, before speed is derived, so the push becomes velocity.
                    if (Map.CheckObjectColi(m_Pos[i], m_Radius[i], out n))
                    {
                        m_Pos[i] = n;
                    }
                    // Speed is taken from this frame's total displacement and its length clamped
                    // to 1.
                    m_Speed[i] = m_Pos[i] - m_OldPos[i];
                    if (m_Speed[i].Length() > 1.0f)
                    {
                        m_Speed[i].Normalize();
                    }
                }

                // Flash
                if (m_FlashTimer < m_Pos.Length * 5)
                {
                    // After SetFlash, the counter lights the next node from root to tip every 5
                    // frames. When it reaches the tip (counter 25 for 6 nodes), a bullet fires
                    // from the tip toward the player's hit position, flattened to horizontal for
                    // the rolling type.
                    if (m_FlashTimer % 5 == 0)
                    {
                        m_Flash[m_FlashTimer / 5] = 1.0f;
                        if (m_FlashTimer / 5 == m_Pos.Length - 1)
                        {
                            Vector3 pos = m_Pos[m_Pos.Length - 1];
                            Vector3 dir = Battle.GetCurrentPlayer().GetHitPos() - pos;
                            if (m_SecondAttack)
                            {
                                dir.Y = 0.0f;
                                dir.Normalize();
                                // Fire Roll
                                BulletManager.Fire(BulletManager.BulletType.Boss2Roll, -1, pos, dir, 0.5f, -1);
                            }
                            else
                            {
                                dir.Normalize();
                                // Fire Normal
                                BulletManager.Fire(BulletManager.BulletType.Boss2Normal, -1, pos, dir, 0.5f, -1);
                            }
                            GameSound.Play("bs2_attack_fire", pos);
                        }
                    }
                    // The counter stops at node count × 5, so each SetFlash gives exactly one
                    // sweep and one shot.
                    m_FlashTimer++;
                }

                // Rainbow color
                m_RainbowVal += m_RainbowValSpeed;
                if (m_RainbowVal > 1)
                {
                    m_RainbowVal -= 1;
                }

                // Death timer
                if (m_DeathTimer > 0)
                {
                    // Segment i bursts at 90 + 5i, so for 6 nodes at frames 90, 95, 100, 105 and
                    // 110. The leg is gone at 120.
                    m_DeathTimer++;
                    for (int i = 0; i < m_Pos.Length - 1; i++)
                    {
                        if (m_DeathTimer == 90 + i * 5)
                        {
                            EmitDeath((m_Pos[i] + m_Pos[i + 1]) * 0.5f);
                        }
                    }

                    if (m_DeathTimer >= 90 + m_Pos.Length * 5)
                    {
                        m_Alive = false;
                    }
                }
            }

            // Render
            public void Render()
            {
                if (!m_Alive)
                {
                    return;
                }

                // The up vector is carried from segment to segment, so each segment's roll follows
                // the previous one and the chain does not twist.
                Vector3 upvec = new Vector3(0, 1, 0);
                int idx = 0;
                // Segments that have burst are skipped. For example, at death timer 95 the first
                // drawn index is 1 + 5/5 = 2, so segments 0 and 1 are hidden.
                if (m_DeathTimer > 90)
                {
                    idx = 1 + (m_DeathTimer - 90) / 5;
                }

                for (int i = idx; i < m_Pos.Length - 1; i++)
                {
                    // Direction & UpVector
                    Vector3 dirp = m_Pos[i + 1] - m_Pos[i];
                    Matrix mtx = Matrix.CreateWorld(new Vector3(0, 0, 0),
                                                        dirp, upvec);
                    mtx.Translation = m_Pos[i];
                    upvec = mtx.Up;

                    // Draw
                    if (i == m_Pos.Length - 2)
                    {
                        // The last segment (ending at the tip) draws the tip model, the joint, the
                        // optional core and the spinning attack glow. Segment 0 uses the root
                        // model, and the middle ones use the plain leg and joint.
                        DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Leg2, DrawSystem360.DrawSystem.ShaderPass.TransRainbow,
                                                            mtx, (int)Map.GetEnvTexID(), 0, null, null, 5.0f,
                                                            new Vector4(m_RainbowVal, 1.0f, 1.0f, m_Flash[i]));
                        DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Leg2, DrawSystem360.DrawSystem.ShaderPass.Edge,
                                                            mtx,
                                                            0, 0, null, null, 5.0f);
                        if (m_DrawCore)
                        {
                            DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02LegCore, DrawSystem360.DrawSystem.ShaderPass.TransRainbow,
                                                                mtx, (int)Map.GetEnvTexID(), 0, null, null, 5.0f,
                                                                new Vector4(m_RainbowVal, 1.0f, 1.0f, m_Flash[i]));
                        }
                        DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Joint, DrawSystem360.DrawSystem.ShaderPass.TransRainbow,
                                                            mtx, (int)Map.GetEnvTexID(), 0, null, null, 5.0f,
                                                            new Vector4(m_RainbowVal, 1.0f, 1.0f, m_Flash[i]));
                        DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Joint, DrawSystem360.DrawSystem.ShaderPass.Edge,
                                                            mtx,
                                                            0, 0, null, null, 5.0f);
                        // Fire Effect
                        if (m_AttackBright > 0.01f)
                        {
                            // The glow model spins about the segment's Z axis by m_AttackAngle,
                            // which advances 0.3 rad each Update.
                            Matrix mtx2 = Matrix.CreateRotationZ(m_AttackAngle) * mtx;
                            DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Attack, DrawSystem360.DrawSystem.ShaderPass.LightTex,
                                                                mtx2,
                                                                0, 0, null, null, 5.0f,
                                                                new Vector4(m_AttackBright, 1.0f, 1.0f, 0.0f));
                        }
                    }
                    else if (i == 0)
                    {
                        DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Leg3, DrawSystem360.DrawSystem.ShaderPass.TransRainbow,
                                                            mtx, (int)Map.GetEnvTexID(), 0, null, null, 5.0f,
                                                            new Vector4(m_RainbowVal, 1.0f, 1.0f, m_Flash[i]));
                        DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Leg3, DrawSystem360.DrawSystem.ShaderPass.Edge,
                                                            mtx,
                                                            0, 0, null, null, 5.0f);
                    }
                    else
                    {
                        DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Leg, DrawSystem360.DrawSystem.ShaderPass.TransRainbow,
                                                            mtx, (int)Map.GetEnvTexID(), 0, null, null, 5.0f,
                                                            new Vector4(m_RainbowVal, 1.0f, 1.0f, m_Flash[i]));
                        DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Leg, DrawSystem360.DrawSystem.ShaderPass.Edge,
                                                            mtx,
                                                            0, 0, null, null, 5.0f);
                        DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Joint, DrawSystem360.DrawSystem.ShaderPass.TransRainbow,
                                                            mtx, (int)Map.GetEnvTexID(), 0, null, null, 5.0f,
                                                            new Vector4(m_RainbowVal, 1.0f, 1.0f, m_Flash[i]));
                        DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss02Joint, DrawSystem360.DrawSystem.ShaderPass.Edge,
                                                            mtx,
                                                            0, 0, null, null, 5.0f);
                    }
                }
            }

            // Set Target enable/disable
            public void SetTargetEnable(bool flag)
            {
                m_TargetEnable = flag;
            }

            // Set Target positon
            public void SetTargetPos(Vector3 pos)
            {
                m_TargetPos = pos;
            }

            // Flash 
            public void SetFlash()
            {
                // Restarts the root-to-tip flash sweep that ends in a shot, even if one is already
                // in progress.
                m_FlashTimer = 0;
            }

            // Get weight endpoint
            public Vector3 GetFirstPos()
            {
                // Returns the last node, the tip, which the crawler drives and the tip target
                // follows.
                return m_Pos[m_Pos.Length - 1];
            }

            // Get weight second point
            public Vector3 GetSecondPos()
            {
                // Returns the node next to the tip. WakeupLeg uses it to orient the crawler.
                return m_Pos[m_Pos.Length - 2];
            }

            // Set weight
            public void SetWeight(float weight)
            {
                // Used as the split factor in the non-neighbour constraint in Update.
                m_Weight = weight;
            }

            // Set Drawcore
            public void SetDrawCore(bool flag)
            {
                m_DrawCore = flag;
            }

            // Set downimpuse
            public void SetDown(float power)
            {
                for (int i = 0; i < m_Pos.Length; i++)
                {
                    // Replaces every node's speed with a random kick: Y between half and full
                    // power, and X and Z within ± a quarter of it.
                    m_Speed[i].Y = Game1.GetRandom(power * 0.5f, power);
                    m_Speed[i].X = Game1.GetRandom(-power * 0.25f, power * 0.25f);
                    m_Speed[i].Z = Game1.GetRandom(-power * 0.25f, power * 0.25f);
                }
            }

            // Set Rainbow speed
            public void SetRainbowSpeed(float val)
            {
                m_RainbowValSpeed = val;
            }

            // Set death
            public void SetDeath()
            {
                // Starting at 1 makes Update count it up from the next frame.
                m_DeathTimer = 1;
            }

            // Is alive
            public bool IsAlive()
            {
                return m_Alive;
            }

            // Is death wait
            public bool IsDeathWait()
            {
                // True while the death animation plays but before the leg is gone. UpdateCrawl
                // waits on this before starting a new round.
                if (m_Alive && m_DeathTimer > 0)
                {
                    return true;
                }
                return false;
            }

            // Set attack brightness
            public void SetAttackBright(float val)
            {
                m_AttackBright = val;
            }

            // Emit Particle
            public void EmitDeath(Vector3 pos)
            {
                for (int i = 0; i < 32; i++)
                {
                    // Builds a unit direction: m1's angle sets the vertical part and the
                    // horizontal length, and m0's angle sets the horizontal heading. The squared
                    // parts sum to 1.
                    Matrix m1 = Matrix.CreateRotationY(Game1.GetRandom(0.0f, GameMath.PI));
                    Matrix m0 = Matrix.CreateRotationY(Game1.GetRandom(0.0f, GameMath.PI * 2.0f));
                    Vector3 dirp;
                    dirp.Y = m1.Forward.Z;
                    dirp.X = m0.Forward.X * m1.Forward.X;
                    dirp.Z = m0.Forward.Z * m1.Forward.X;
                    Map.EmitSplash(Game1.GetRandomInt(40, 60), pos, dirp * Game1.GetRandom(0.25f, 0.75f),
                        new Vector3(0, -0.05f, 0), Game1.GetRandom(1024.0f, 2048.0f), 512.0f);

                    m1 = Matrix.CreateRotationY(Game1.GetRandom(0.0f, GameMath.PI));
                    m0 = Matrix.CreateRotationY(Game1.GetRandom(0.0f, GameMath.PI * 2.0f));
                    dirp.Y = m1.Forward.Z;
                    dirp.X = m0.Forward.X * m1.Forward.X;
                    dirp.Z = m0.Forward.Z * m1.Forward.X;
                    GameEffect.EmitParticle(Game1.GetRandomInt(40, 60), pos, dirp * Game1.GetRandom(0.25f, 0.75f),
                        new Vector3(0, -0.05f, 0),
                        new Vector3(2, 2, 2), new Vector3(2, 2, 2), Game1.GetRandom(256.0f, 512.0f), 128.0f, false);
                }
                // Played once per leg segment burst, at the segment's midpoint.
                GameSound.Play("bs2_crawler_death", pos);
            }

            // Emit Particle
            public void EmitStart(Vector3 pos)
            {
                // Same random unit directions as EmitDeath, but particles only, with no splashes
                // and no sound.
                for (int i = 0; i < 32; i++)
                {
                    Matrix m1 = Matrix.CreateRotationY(Game1.GetRandom(0.0f, GameMath.PI));
                    Matrix m0 = Matrix.CreateRotationY(Game1.GetRandom(0.0f, GameMath.PI * 2.0f));
                    Vector3 dirp;
                    dirp.Y = m1.Forward.Z;
                    dirp.X = m0.Forward.X * m1.Forward.X;
                    dirp.Z = m0.Forward.Z * m1.Forward.X;

                    GameEffect.EmitParticle(Game1.GetRandomInt(40, 60), pos, dirp * Game1.GetRandom(0.25f, 0.75f),
                        new Vector3(0, -0.05f, 0),
                        new Vector3(2, 2, 2), new Vector3(2, 2, 2), Game1.GetRandom(256.0f, 512.0f), 128.0f, false);
                }
            }

            // Set alive
            public void SetAlive(bool flag)
            {
                m_Alive = flag;
            }
        }

        // Object Crawler Leg
        private class Crawler
        {
            // Status
            public bool m_Alive;
            /// <summary>
            /// Mode 0 wanders toward random points, and mode 1 charges at the player. StartAttack
            /// switches to 1, and hitting a map object during the charge switches back to 0.
            /// </summary>
            public int m_Mode;
            public int m_ModeTimer;
            public Vector3 m_Pos;
            public float m_Dir;
            public Vector3 m_Target;
            public int m_FireInterval;
            public int m_FireTimer;
            public float m_Speed;
            public Vector3 m_AttackVec;

            // Initialize
            public void Initialize(Vector3 pos, float dir, float speed, int firetime)
            {
                m_Alive = true;
                m_Mode = 0;
                m_ModeTimer = 0;
                m_Pos = pos;
                m_Dir = dir;
                // Setting the target to the start position makes the first Update pick a new
                // wander target right away, since the distance is 0.
                m_Target = pos;
                m_FireInterval = firetime;
                // The first shot comes after a random time between the interval and twice it.
                m_FireTimer = Game1.GetRandomInt(m_FireInterval, m_FireInterval * 2);
                m_Speed = speed;
                m_AttackVec = new Vector3();
            }

            // Update
            public void Update()
            {
                switch (m_Mode)
                {
                    case 0:
                        {
                            Vector3 p = m_Target - m_Pos;
                            p.Y = 0.0f;
                            // A new target is picked when within 1 unit horizontally or after 450
                            // frames. Squaring the random value biases (1 - val) toward 1, so
                            // targets tend to lie near 50 units from the world origin. For
                            // example, val 0.5 gives 0.25, so the distance is 37.5.
                            if (p.Length() < 1.0f || m_ModeTimer > 450)
                            {
                                float val = Game1.GetRandom(0.0f, 1.0f);
                                val *= val;
                                Vector3 dir = GameMath.GetDirVector(Game1.GetRandom(0.0f, GameMath.PI * 2.0f));
                                m_Target = dir * (1.0f - val) * 50.0f;
                                m_ModeTimer = 0;
                            }
                            float dir2 = GameMath.GetAngle(m_Pos, m_Target);
                            // The heading turns toward the target through GameMath.CloseAngleAdd
                            // with a step of 0.1 per frame.
                            m_Dir = GameMath.CloseAngleAdd(m_Dir, dir2, 0.1f);
                            Vector3 c = GameMath.GetDirVector(m_Dir);
                            if (p.LengthSquared() > 0.001f)
                            {
                                p.Normalize();
                            }
                            float dot = Vector3.Dot(p, c);
                            // Moves along its own heading at m_Speed scaled by dot × 0.5 + 1: 1.5
                            // times when facing the target and 0.5 times when facing away. For
                            // example, speed 0.2 gives 0.3 when aligned.
                            m_Pos += c * (dot * 0.5f + 1.0f) * m_Speed;
                            // Keeps the crawler 2 units above the terrain.
                            m_Pos.Y = Map.GetHeight(m_Pos.X, m_Pos.Z) + 2.0f;
                        }
                        break;

                    case 1:
                        // A charge winds up for 60 frames with particles converging on the
                        // crawler, and its direction is locked horizontally at the player on frame
                        // 55. Afterwards it moves 1 unit per frame along that unit vector,
                        // damaging the player along each swept segment, until it hits a map
                        // object.
                        if (m_ModeTimer > 60)
                        {
                            m_Pos += m_AttackVec;
                            m_Pos.Y = Map.GetHeight(m_Pos.X, m_Pos.Z) + 2.0f;
                            Vector3 hit;
                            Battle.GetCurrentPlayer().CheckDamage(m_Pos - m_AttackVec, m_Pos,
                                2.0f, Params.m_Boss2CrawlerDamage, 0.3f, out hit);

                            Vector3 p0 = m_Pos + new Vector3(0, -2, 0);
                            // Makes a wake along the step just taken, 2 units lower at ground
                            // level.
                            Map.SetWaveEnemy(p0 - m_AttackVec, p0, 32.0f);
                            Vector3 v;
                            if (Map.CheckObjectColi(m_Pos, 2.0f, out v))
                            {
                                m_Pos = v;
                                m_Mode = 0;
                                m_ModeTimer = 0;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < 4; i++)
                            {
                                Matrix mtx = Matrix.CreateFromYawPitchRoll(Game1.GetRandom(0.0f, GameMath.PI * 2.0f),
                                    Game1.GetRandom(0.0f, GameMath.PI * 2.0f), 0);
                                int c = Game1.GetRandomInt(20, 30);
                                Vector3 p0 = mtx.Forward;
                                // Particles start 8 units out and move inward at (4 to 6) / c per
                                // frame, so over c frames they travel 4 to 6 units toward the
                                // crawler.
                                GameEffect.EmitParticle(c, m_Pos + p0 * 8.0f, p0 * (-Game1.GetRandom(4.0f, 6.0f)) / (float)c,
                                    new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0.3f, 0.1f, 0.2f), 32.0f,
                                    Game1.GetRandom(256.0f, 512.0f), true);
                            }
                            if (m_ModeTimer == 55)
                            {
                                m_AttackVec = Battle.GetCurrentPlayer().GetHitPos() - m_Pos;
                                m_AttackVec.Y = 0.0f;
                                m_AttackVec.Normalize();
                                GameSound.Play("bs2_crawler_atk", m_Pos);
                            }
                        }
                        break;
                }

                // Timer
                m_ModeTimer++;
            }

            // Fire Timing
            public bool CheckFireTiming()
            {
                // Counts down once per call. When it drops below 0, it reloads with a random value
                // between the interval and twice it and reports one shot.
                m_FireTimer--;
                if (m_FireTimer < 0)
                {
                    m_FireTimer = Game1.GetRandomInt(m_FireInterval, m_FireInterval * 2);
                    return true;
                }
                return false;
            }

            // Attack Start
            public void StartAttack()
            {
                m_Mode = 1;
                m_ModeTimer = 0;
            }

            // Is Attack Mode?
            public bool IsAttackMode()
            {
                if (m_Mode == 1)
                {
                    return true;
                }
                return false;
            }

            // Is Attack Enable Timing?
            public bool IsAttackEnable()
            {
                // The first 60 frames of the charge are wind-up, and only the movement phase
                // counts as attacking.
                if (m_Mode == 1 && m_ModeTimer > 60)
                {
                    return true;
                }
                return false;
            }
        }

        // Boss2ExAttarck
        private class Boss2ExAttarck
        {
            /// <summary>
            /// A single falling projectile. While Exist is true it is simulated and drawn, and Emit
            /// overwrites it.
            /// </summary>
            private bool Exist;
            private Vector3 Pos;
            private Vector3 Speed;

            // Initialize
            public void Initialize()
            {
                Exist = false;
            }

            // Emit
            public void Emit(Vector3 pos, Vector3 vec)
            {
                Exist = true;
                Pos = pos;
                Speed = vec;
            }

            // Update
            public void Update()
            {
                if (Exist)
                {
                    // Falls with a gravity of 0.03 per frame, starting from the speed given to
                    // Emit.
                    Speed += new Vector3(0, -0.03f, 0);
                    Pos += Speed;
                    float hgt = Map.GetHeight(Pos.X, Pos.Z);
                    // On reaching the terrain it sets its height 0.5 above the ground, plays a
                    // sound, emits 32 splashes and fires 8 Boss2Extra bullets pitched 0.2 to 0.8
                    // rad at random headings, then switches off.
                    if (hgt >= Pos.Y)
                    {
                        Pos.Y = hgt + 0.5f;
                        GameSound.Play("water", Pos);

                        // Effect
                        for (int i = 0; i < 32; i++)
                        {
                            Matrix mtx = Matrix.CreateFromYawPitchRoll(Game1.GetRandom(0, GameMath.PI * 2.0f),
                                Game1.GetRandom(0.2f, GameMath.PI * 0.5f), 0);
                            Vector3 dirp = mtx.Forward * Game1.GetRandom(0.25f, 0.75f);
                            Map.EmitSplash(30, Pos, dirp, new Vector3(0, -0.05f, 0), new Vector3(1, 1, 1), 
                                1024, 256);
                        }

                        // Debris
                        for (int i = 0; i < 8; i++)
                        {
                            Matrix mtx = Matrix.CreateFromYawPitchRoll(Game1.GetRandom(0, GameMath.PI * 2.0f),
                                Game1.GetRandom(0.2f, 0.8f), 0);
                            Vector3 dirp = mtx.Forward * Game1.GetRandom(0.25f, 0.75f);
                            BulletManager.Fire(BulletManager.BulletType.Boss2Extra, -1, Pos, dirp, Game1.GetRandom(0.5f, 1.0f), -1);
                        }
                       
                        // Off
                        Exist = false;
                    }
                }
            }

            // Render
            public void Render()
            {
                if (Exist)
                {
                    // Drawn as a single splash sprite at its position while it exists.
                    DrawSystem360.Particle.DrawSplash(Pos, new Vector3(1, 1, 1), 2048);
                }
            }

            // Cancel
            public void Cancel()
            {
                // Drops the projectile without the impact splashes or debris.
                Exist = false;
            }
        }
    }
}
