/*
 * Drives a boss enemy as a per-frame state machine. Update runs the handler for the current Mode,
 * then updates the monoliths, the world matrix, the core's hit position, the exhaust, the barrier
 * fade and the bombs; Render draws everything from that state. The boss spirals in, then
 * alternates between an exposed core (m_Target[0]) and a shielded bullet spin. Each core break
 * either launches a child (m_Target[1]) that must die to restore the core or, once revives run
 * out, makes the boss fall, grow four IK legs and walk while attacking until its second core
 * breaks. CheckBodyColi and CheckDamage answer movement and shot tests against this state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DrawSystem360;
using ContentExReader360;

namespace XboxMechShooter
{
    class EnemySpider : Enemy
    {
        /// <summary>
        /// The numeric order matters because Update and CheckBodyColi compare m_Mode against
        /// Mode.Death. Intro through RollAttack2 count as the early phases and Death onward as the
        /// late ones, so a new value's position decides which side it falls on. End has no case in
        /// Update, so a boss in that mode would run none of the mode handlers.
        /// </summary>
        private enum Mode
        {
            Intro		= 0,
            Wait        = 1,
            RollAttack  = 2,
            RollAttack2 = 3,
            Death		= 4,
            Rebirth		= 5,
            Walk        = 6,
            Death2      = 7,
            End			= 8
            
        }

        /// <summary>
        /// Per-slot state for one of the eight floating blocks. m_Mode 0 is the rise out of the
        /// ground and 1 is the orbit around the boss. m_ModeTimer counts down the rise. m_Matrix is
        /// the world transform, both drawn and used as the launch point. m_Rotation is a small
        /// per-frame spin applied in mode 1.
        /// </summary>
        public class Monolith
        {
            public bool m_Exist;
            public int m_Mode;
            public int m_ModeTimer;
            public Matrix m_Matrix;
            public Matrix m_Rotation;

            /// <summary>
            /// Clears only existence, mode and matrix; InitMonolith sets m_ModeTimer and m_Rotation
            /// when a slot is activated.
            /// </summary>
            public void Initialize()
            {
                m_Exist = false;
                m_Mode = 0;
                m_Matrix = Matrix.Identity;
            }
       
        }

        //Others
        private Mode      m_Mode;
        /// <summary>
        /// Frames spent in the current mode. Every transition resets it to 0, and in Walk it is
        /// reused as the shot countdown.
        /// </summary>
        private int       m_ModeTimer;
        private Matrix    m_Matrix;
        /// <summary>
        /// World position of the body centre. CalcMatrix copies it into m_Matrix.Translation, so a
        /// change shows up in m_Matrix only after the next CalcMatrix call.
        /// </summary>
        private Vector3   m_Pos;              
        /// <summary>
        /// Yaw and pitch angles fed to CalcMatrix, plus m_Rotation, an extra spin about the body's
        /// own up axis that advances by m_RotationSpeed each frame.
        /// </summary>
        private float     m_Dir;
        private float     m_Pitch;
        private float     m_Rotation;
        private float     m_RotationSpeed;
        /// <summary>
        /// While true, Update emits exhaust particles at four points around the rim every frame.
        /// </summary>
        private bool      m_EmitParticle;
        /// <summary>
        /// m_CoreBright scales the core glare drawn by Render and is eased toward a different goal
        /// in each mode; m_CoreBrightAng drives a sine flicker of that glare.
        /// </summary>
        private float     m_CoreBrightAng;
        private float     m_CoreBright;
        /// <summary>
        /// m_Barrier is the on/off switch, m_BarrierVal the eased visible strength from 0 to 1, and
        /// m_BarrierAng animates its texture. CheckDamage looks only at m_Barrier, so shots are
        /// blocked at once even while the barrier is still fading in.
        /// </summary>
        private bool      m_Barrier;
        private float     m_BarrierAng;
        private float     m_BarrierVal;
        /// <summary>
        /// Set when the boss enters Rebirth; until then the leg arrays are neither drawn nor used
        /// for collision.
        /// </summary>
        private bool      m_LegExist;
        /// <summary>
        /// Per-leg data for four legs, indexed front-right, front-left, back-right, back-left as
        /// FootControl fills m_RootVec. The arrays hold hip direction, hip point, knee point from
        /// the IK solve, foot point, and the foot's last planted point that a step starts from.
        /// </summary>
        private Vector3[] m_RootVec;
        private Vector3[] m_RootPos;
        private Vector3[] m_LegPos;
        private Vector3[] m_FootPos;
        private Vector3[] m_OldFootPos;
        /// <summary>
        /// Grow factors from 0 to 1 for the upper and lower segment of each leg; a segment with
        /// scale 0 is skipped in both Render and CheckBodyColi.
        /// </summary>
        private float[]   m_LegScale;
        private float[]   m_FootScale;
        /// <summary>
        /// Phase of the plus-or-minus 1 unit vertical bob while walking.
        /// </summary>
        private float     m_WaveAngle;
        /// <summary>
        /// Body height above the terrain once the legs have lifted it.
        /// </summary>
        private float     m_WalkHeight;
        /// <summary>
        /// m_FootTimer is the shared gait phase in [0, 1). m_FootHeight is the step lift, ramped up
        /// from 0 so the first steps start flat.
        /// </summary>
        private float     m_FootTimer;
        private float     m_FootHeight;
        /// <summary>
        /// Ground point within 30 units of the map origin that the body walks toward; replaced when
        /// reached.
        /// </summary>
        private Vector3   m_WalkTarget;
        private Monolith[]  m_Monolith;
        /// <summary>
        /// Orbit angle shared by all monoliths in mode 1.
        /// </summary>
        private float       m_MonolithAngle;
        /// <summary>
        /// Life values are copied from Params at Initialize so each phase can refill a target from
        /// them. m_CoreReviveTimes counts down once per core break and decides between the child
        /// phase and the fall.
        /// </summary>
        private int       m_MainCoreLife;
        private int       m_SecondCoreLife;
        private int       m_ChildLife;
        private int       m_CoreReviveTimes;

        //Intro
        private float m_WaitHeight;       
        /// <summary>
        /// Spiral-in state: the radius shrinks from 100 to 0 while the angle advances. m_IntroTimer
        /// only times the intro sound.
        /// </summary>
        private float m_IntroRadius;
        private float m_IntroDir;
        private int   m_IntroTimer;

        //Death
        private float m_DeathDownSpeed;
        private bool  m_Downed;

        //Death2
        private float m_Reflect;
        private float m_Bright;

        //Child
        private int     m_ChildShotTimer;
        private Vector3 m_ChildPos;
        private Vector3 m_ChildSpeed;
        private float   m_ChildDir;
        private float   m_ChildFallSpeed;
        private bool    m_ChildGround;
        private Vector3[] m_ChildFootPos;

        //Bomb
        private int[]       m_BombTimer;
        private RigidBody[] m_Bomb;

        public override void Initialize()
        {
            // Tunables are copied from Params here so later phases can refill the cores from these
            // fields rather than from Params.
            m_MainCoreLife    = Params.m_Boss1CoreLife;
            m_SecondCoreLife  = Params.m_Boss1Core2Life;
            m_ChildLife       = Params.m_Boss1ChildLife;
            m_CoreReviveTimes = Params.m_Boss1ReviveCount;
            
            m_WaitHeight      = 18.0f;
            
            m_Mode            = Mode.Intro;
            m_ModeTimer       = 0;
            m_IntroRadius     = 100.0f;
            m_IntroDir        = GameMath.PI;
            // Fast initial spin; UpdateWait later eases it down to 0.03.
            m_RotationSpeed   = 0.15f;
            m_EmitParticle    = true;
            m_IntroTimer      = 0;

            // Angle PI on a radius of 100 puts the first position at about (-100, 30, 0);
            // UpdateIntro spirals inward from there.
            m_Pos             = new Vector3((float)Math.Cos(m_IntroDir) * m_IntroRadius, 30.0f, (float)Math.Sin(m_IntroDir) * m_IntroRadius);
            m_Dir             = GameMath.PI * 0.05f;
            m_Pitch           = 0.0f;
            m_Rotation        = 0.0f;
            m_CoreBrightAng   = 0.0f;
            m_CoreBright      = 0.0f;
            m_Barrier         = false;
            m_BarrierAng      = 0.0f;
            m_BarrierVal      = 0.0f;
            m_LegExist        = false;
            m_RootVec         = new Vector3[4];
            m_RootPos         = new Vector3[4];
            m_LegPos          = new Vector3[4];
            m_FootPos         = new Vector3[4];
            m_OldFootPos      = new Vector3[4];
            m_LegScale        = new float[4];
            m_FootScale       = new float[4];
            m_WalkHeight      = 14.0f;
            
            // Three target slots, created inactive. Index 0 is the main core and index 1 the
            // child; later modes fill both in.
            m_Target = new Target[3];
            for (int i = 0; i < m_Target.Length; i++)
            {
                m_Target[i] = new Target(0, false, false, new Vector3(0.0f, 0.0f, 0.0f), 1.0f);
            }            

            m_ChildFootPos    = new Vector3[4];

            // All eight monolith slots start absent; InitMonolith places them when the second core
            // appears.
            m_Monolith        = new Monolith[8];
            for (int i = 0; i < m_Monolith.Length; i++)
            {
                m_Monolith[i] = new Monolith();
                m_Monolith[i].Initialize();
            }
            m_MonolithAngle = 0.0f;

            // Neutral shader values; only Death2 changes them.
            m_Reflect = 1.0f;
            m_Bright  = 0.0f;

            // Allocates the bomb slots. CheckBodyColi, UpdateBomb, RenderBomb and QuitBomb all
            // iterate m_Bomb, so this must run before any of them.
            InitBomb();
        }

        public override void Update()
        {
            // One mode handler runs per frame. A handler may change m_Mode, but the new mode's
            // handler first runs on the next frame.
            switch (m_Mode)
            {
                case Mode.Intro       : UpdateIntro();       break;
                case Mode.Wait        : UpdateWait();        break;
                case Mode.RollAttack  : UpdateRollAttack();  break;
                case Mode.RollAttack2 : UpdateRollAttack2(); break;
                case Mode.Death       : UpdateDeath();       break;
                case Mode.Rebirth     : UpdateRebirth();     break;
                case Mode.Walk        : UpdateWalk();        break;
                case Mode.Death2      : UpdateDeath2();      break;
            }

            // Monoliths update in every mode; slots that do not exist are skipped inside.
            UpdateMonolith();

            m_CoreBrightAng = GameMath.RoundAngle(m_CoreBrightAng + 0.25f);
            
            // Rebuilt after the mode handler so the target position, particles and rendering below
            // use this frame's position and angles.
            CalcMatrix();

            // Modes before Death put the core 3 units along the body's up axis; from Death on it
            // is placed 5 units against that axis. The position is recomputed every frame, so
            // CheckDamage tests the current spot.
            if (m_Mode < Mode.Death)
            {
                m_Target[0].m_Pos = m_Matrix.Translation + m_Matrix.Up * 3.0f;
            }
            else
            {
                m_Target[0].m_Pos = m_Matrix.Translation - m_Matrix.Up * 5.0f;
            }
            

            // Four exhaust points sit 15 units out along the body's right, left, forward and back
            // axes, each puffing outward at 0.5.
            if (m_EmitParticle)
            {
                Vector3 pos;
                Vector3 spd;
                
                pos = m_Matrix.Translation + m_Matrix.Right * 15.0f;
                spd = m_Matrix.Right * 0.5f;
                EmitParticleA(pos, spd);

                pos = m_Matrix.Translation + m_Matrix.Left * 15.0f;
                spd = m_Matrix.Left * 0.5f;
                EmitParticleA(pos, spd);

                pos = m_Matrix.Translation + m_Matrix.Forward * 15.0f;
                spd = m_Matrix.Forward * 0.5f;
                EmitParticleA(pos, spd);

                pos = m_Matrix.Translation + m_Matrix.Backward * 15.0f;
                spd = m_Matrix.Backward * 0.5f;
                EmitParticleA(pos, spd);

            }


            // The barrier fades in faster than it fades out: 10% of the gap per frame when on, 5%
            // when off. From 0 it reaches 0.1 after one frame and about 0.65 after ten (1 -
            // 0.9^10).
            if (m_Barrier)
            {
                m_BarrierAng = GameMath.RoundAngle(m_BarrierAng + 0.25f);
                m_BarrierVal += (1.0f - m_BarrierVal) * 0.1f;
            }
            else
            {
                m_BarrierVal += (0.0f - m_BarrierVal) * 0.05f;
            }

            // Bombs tick in every mode, so thrown ones still explode after the mode changes, until
            // QuitBomb clears them.
            UpdateBomb();

        }

        public override void Render()
        {
            // Once Death2 clears m_Exist nothing is drawn, including the child, monoliths and
            // bombs.
            if (m_Exist == false) { return; }

            // The body gets a reflective colour pass and a shadow pass. m_Reflect and m_Bright
            // ride in the Vector4, so Death2's ramp shows here.
            DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss00, DrawSystem.ShaderPass.Reflect, m_Matrix, (int)Map.GetEnvTexID(), 0, null, null, -1.0f, new Vector4(m_Reflect, 1.0f, 1.0f, m_Bright));
            DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss00, DrawSystem.ShaderPass.Shadow, m_Matrix, 0, 0, null, null, -1.0f);
    
            //Core
            if (m_CoreBright > 0.01f)
            {
                // Glare strength is (sin * 0.25 + 0.5) * m_CoreBright, so it pulses between 0.25
                // and 0.75 of the current brightness. The draw is skipped once brightness is below
                // 0.01.
                DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss00Core, DrawSystem.ShaderPass.GlareTexture, m_Matrix, (int)Game1.TextureID.Noise, 0, null, null, -1.0f, new Vector4((((float)Math.Sin(m_CoreBrightAng) * 0.25f) + 0.5f) * m_CoreBright, 1.0f, 1.0f, 0.0f));
            }

            
            //Barrier
            if (m_BarrierVal > 0.01f)
            {
                // Barrier opacity is 0.15 of the eased m_BarrierVal, with m_BarrierAng as the
                // animated second parameter.
                DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss00Barrier, DrawSystem.ShaderPass.Barrier, m_Matrix, (int)Game1.TextureID.Noise2, 0, null, null, -1.0f, new Vector4(m_BarrierVal * 0.15f, m_BarrierAng, 1.0f, 0.0f));
            }

            if (m_LegExist == true)
            {
                for (int i = 0; i < 4; i++)
                {
                    Matrix matrix;

                    Vector3 cross;
                    // World up crossed with the outward hip direction gives a horizontal vector at
                    // right angles to the leg. It is passed to MakeMatrixX as the side reference
                    // for both segments of that leg.
                    cross = Vector3.Cross(new Vector3(0.0f, 1.0f, 0.0f), m_RootVec[i]);
                    if (m_LegScale[i] > 0.0f)
                    {                       
                        matrix = GameMath.MakeMatrixX(m_RootPos[i], m_LegPos[i], cross);
                        // Multiplying the third matrix row scales the model along its local Z axis
                        // by the grow factor, so during Rebirth a segment grows from nothing to
                        // full size.
                        matrix.M31 *= m_LegScale[i];
                        matrix.M32 *= m_LegScale[i];
                        matrix.M33 *= m_LegScale[i];
                        DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss00Leg, DrawSystem.ShaderPass.Reflect, matrix, (int)Map.GetEnvTexID(), 0, null, null, -1.0f, new Vector4(m_Reflect, 1.0f, 1.0f, m_Bright));
                        DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss00Leg, DrawSystem.ShaderPass.Shadow, matrix, 0, 0, null, null, -1.0f, new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
                    }
                    if (m_FootScale[i] > 0.0f)
                    {
                        // The lower segment runs from knee to foot and uses the foot grow factor
                        // the same way.
                        matrix = GameMath.MakeMatrixX(m_LegPos[i], m_FootPos[i], cross);
                        matrix.M31 *= m_FootScale[i];
                        matrix.M32 *= m_FootScale[i];
                        matrix.M33 *= m_FootScale[i];
                        DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss00Foot, DrawSystem.ShaderPass.Reflect, matrix, (int)Map.GetEnvTexID(), 0, null, null, -1.0f, new Vector4(m_Reflect, 1.0f, 1.0f, m_Bright));
                        DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss00Foot, DrawSystem.ShaderPass.Shadow, matrix, 0, 0, null, null, -1.0f, new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
                    }
                }
            }

            // Child, monoliths and bombs each check their own existence flags inside their render
            // methods.
            RenderChild();

            RenderMonolith();

            RenderBomb();

        }

        public override void Quit()
        {
            // Drops any live bombs without exploding them.
            QuitBomb();
        }

        /// <summary>
        /// Pushes a sphere at pos with the given radius out of the boss and reports whether
        /// anything touched it. newpos carries the corrected position. Each test starts from the
        /// previous test's result, so pushes accumulate in this order: body, legs, child, bombs.
        /// </summary>
        public override bool CheckBodyColi(Vector3 pos, float radius, out Vector3 newpos)
        {
            if (m_Exist == false)
            {
                newpos = pos;
                return false;
            }

            bool judge = false;
            newpos = pos;

            // The body volume is a cylinder of radius 15, from the centre to 5 units along its up
            // axis.
            Vector3 basePos = m_Pos;
            Vector3 topPos = basePos + (m_Matrix.Up * 5.0f);
            Vector3 p;
            if (GameMath.CheckSphereVsCylinder(pos, radius, basePos, topPos, 15.0f, out p))
            {                
                newpos = p;
                judge  = true;

                // In the late phases, a sphere pushed above the body's top gets an extra 0.25
                // horizontal shove away from the centre line, so it slides off instead of resting
                // there.
                if (m_Mode >= Mode.Death
                && p.Y > topPos.Y)
                {
                    Vector3 discharge = p - topPos;
                    discharge.Y = 0.0f;
                    discharge.Normalize();
                    newpos += discharge * 0.25f;
                }
                


            }

            if (m_LegExist == true)
            {
                int i;
                for (i = 0; i < 4; i++)
                {
                    if (m_LegScale[i] > 0.0f)
                    {
                        // Segment length is scaled by the grow factor, so a half-grown leg blocks
                        // only the grown part nearest its hip.
                        Vector3 spd = m_LegPos[i] - m_RootPos[i];
                        spd *= m_LegScale[i];
                        Vector3 p1;
                        // The radius is padded by 1. Only the horizontal part of the correction is
                        // kept, so the legs push sideways but never lift or sink the sphere.
                        if (GameMath.CheckSphereVsLine(newpos, radius + 1.0f, m_RootPos[i], m_RootPos[i] + spd, out p1))
                        {
                            spd = p1 - newpos;
                            spd.Y = 0.0f;
                            newpos = newpos + spd;
                            judge = true;
                        }
                    }
                    if (m_FootScale[i] > 0.0f)
                    {
                        Vector3 spd = m_FootPos[i] - m_LegPos[i];
                        spd *= m_FootScale[i];
                        Vector3 p1;
                        if (GameMath.CheckSphereVsLine(newpos, radius + 1.0f, m_LegPos[i], m_LegPos[i] + spd, out p1))
                        {
                            spd = p1 - newpos;
                            spd.Y = 0.0f;
                            newpos = newpos + spd;
                            judge = true;
                        }
                    }
                }
            }

            // The child is tested as a vertical column on the XZ plane with radius + 2.5, and only
            // while it has life left.
            if (m_Target[1].m_Active == true 
            && m_Target[1].m_Life > 0
            && GameMath.CheckSphereVsSphereXZ(newpos, m_Target[1].m_Pos, radius + 2.5f, out newpos))
            {
                judge = true;
            }

            for (int i = 0; i < m_Bomb.Length; i++)
            {
                if (m_Bomb[i] != null)
                {
                    // Each bomb's body is taken as the average of its four control points and
                    // pushed against on the XZ plane with radius + 2.
                    RigidBody.ControlPoint[] cp = m_Bomb[i].GetControlPoint();
                    Vector3 center = (cp[0].Pos + cp[1].Pos + cp[2].Pos + cp[3].Pos) / 4.0f;
                    if (GameMath.CheckSphereVsSphereXZ(newpos, center, radius + 2.0f, out newpos))
                    {
                        judge = true;
                    }
                }
            }

            return judge;

        }

        /// <summary>
        /// Tests a shot segment from pos0 to pos1, thickened by radius, against the boss. The
        /// return value says whether anything was hit and hitpos says where. Only core or child
        /// hits apply dmg; shell hits just stop the shot.
        /// </summary>
        public override bool CheckDamage(Vector3 pos0, Vector3 pos1, float radius, int dmg, out Vector3 hitpos)
        {
            if (m_Exist == false)
            {
                hitpos = pos0;
                return false;
            }

            bool judge = false;
            Matrix matrix;

            // While the barrier switch is on, a cone raised 1 unit absorbs the shot outright. It
            // returns true with no damage, before the shell or cores are tested.
            if (m_Barrier)
            {
                matrix = m_Matrix;
                matrix.Translation += matrix.Up * 1.0f;
                if (GameMath.CheckLineVsCorn(pos0, pos1, matrix, 10.0f, 4.0f, out hitpos))
                {
                    return true;
                }
            }

            // The shell is two cones: this one and a copy turned over by PI about its local X
            // axis. A shell hit pulls pos1 back to the hit point, so the core and child tests
            // below see only the part of the shot in front of the shell.
            if (GameMath.CheckLineVsCorn(pos0, pos1, m_Matrix, 15.0f, 3.0f, out hitpos))
            {
                pos1 = hitpos;
                judge = true;
            }
            
            Matrix mtx = Matrix.CreateRotationX(GameMath.PI);
            mtx *= m_Matrix;
            if (GameMath.CheckLineVsCorn(pos0, pos1, mtx, 15.0f, 3.0f, out hitpos))
            {
                pos1 = hitpos;
                judge = true;
            }

            // Core hit: apply damage, call SetHit on the current player, emit sparks and stop. The
            // core is checked before the child, so a shot crossing both hurts only the core.
            if (m_Target[0].m_Active == true 
            &&  m_Target[0].m_Life > 0
            &&  GameMath.CheckLineVsSphere(pos0, pos1, m_Target[0].m_Pos, m_Target[0].m_Radius + radius, out hitpos))
            {
                m_Target[0].Damage(dmg);
                Battle.GetCurrentPlayer().SetHit();
                EmitParticleCoreHit(hitpos);
                return true;
            }

            if (m_Target[1].m_Active == true 
            &&  m_Target[1].m_Life > 0
            && GameMath.CheckLineVsSphere(pos0, pos1, m_Target[1].m_Pos, m_Target[1].m_Radius + radius, out hitpos))
            {
                m_Target[1].Damage(dmg);
                // Marking the child as gone is what UpdateRollAttack2 watches for before restoring
                // the main core.
                if (m_Target[1].m_Life <= 0)
                {
                    m_Target[1].m_Exist = false;
                }
                Battle.GetCurrentPlayer().SetHit();
                EmitParticleCoreHit(hitpos);
                return true;
            }
            // With no target hit, hitpos is the clipped shell point if the shell was hit,
            // otherwise the original end of the segment.
            hitpos = pos1;
            return judge;

        }


        /// <summary>
        /// Builds the world matrix. The spin about the local up axis is applied first (row-vector
        /// order puts it on the left), then yaw and pitch, then m_Pos as translation. Code that
        /// moves the body must call this before reading m_Matrix.
        /// </summary>
        private void CalcMatrix()
        {
            m_Matrix = Matrix.CreateFromYawPitchRoll(m_Dir, m_Pitch, 0.0f);
            Matrix mtx = Matrix.CreateRotationY(m_Rotation);
            m_Matrix = mtx * m_Matrix;

            m_Matrix.Translation = m_Pos;

        }


        private void UpdateIntro()
        {
            m_Rotation = GameMath.RoundAngle(m_Rotation + m_RotationSpeed);

            // Once the radius reaches zero, the boss snaps to the hover point above the origin and
            // runs a fixed timeline. It holds for 60 frames, then raises pitch 0.025 per frame up
            // to PI/2 (about 63 frames, done near frame 123), and hands over to Wait after frame
            // 150.
            if (m_IntroRadius <= 0.0f)
            {
                m_IntroRadius = 0.0f;
                m_Pos.X       = 0.0f;
                m_Pos.Y       = m_WaitHeight;
                m_Pos.Z       = 0.0f;

                m_ModeTimer++;
                if (m_ModeTimer > 60)
                {
                    if (m_Pitch < GameMath.PI * +0.5f)
                    {
                        m_Pitch += 0.025f;
                    }
                    else
                    {
                        m_Pitch = GameMath.PI * +0.5f;
                    }

                    if (m_ModeTimer > 150)
                    {

                        // Entering Wait arms the main core with full life and clears the base
                        // class m_Intro flag.
                        m_Mode            = Mode.Wait;
                        m_ModeTimer       = 0;
                        m_Target[0].m_Exist  = true;
                        m_Target[0].m_Active = true;
                        m_Target[0].m_Life    = m_MainCoreLife;
                        m_Target[0].m_LifeMax = m_MainCoreLife;
                        m_EmitParticle    = false;
                        m_Pitch           = GameMath.PI * +0.5f;
                        m_Intro           = false;
                    }
                }                
            }
            else
            {
                // On the spiral, height falls from 28 to 18 with the radius. The angle step 4 / (r
                // + 10) grows as the radius shrinks, from about 0.036 rad at r = 100 to 0.4 rad
                // near r = 0. Shrinking 0.5 per frame, the radius reaches 0 after 200 frames.
                m_Pos.X = (float)Math.Cos(m_IntroDir) * m_IntroRadius;
                m_Pos.Y = 18.0f + m_IntroRadius * 0.1f;
                m_Pos.Z = (float)Math.Sin(m_IntroDir) * m_IntroRadius;
                m_IntroDir    += 4.0f / (m_IntroRadius + 10.0f);
                m_IntroRadius -= 0.5f;
                m_IntroTimer++;
                if (m_IntroTimer == 15)
                {
                    GameSound.Play("bs1_intro");
                }
            }
        }


        private void UpdateWait()
        {
            // Core glare fades up toward full while the core is exposed, and the spin eases toward
            // a slow 0.03.
            m_CoreBright += (1.0f - m_CoreBright) * 0.05f;

            m_RotationSpeed += (0.03f - m_RotationSpeed) * 0.05f;
            m_Rotation = GameMath.RoundAngle(m_Rotation + m_RotationSpeed);

            // Turns toward the player on the ground plane by at most 0.015 rad per frame. The turn
            // is skipped when the player is within 1 unit horizontally.
            Vector3 targetDir = Battle.GetCurrentPlayer().GetPos() - m_Pos;
            targetDir.Y = 0.0f;
            if (targetDir.Length() > 1.0f)
            {
                float dir = (float)Math.Atan2(targetDir.X, targetDir.Z);
                m_Dir = GameMath.CloseAngle(m_Dir, dir, 0.015f);
            }

            if (m_Target[0].m_Life > 0)
            {
                m_ModeTimer++;
                // Hard mode adds ring volleys only after the first core break, because the counter
                // starts equal to the Params count. The interval is 15 * (times + 1) frames, e.g.
                // 45 frames when 2 revives remain, so volleys come faster as revives run out.
                if (Battle.m_Difficulty == Battle.EnumDifficulty.Hard
                &&  m_CoreReviveTimes < Params.m_Boss1ReviveCount)
                {
                    int interval = m_CoreReviveTimes * 15 + 15;
                    if (m_ModeTimer % interval == 0)
                    {
                        ExtraAttack();
                    }
                }
                // Exposure time is over: the core is hidden from damage, the barrier goes up and
                // the spin attack starts.
                if (m_ModeTimer > Params.m_Boss1WaitTime)
                {
                    m_Target[0].m_Active = false;
                    m_Mode              = Mode.RollAttack;
                    m_ModeTimer         = 0;
                    m_EmitParticle      = true;
                    m_Barrier           = true;
                }
            }
            else
            {
                // Core broken. The counter is decremented first, so with a Params count of N the
                // core must break N times. The first N - 1 breaks lead to the child phase and the
                // last to Death; a count of 1 goes straight to Death.
                EmitParticleCoreDead(m_Target[0].m_Pos);
                m_CoreReviveTimes--;
                if (m_CoreReviveTimes > 0)
                {
                    // The core stays at 0 life and inactive; UpdateRollAttack2 refills it when the
                    // child dies.
                    m_Target[0].m_Active = false;
                    m_Mode              = Mode.RollAttack2;
                    m_ModeTimer         = 0;
                    m_Barrier           = true;
                }
                else
                {
                    // Final break: the core is removed and the fall starts from rest.
                    m_CoreBright        = 0.0f;
                    m_Target[0].m_Exist  = false;
                    m_Target[0].m_Active = false;
                    m_Mode              = Mode.Death;
                    m_ModeTimer         = 0;
                    m_DeathDownSpeed    = 0.0f;
                    m_Downed            = false;
                }
            }
        }

        private void UpdateRollAttack()
        {
            // During the spin the glare dims toward half and the spin speeds up toward 0.1.
            m_CoreBright += (0.5f - m_CoreBright) * 0.05f;

            m_RotationSpeed += (0.1f - m_RotationSpeed) * 0.05f;
            m_Rotation = GameMath.RoundAngle(m_Rotation + m_RotationSpeed);
            m_ModeTimer++;
            int span;
            if (Battle.m_Difficulty == Battle.EnumDifficulty.Normal)
            {
                // On Normal there is one shot every 5 frames for 240 frames, 48 shots in all.
                // Otherwise (below) there is one every 2 frames for 120 frames, 60 shots, with a
                // higher bullet parameter and sideways scatter.
                if (m_ModeTimer % 5 == 0)
                {
                    Matrix rot = Matrix.CreateRotationY(Game1.GetRandom(0.0f, GameMath.PI * 2.0f));
                    rot *= m_Matrix;
                    // The muzzle is a random point on a disc of radius 7, centred 5 units along
                    // the body's up axis.
                    Vector3 pos = rot.Translation + rot.Up * 5.0f + rot.Right * Game1.GetRandom(0.0f, 7.0f);
                    Vector3 spd = new Vector3();
                    // Aim mixes a fixed downward pull of m_WaitHeight with the body's up axis
                    // weighted 10 + 0.2 * timer, then normalizes. At frame 100, for example, the
                    // up weight is 30 against 18 down, so the direction shifts as the attack goes
                    // on.
                    spd.Y = -m_WaitHeight;
                    spd += m_Matrix.Up * (10.0f + (float)m_ModeTimer * 0.2f);
                    spd.Normalize();
                    EmitParticleAttack(pos);
                    BulletManager.Fire(BulletManager.BulletType.BossAttack00, -1, pos, spd, 1.0f, -1);
                    GameSound.Play("bs1_attack_fire", pos);
                }
                span = 240;
            }
            else
            {
                if (m_ModeTimer % 2 == 0)
                {
                    Matrix rot = Matrix.CreateRotationY(Game1.GetRandom(0.0f, GameMath.PI * 2.0f));
                    rot *= m_Matrix;
                    Vector3 pos = rot.Translation + rot.Up * 5.0f + rot.Right * Game1.GetRandom(0.0f, 7.0f);
                    Vector3 spd = new Vector3();
                    spd.Y = -m_WaitHeight;
                    spd += m_Matrix.Up * (10.0f + (float)m_ModeTimer * 0.4f) + m_Matrix.Left * Game1.GetRandom(-5.0f, 5.0f) + m_Matrix.Backward * Game1.GetRandom(-5.0f, 5.0f);
                    spd.Normalize();
                    EmitParticleAttack(pos);
                    BulletManager.Fire(BulletManager.BulletType.BossAttack00, -1, pos, spd, 1.5f, -1);
                    GameSound.Play("bs1_attack_fire", pos);
                }
                span = 120;
            }
            
            // Attack over: the core is exposed again and the barrier and exhaust turn off.
            if (m_ModeTimer > span)
            {
                m_Target[0].m_Active   = true;
                m_Mode                = Mode.Wait;
                m_ModeTimer           = 0;
                m_EmitParticle        = false;
                m_Barrier             = false;
            }
        }

        private void UpdateRollAttack2()
        {
            m_CoreBright += (0.5f - m_CoreBright) * 0.05f;

            m_RotationSpeed += (0.01f - m_RotationSpeed) * 0.05f;
            m_Rotation = GameMath.RoundAngle(m_Rotation + m_RotationSpeed);
            m_ModeTimer++;

            // The child spawns once, at frame 45, launched from 5 units along the body's up axis.
            // From frame 46 it is updated every frame.
            if (m_ModeTimer == 45)
            {
                Vector3 pos = m_Pos + m_Matrix.Up * 5.0f;           
                Vector3 spd = m_Matrix.Up * 0.3f;
                BornChild(pos, spd, m_Dir);
            }
            else if (m_ModeTimer > 45)
            {
                UpdateChild();
                
                // Child dead (flag set in CheckDamage): the core comes back with full life and the
                // cycle returns to Wait.
                if (m_Target[1].m_Exist == false)
                {
                    EmitParticleCoreDead(m_Target[1].m_Pos);
                    m_Target[0].m_Active  = true;
                    m_Target[0].m_Life    = m_MainCoreLife;
                    m_Target[0].m_LifeMax = m_MainCoreLife;
                    m_Mode               = Mode.Wait;
                    m_ModeTimer          = 0;
                    m_EmitParticle       = false;
                    m_Barrier            = false;
                }
            }
        }


        private void UpdateDeath()
        {
            // Pitch drops at a rate that grows by 0.001 per frame. Starting from PI/2, the body
            // reaches pitch 0 after about 56 frames, since 0.001 * n(n+1)/2 reaches about 1.571
            // there.
            m_DeathDownSpeed += 0.001f;
            m_Pitch          -= m_DeathDownSpeed;
            if (m_Pitch < 0.0f)
            {
                m_Pitch = 0.0f;
                // On impact the pitch is clamped and the speed reversed at a quarter of its size,
                // giving a bounce. For example, 0.056 at impact rebounds at 0.014; the growing
                // rate turns it back down, and later bounces shrink the same way.
                m_DeathDownSpeed = -Math.Abs(m_DeathDownSpeed * 0.25f);
                if (m_Downed == false)
                {
                    EmitParticleDown();
                    m_Downed = true;
                }
            }

            Matrix matrix = Matrix.CreateFromYawPitchRoll(m_Dir, m_Pitch, 0.0f);
            // The body pivots around a point 3 units above the origin, with its centre kept 15
            // units along the yaw/pitch forward direction.
            m_Pos = new Vector3(0.0f, 3.0f, 0.0f) + matrix.Forward * 15.0f;

            m_ModeTimer++;

            // After 180 frames the boss switches to Rebirth with legs enabled at zero size. A
            // non-moving FootControl call plants the feet so the IK starts from valid points.
            if (m_ModeTimer > 180)
            {
                m_Mode        = Mode.Rebirth;
                m_ModeTimer   = 0;
                m_Pitch          = 0.0f;
                m_LegExist       = true;

                FootControl(false);
                for (int i = 0; i < 4; i++)
                {
                    m_LegScale[i] = 0.0f;
                    m_FootScale[i] = 0.0f;
                }
                m_WaveAngle  = 0.0f;

                GameSound.Play("bs1_revive", m_Pos);
            }
        }

        private void UpdateRebirth()
        {
            m_ModeTimer++;
            // During frames 1 to 89, upper segments grow 1/32 per frame and reach full size at
            // frame 32. Only then does that leg's lower segment start growing; it is full by frame
            // 63.
            if (m_ModeTimer < 90)
            {
                for (int i = 0; i < 4; i++)
                {
                    m_LegScale[i] += 0.5f / 16.0f;
                    if (m_LegScale[i] >= 1.0f)
                    {
                        m_LegScale[i] = 1.0f;
                        m_FootScale[i] += 0.5f / 16.0f;
                        if (m_FootScale[i] > 1.0f)
                        {
                            m_FootScale[i] = 1.0f;
                        }
                    }
                }
            }
            else if (m_ModeTimer < 180)
            {
                // During frames 90 to 179 the body rises 0.15 per frame, capped at terrain plus
                // m_WalkHeight, and the planted legs are re-solved as it moves.
                float h = Map.GetHeight(m_Pos.X, m_Pos.Z);
                m_Pos.Y += 0.15f;
                if (m_Pos.Y > h + m_WalkHeight)
                {
                    m_Pos.Y = h + m_WalkHeight;
                }

                FootControl(false);
            }
            else
            {
                // On frame 180 only, the second core is armed with its own life, the monoliths
                // rise and a start burst plays. The core keeps sparking until frame 240, when Walk
                // begins.
                if (m_ModeTimer == 180)
                {
                    m_Target[0].m_Exist  = true;
                    m_Target[0].m_Active = true;
                    m_Target[0].m_Life    = m_SecondCoreLife;
                    m_Target[0].m_LifeMax = m_SecondCoreLife;
                    InitMonolith();
                    EmitParticleCoreStart(m_Target[0].m_Pos);
                }
                EmitParticleSecondCore();
                FootControl(false);
                if (m_ModeTimer > 240)
                {
                    m_Mode = Mode.Walk;
                    m_ModeTimer = 0;
                    m_FootTimer = 0.0f;
                    m_FootHeight = 0.0f;

                    Matrix matrix;
                    // The first walk goal is a random point within 30 units of the origin.
                    matrix = Matrix.CreateRotationY(Game1.GetRandom(0.0f, GameMath.PI * 2.0f));
                    m_WalkTarget = new Vector3(0.0f, 0.0f, 0.0f) + matrix.Forward * Game1.GetRandom(0.0f, 30.0f);

                }
            }
        }

        private void UpdateWalk()
        {

            m_WaveAngle = GameMath.RoundAngle(m_WaveAngle + 0.05f);

            // Steers toward m_WalkTarget by 0.003 rad per frame and moves 0.03 per frame along the
            // facing. Height follows the terrain plus m_WalkHeight plus a bob of up to 1 unit.
            float x = m_WalkTarget.X - m_Pos.X;
            float z = m_WalkTarget.Z - m_Pos.Z;
            float dir = (float)Math.Atan2(-x, -z);
            m_Dir = GameMath.CloseAngle(m_Dir, dir, 0.003f);
            Matrix matrix = Matrix.CreateRotationY(m_Dir);
            m_Pos += matrix.Forward * 0.03f;
            m_Pos.Y = Map.GetHeight(m_Pos.X, m_Pos.Z) + m_WalkHeight + (float)Math.Sin(m_WaveAngle);

            Vector3 temp;
            temp = m_WalkTarget - m_Pos;
            temp.Y = 0.0f;
            // Within 0.5 units of the goal horizontally, a new random goal is chosen.
            if (temp.Length() < 0.5f)
            {
                matrix = Matrix.CreateRotationY(Game1.GetRandom(0.0f, GameMath.PI * 2.0f));
                m_WalkTarget = new Vector3(0.0f, 0.0f, 0.0f) + matrix.Forward * Game1.GetRandom(0.0f, 30.0f);
            }

            EmitParticleSecondCore();
            FootControl(true);

            m_ModeTimer++;
            // Once the counter passes the shot time, there is a 50% chance of a bomb plus ring
            // volley. Otherwise the boss throws a monolith, or fires a rolling bullet from the
            // core if none are left. Each choice resets the counter to a random value up to half
            // the shot time, so the next shot comes sooner than a full period.
            if (m_ModeTimer > Params.m_Boss1ShotTime)
            {
                if (Game1.GetRandomInt(0, 100) < 50)
                {
                    temp = Battle.GetCurrentPlayer().GetHitPos();
                    temp -= m_Target[0].m_Pos;
                    temp.Y = 0.0f;
                    float dist = temp.Length();
                    temp.Normalize();
                    // Horizontal throw speed is a random 0.1 to 0.5 of (distance / 25) toward the
                    // player, with a fixed 0.5 upward. At 50 units, for example, it is 0.2 to 1.0.
                    // The bomb gets a random orientation.
                    temp *= Game1.GetRandom(0.1f, 0.5f) * dist / 25.0f;
                    temp.Y = 0.5f;
                    Matrix rot = Matrix.CreateFromYawPitchRoll(Game1.GetRandom(0.0f, GameMath.PI * 2.0f), Game1.GetRandom(0.0f, GameMath.PI * 2.0f), Game1.GetRandom(0.0f, GameMath.PI * 2.0f));
                    rot.Translation = m_Matrix.Translation + m_Matrix.Up * 5.0f;
                    FireBomb(rot, temp);
                    m_ModeTimer = Game1.GetRandomInt(0, Params.m_Boss1ShotTime / 2);
             
                    ExtraAttack();
                }
                else
                {
                    // Throws the first existing monolith straight at the player and removes it
                    // from the orbit.
                    int monoID = GetMonolithIndex();
                    if (monoID != -1)
                    {
                        temp = Battle.GetCurrentPlayer().GetHitPos();
                        temp -= m_Monolith[monoID].m_Matrix.Translation;
                        temp.Normalize();
                        BulletManager.Fire(BulletManager.BulletType.BossAttackMonolith, -1, m_Monolith[monoID].m_Matrix.Translation, temp, 1.25f, -1);
                        m_Monolith[monoID].m_Exist = false;
                        m_ModeTimer = Game1.GetRandomInt(0, Params.m_Boss1ShotTime / 2);
                        GameSound.Play("bs1_attack_fire", m_Monolith[monoID].m_Matrix.Translation);
                    }
                    else
                    {
                        temp = Battle.GetCurrentPlayer().GetHitPos();
                        temp -= m_Target[0].m_Pos;
                        temp.Normalize();
                        EmitParticleAttack(m_Target[0].m_Pos);
                        BulletManager.Fire(BulletManager.BulletType.BossAttackRoll, -1, m_Target[0].m_Pos, temp, 0.4f, -1);
                        m_ModeTimer = Game1.GetRandomInt(0, Params.m_Boss1ShotTime / 2);
                        GameSound.Play("bs1_attack_fire", m_Target[0].m_Pos);
                    }
                }
            }

            // Second core broken: the death sequence starts, the base class m_Alive flag is
            // cleared, and the monoliths and bombs are removed at once.
            if (m_Target[0].m_Life == 0)
            {
                EmitParticleCoreDead(m_Target[0].m_Pos);
                m_Target[0].m_Exist = false;
                m_Mode           = Mode.Death2;
                m_ModeTimer       = 0;
                m_Alive           = false;
                QuitMonolith();
                QuitBomb();
            }
        }


        /// <summary>
        /// Places the four hips, steps the feet and solves the knees. With move false, each foot is
        /// planted 30 units out along its diagonal and both foot arrays are reset there. With move
        /// true, a 100-frame gait runs.
        /// </summary>
        private void FootControl(bool move)
        {
            // This is the phase before the frame's advance; it is used to detect the frame a foot
            // lands.
            float timer = m_FootTimer;
            if (move == true)
            {
                m_FootTimer += 0.01f;
                if (m_FootTimer >= 1.0f) { m_FootTimer -= 1.0f; }

                m_FootHeight += 0.1f;
                if (m_FootHeight > 3.0f) { m_FootHeight = 3.0f; }
            }

            // Refreshes m_Matrix from the current m_Pos and angles so the hips follow this frame's
            // movement.
            CalcMatrix();

            m_RootVec[0] = m_Matrix.Forward + m_Matrix.Right;
            m_RootVec[1] = m_Matrix.Forward + m_Matrix.Left;
            m_RootVec[2] = m_Matrix.Backward + m_Matrix.Right;
            m_RootVec[3] = m_Matrix.Backward + m_Matrix.Left;

            for (int i = 0; i < 4; i++)
            {
                m_RootVec[i].Normalize();
                m_RootPos[i] = m_Pos + m_RootVec[i] * 14.0f;

                // Each leg is offset by a quarter cycle, so the legs step one after another.
                float at = timer + i * 0.25f;
                if (at >= 1.0f) { at -= 1.0f; }
                float ft = m_FootTimer + i * 0.25f;
                if (ft >= 1.0f) { ft -= 1.0f; }

                if (move == false)
                {
                    m_FootPos[i] = m_Pos + m_RootVec[i] * 30.0f;
                    m_FootPos[i].Y = Map.GetHeight(m_FootPos[i].X, m_FootPos[i].Z);
                    m_OldFootPos[i] = m_FootPos[i];
                }
                else
                {
                    // In the first half of a leg's phase, the foot slides from its last planted
                    // point to the spot 30 units out along the hip direction. It is lifted by
                    // sin(2π·ft)·m_FootHeight, which is 0 at both ends and peaks at ft = 0.25.
                    if (ft < 0.5f)
                    {
                        Vector3 p = m_Pos + m_RootVec[i] * 30.0f;
                        p.Y = Map.GetHeight(p.X, p.Z);
                        m_FootPos[i] = m_OldFootPos[i] * (1.0f - ft * 2.0f) + p * ft * 2.0f;

                        float t = ft * GameMath.PI * 2.0f;
                        m_FootPos[i].Y += (float)Math.Sin(t) * m_FootHeight;

                        
                    }
                    else
                    {
                        // In the second half the foot stays on the ground, and that point becomes
                        // the start of the next step.
                        m_FootPos[i].Y = Map.GetHeight(m_FootPos[i].X, m_FootPos[i].Z);
                        
                        m_OldFootPos[i] = m_FootPos[i];
                        // The step sound plays only on the frame the phase crosses 0.5, e.g.
                        // previous 0.49 and current 0.50.
                        if (at < 0.5f)
                        {
                            GameSound.Play("bs1_step", m_FootPos[i]);
                        }
                    }
                }

                Vector3 pos;
                Vector3 turn;
                // A two-segment IK with upper length 26.5, lower length 30 and world up as the
                // bend hint gives the knee point from hip and foot.
                GameMath.CalcIK(m_RootPos[i], 26.5f, 30.0f, m_FootPos[i], new Vector3(0.0f, 1.0f, 0.0f), out pos, out turn);
                m_LegPos[i] = pos;

            }
        }


        private void UpdateDeath2()
        {
            m_ModeTimer++;
            
            // Frames 1 to 59 hold still. Frames 60 to 119 play the death sound and ease the shader
            // values toward 10 and 0.6 by 2% of the gap per frame.
            if (m_ModeTimer < 60)
            {
                return;
            }

            if (m_ModeTimer < 120)
            {
                if (m_ModeTimer == 60)
                {
                    GameSound.Play("bs1_death", m_Pos);
                }
                m_Reflect += (10.0f - m_Reflect) * 0.02f;
                m_Bright  += (0.6f  - m_Bright)  * 0.02f;

                return;
            }

            // From frame 120 a burst, a sound and the stage clear fire once, guarded by m_Exist.
            // Render and the collision tests stop on the same frame.
            if (m_Exist == true)
            {
                m_Exist = false;
                EmitParticleDead();
                GameSound.Play("bs1_death2", m_Pos);
                Battle.SetClear();
            }


        }

        /// <summary>
        /// Emits four particles at pos, each moving at vec plus up to 0.1 random jitter per axis;
        /// the other arguments go straight to GameEffect.EmitParticle.
        /// </summary>
        private void EmitParticleA(Vector3 pos, Vector3 vec)
        {
            for (int i = 0; i < 4; i++)
            {
                GameEffect.EmitParticle(Game1.GetRandomInt(20, 30),
                                        pos,
                                        new Vector3(Game1.GetRandom(-0.1f, 0.1f), Game1.GetRandom(-0.1f, 0.1f), Game1.GetRandom(-0.1f, 0.1f)) + vec,
                                        new Vector3(0.0f, 0.0f, 0.0f),
                                        new Vector3(0.4f, 0.25f, 0.1f),
                                        new Vector3(0.0f, 0.0f, 0.0f),
                                        1500.0f,
                                        512.0f,
                                        true);

            }
        }

        /// <summary>
        /// Eight sparks per call around the current core position; called every frame in late
        /// Rebirth and in Walk.
        /// </summary>
        private void EmitParticleSecondCore()
        {
            for (int i = 0; i < 8; i++)
            {
                GameEffect.EmitParticle(Game1.GetRandomInt(10, 16),
                                        m_Target[0].m_Pos,
                                        new Vector3(Game1.GetRandom(-0.3f, 0.3f), Game1.GetRandom(-0.3f, 0.3f), Game1.GetRandom(-0.3f, 0.3f)),
                                        new Vector3(0.0f, -0.05f, 0.0f),
                                        new Vector3(0.5f, 0.15f, 0.05f),
                                        new Vector3(0.0f, 0.0f, 0.0f),
                                        1024.0f,
                                        128.0f,
                                        true);

            }

        }

        /// <summary>
        /// Sixteen sparks at a hit point, plus the damage sound.
        /// </summary>
        private void EmitParticleCoreHit(Vector3 pos)
        {
            for (int i = 0; i < 16; i++)
            {
                GameEffect.EmitParticle(Game1.GetRandomInt(10, 15),
                                        pos,
                                        new Vector3(Game1.GetRandom(-0.2f, 0.2f), Game1.GetRandom(-0.2f, 0.2f), Game1.GetRandom(-0.2f, 0.2f)),
                                        new Vector3(0.0f, -0.05f, 0.0f),
                                        new Vector3(0.7f, 0.05f, 0.05f),
                                        new Vector3(0.0f, 0.0f, 0.0f),
                                        128.0f,
                                        128.0f,
                                        true);
            }

            GameSound.Play("bs1_damage", pos);
        }

        private void EmitParticleCoreStart(Vector3 pos)
        {
            for (int i = 0; i < 24; i++)
            {
                GameEffect.EmitParticle(Game1.GetRandomInt(15, 25),
                                        pos,
                                        new Vector3(Game1.GetRandom(-0.3f, 0.3f), Game1.GetRandom(-0.3f, 0.3f), Game1.GetRandom(-0.3f, 0.3f)),
                                        new Vector3(0.0f, 0.0f, 0.0f),
                                        new Vector3(1.0f, 0.7f, 0.5f),
                                        new Vector3(0.0f, 0.0f, 0.0f),
                                        512.0f,
                                        128.0f,
                                        true);
            }
        }

        /// <summary>
        /// Thirty-two particles biased upward (Y jitter -0.2 to 0.8), plus the break sound.
        /// </summary>
        private void EmitParticleCoreDead(Vector3 pos)
        {
            for (int i = 0; i < 32; i++)
            {
                GameEffect.EmitParticle(Game1.GetRandomInt(25, 35),
                                        pos,
                                        new Vector3(Game1.GetRandom(-0.5f, 0.5f), Game1.GetRandom(-0.2f, 0.8f), Game1.GetRandom(-0.5f, 0.5f)),
                                        new Vector3(0.0f, -0.05f, 0.0f),
                                        new Vector3(1.0f, 0.7f, 0.5f),
                                        new Vector3(0.0f, 0.0f, 0.0f),
                                        512.0f,
                                        128.0f,
                                        true);
            }

            GameSound.Play("bs1_core_break", pos);
        }

        private void EmitParticleAttack(Vector3 pos)
        {
            for (int i = 0; i < 8; i++)
            {
                GameEffect.EmitParticle(Game1.GetRandomInt(6, 8),
                                        pos,
                                        new Vector3(Game1.GetRandom(-0.6f, 0.6f), Game1.GetRandom(-0.6f, 0.6f), Game1.GetRandom(-0.6f, 0.6f)),
                                        new Vector3(0.0f, 0.0f, 0.0f),
                                        new Vector3(1.0f, 1.0f, 0.7f),
                                        new Vector3(0.0f, 0.0f, 0.0f),
                                        256.0f,
                                        128.0f,
                                        true);
            }
        }


        /// <summary>
        /// A ring of 32 dust puffs, one every PI/16 around the body axis so they close a full
        /// circle. They start 13 units out and 3 below the centre and drift outward and up.
        /// </summary>
        private void EmitParticleDown()
        {
            for (int i = 0; i < 32; i++)
            {
                Matrix matrix = Matrix.CreateRotationY(GameMath.PI * (float)i / 16.0f) * m_Matrix;
                Vector3 pos = m_Pos + matrix.Down * 3.0f + matrix.Right * 13.0f;
                Vector3 spd = matrix.Right * 0.2f;
                spd.Y = 0.2f;
                GameEffect.EmitParticle(Game1.GetRandomInt(15, 20),
                                        pos,
                                        spd,
                                        new Vector3(0.0f, 0.0f, 0.0f),
                                        new Vector3(0.1f, 0.09f, 0.07f),
                                        new Vector3(0.0f, 0.0f, 0.0f),
                                        64.0f,
                                        2048.0f,
                                        true);
            }

            GameSound.Play("bs1_down", m_Pos);
        }

        /// <summary>
        /// Final burst: 256 particles spread around the full circle of the body (PI/128 apart),
        /// then 128 along each of the eight leg segments, 1280 in total.
        /// </summary>
        private void EmitParticleDead()
        {
            for (int i = 0; i < 256; i++)
            {
                Matrix matrix = Matrix.CreateRotationY(GameMath.PI * (float)i / 128.0f) * m_Matrix;
                Vector3 pos = m_Pos + matrix.Up * Game1.GetRandom(-3.0f, 3.0f) + matrix.Right * Game1.GetRandom(0.0f, 15.0f);
                GameEffect.EmitParticle(Game1.GetRandomInt(150, 240),
                                        pos,
                                        new Vector3(Game1.GetRandom(-0.8f, 0.8f), Game1.GetRandom(0.0f, 0.8f), Game1.GetRandom(-0.8f, 0.8f)),
                                        new Vector3(0.0f, -0.03f, 0.0f),
                                        new Vector3(2.0f, 2.0f, 2.0f),
                                        new Vector3(2.0f, 2.0f, 2.0f),
                                        512.0f,
                                        64.0f,
                                        false);
            }

            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 128; j++)
                {
                    // r runs from 0 to 127/128, so the points go from the knee toward the hip
                    // without reaching it.
                    float r = (float)j / 128.0f;
                    Vector3 pos = m_RootPos[i] * r + m_LegPos[i] * (1.0f - r);
                    GameEffect.EmitParticle(Game1.GetRandomInt(150, 240),
                                            pos,
                                            new Vector3(Game1.GetRandom(-0.8f, 0.8f), Game1.GetRandom(0.0f, 0.8f), Game1.GetRandom(-0.8f, 0.8f)),
                                            new Vector3(0.0f, -0.03f, 0.0f),
                                            new Vector3(2.0f, 2.0f, 2.0f),
                                            new Vector3(2.0f, 2.0f, 2.0f),
                                            512.0f,
                                            64.0f,
                                            false);
                }
                for (int j = 0; j < 128; j++)
                {
                    float r = (float)j / 128.0f;
                    // Same spread along the lower segment, from the foot toward the knee.
                    Vector3 pos = m_LegPos[i] * r + m_FootPos[i] * (1.0f - r);
                    GameEffect.EmitParticle(Game1.GetRandomInt(150, 240),
                                            pos,
                                            new Vector3(Game1.GetRandom(-0.8f, 0.8f), Game1.GetRandom(0.0f, 0.8f), Game1.GetRandom(-0.8f, 0.8f)),
                                            new Vector3(0.0f, -0.03f, 0.0f),
                                            new Vector3(2.0f, 2.0f, 2.0f),
                                            new Vector3(2.0f, 2.0f, 2.0f),
                                            512.0f,
                                            64.0f,
                                            false);
                }
            }
        }


        private void EmitParticleBombAlert(Vector3 pos)
        {
            for (int i = 0; i < 4; i++)
            {
                GameEffect.EmitParticle(Game1.GetRandomInt(10, 15),
                                        pos,
                                        new Vector3(Game1.GetRandom(-0.3f, 0.3f), Game1.GetRandom(-0.3f, 0.3f), Game1.GetRandom(-0.3f, 0.3f)),
                                        new Vector3(0.0f, 0.0f, 0.0f),
                                        new Vector3(0.5f, 0.35f, 0.25f),
                                        new Vector3(0.0f, 0.0f, 0.0f),
                                        256.0f,
                                        128.0f,
                                        true);
            }
        }

        /// <summary>
        /// Explosion: 64 fast sparks at pos, then 8 slow smoke puffs scattered within 1 unit and
        /// drifting upward.
        /// </summary>
        private void EmitParticleBomb(Vector3 pos)
        {
            for (int i = 0; i < 64; i++)
            {
                GameEffect.EmitParticle(Game1.GetRandomInt(20, 30),
                                        pos,
                                        new Vector3(Game1.GetRandom(-0.5f, 0.5f), Game1.GetRandom(-0.5f, 0.5f), Game1.GetRandom(-0.5f, 0.5f)),
                                        new Vector3(0.0f, -0.01f, 0.0f),
                                        new Vector3(1.0f, 0.7f, 0.4f),
                                        new Vector3(0.5f, 0.35f, 0.2f),
                                        256.0f,
                                        64.0f,
                                        true);
            }

            for (int i = 0; i < 8; i++)
            {
                GameEffect.EmitParticle(Game1.GetRandomInt(80, 100),
                                        pos + new Vector3(Game1.GetRandom(-1.0f, 1.0f), Game1.GetRandom(-1.0f, 1.0f), Game1.GetRandom(-1.0f, 1.0f)),
                                        new Vector3(Game1.GetRandom(-0.02f, 0.02f), Game1.GetRandom(0.02f, 0.04f), Game1.GetRandom(-0.02f, 0.02f)),
                                        new Vector3(0.0f, 0.0f, 0.0f),
                                        new Vector3(0.1f, 0.09f, 0.07f),
                                        new Vector3(0.0f, 0.0f, 0.0f),
                                        512.0f,
                                        1024.0f,
                                        true);
            }
        }


        /// <summary>
        /// Starts the child at pos with launch speed spd and facing dir. It arms m_Target[1] with
        /// full child life 2 units above, sets the first shot delay (120 to 180 frames on Normal,
        /// 60 to 90 otherwise) and places the feet.
        /// </summary>
        private void BornChild(Vector3 pos, Vector3 spd, float dir)
        {
            m_ChildPos       = pos;
            m_ChildSpeed     = spd;
            m_ChildDir       = dir;
            m_ChildFallSpeed = 0.02f;
            m_ChildGround    = false;
            
            m_Target[1].m_Exist  = true;
            m_Target[1].m_Active = true;
            m_Target[1].m_Life    = m_ChildLife;
            m_Target[1].m_LifeMax = m_ChildLife;
            m_Target[1].m_Pos = pos + new Vector3(0.0f, 2.0f, 0.0f);

            if (Battle.m_Difficulty == Battle.EnumDifficulty.Normal)
            {
                m_ChildShotTimer = Game1.GetRandomInt(120, 180);
            }
            else
            {
                m_ChildShotTimer = Game1.GetRandomInt(60, 90);
            }

            SetChildFootPos();

            EmitParticleCoreStart(pos);
            GameSound.Play("bs1_born", pos);
        }

        private void UpdateChild()
        {
            if (m_ChildGround == true)
            {
                // On the ground the child turns toward the player by 0.01 rad per frame, moves
                // 0.07 per frame and keeps to the terrain.
                float x = Battle.GetCurrentPlayer().GetHitPos().X - m_ChildPos.X;
                float z = Battle.GetCurrentPlayer().GetHitPos().Z - m_ChildPos.Z;
                float dir = (float)Math.Atan2(-x, -z);
                m_ChildDir = GameMath.CloseAngle(m_ChildDir, dir, 0.01f);
                Matrix matrix = Matrix.CreateRotationY(m_ChildDir);
                m_ChildPos += matrix.Forward * 0.07f;
                m_ChildPos.Y = Map.GetHeight(m_ChildPos.X, m_ChildPos.Z);

                m_ChildShotTimer--;
                if (m_ChildShotTimer <= 0)
                {
                    matrix = Matrix.CreateRotationY(Game1.GetRandom(0.0f, GameMath.PI * 2.0f));
                    matrix *= m_Matrix;

                    // The shot is fired from 2 units above the child straight at the player. The
                    // next delay is random between half and all of Params.m_Boss1ChildShotTime.
                    Vector3 pos = m_ChildPos;
                    pos.Y += 2.0f;
                    Vector3 spd = Battle.GetCurrentPlayer().GetHitPos() - pos;
                    spd.Normalize();
                    EmitParticleAttack(pos);
                    BulletManager.Fire(BulletManager.BulletType.BossAttack00, -1, pos, spd, 0.65f, -1);
                    m_ChildShotTimer = Game1.GetRandomInt(Params.m_Boss1ChildShotTime / 2, Params.m_Boss1ChildShotTime);

                    GameSound.Play("bs1_attack_fire", pos);


                }
            }
            else
            {
                // In the air, gravity subtracts m_ChildFallSpeed from vertical speed each frame.
                // The child lands when the terrain height reaches it, and then snaps to the
                // ground.
                m_ChildSpeed.Y -= m_ChildFallSpeed;
                m_ChildPos += m_ChildSpeed;
                float h = Map.GetHeight(m_ChildPos.X, m_ChildPos.Z);
                if (h >= m_ChildPos.Y)
                {
                    m_ChildPos.Y = h;
                    m_ChildGround = true;
                }
            }

            SetChildFootPos();

            // The hit sphere follows the child 2 units up, matching where RenderChild draws the
            // body.
            m_Target[1].m_Pos.X = m_ChildPos.X;
            m_Target[1].m_Pos.Y = m_ChildPos.Y + 2.0f;
            m_Target[1].m_Pos.Z = m_ChildPos.Z;

            for (int i = 0; i < 4; i++)
            {
                GameEffect.EmitParticle(Game1.GetRandomInt(5, 8),
                                        m_Target[1].m_Pos,
                                        new Vector3(Game1.GetRandom(-0.2f, 0.2f), Game1.GetRandom(-0.2f, 0.2f), Game1.GetRandom(-0.2f, 0.2f)),
                                        new Vector3(0.0f, 0.0f, 0.0f),
                                        new Vector3(0.5f, 0.35f, 0.25f),
                                        new Vector3(0.0f, 0.0f, 0.0f),
                                        512.0f,
                                        256.0f,
                                        true);
            }
        }

        private void RenderChild()
        {
            // Drawn only while m_Target[1].m_Exist is true, so the child vanishes on the frame
            // CheckDamage kills it.
            if (m_Target[1].m_Exist == true)
            {
                Matrix matrix = Matrix.CreateRotationY(m_ChildDir);
                matrix.Translation = m_ChildPos;
                matrix.M42 += 2.0f;
                DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss00Child, DrawSystem.ShaderPass.Reflect, matrix, (int)Map.GetEnvTexID(), 0, null, null, 2.0f, new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
                DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss00Child, DrawSystem.ShaderPass.Shadow, matrix, 0, 0, null, null, 2.0f, new Vector4(1.0f, 1.0f, 1.0f, 0.0f));

                for (int i = 0; i < m_ChildFootPos.Length; i++)
                {
                    // Leg models are placed by translation only, at the foot points from
                    // SetChildFootPos.
                    Matrix mPos = Matrix.CreateTranslation(m_ChildFootPos[i]);
                    DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss00ChildLeg, DrawSystem.ShaderPass.Reflect, mPos, (int)Map.GetEnvTexID(), 0, null, null, 2.0f, new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
                    DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss00ChildLeg, DrawSystem.ShaderPass.Shadow, mPos, 0, 0, null, null, 2.0f, new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
                }
            }
        }

        /// <summary>
        /// Puts a foot on each diagonal about 2.1 units from the centre (1.5 × √2) and 1 unit
        /// lower, then lifts any foot that ends up below the terrain.
        /// </summary>
        private void SetChildFootPos()
        {
            Matrix matrix = Matrix.CreateRotationY(m_ChildDir);
            m_ChildFootPos[0] = m_ChildPos + (matrix.Forward + matrix.Right) * 1.5f;
            m_ChildFootPos[1] = m_ChildPos + (matrix.Forward + matrix.Left) * 1.5f;
            m_ChildFootPos[2] = m_ChildPos + (matrix.Backward + matrix.Right) * 1.5f;
            m_ChildFootPos[3] = m_ChildPos + (matrix.Backward + matrix.Left) * 1.5f;
            
            for (int i = 0; i < m_ChildFootPos.Length; i++)
            {
                m_ChildFootPos[i].Y -= 1.0f;
                float height = Map.GetHeight(m_ChildFootPos[i].X, m_ChildFootPos[i].Z);
                if (height > m_ChildFootPos[i].Y)
                {
                    m_ChildFootPos[i].Y = height;
                }
            }

        }

        /// <summary>
        /// Asks the map for a placement for each of the eight slots; a slot where Map.GetMonolith
        /// returns false keeps its current state. Active slots rise for 25 to 35 frames and get a
        /// small random per-frame spin.
        /// </summary>
        private void InitMonolith()
        {
            Matrix matrix;
            for (int i = 0; i < m_Monolith.Length; i++)
            {
                if (Map.GetMonolith(out matrix))
                {
                    m_Monolith[i].m_Exist    = true;
                    m_Monolith[i].m_Mode     = 0;
                    m_Monolith[i].m_ModeTimer = Game1.GetRandomInt(25, 35);
                    m_Monolith[i].m_Rotation = Matrix.CreateFromYawPitchRoll(Game1.GetRandom(-0.1f, 0.1f), Game1.GetRandom(-0.1f, 0.1f), Game1.GetRandom(-0.1f, 0.1f));
                    m_Monolith[i].m_Matrix   = matrix;
                }
            }

        }

        private void UpdateMonolith()
        {
            m_MonolithAngle = GameMath.RoundAngle(m_MonolithAngle + 0.05f);

            Vector3 pos;
            for (int i = 0; i < m_Monolith.Length; i++)
            {
                if (m_Monolith[i].m_Exist == true)
                {
                    

                    switch (m_Monolith[i].m_Mode)
                    {
                        // In mode 0 the block rises 0.1 per frame. It switches to orbit on the
                        // frame the countdown (decremented below) is already 0, so a timer of 25
                        // gives 26 frames of rise.
                        case 0:
                            m_Monolith[i].m_Matrix.M42 += 0.1f;
                            if (m_Monolith[i].m_ModeTimer == 0)
                            {
                                m_Monolith[i].m_Mode = 1;
                            }

                            break;

                        case 1:
                            Matrix matrix;
                            // In mode 1 each slot has a place on a ring of radius 10, 5 units
                            // below the body. Places are PI/4 apart, so the eight slots are evenly
                            // spread, and the ring turns with m_MonolithAngle.
                            matrix = Matrix.CreateRotationY(m_MonolithAngle + (float)i * GameMath.PI * 0.25f);
                            pos = m_Pos + matrix.Down * 5.0f + matrix.Right * 10.0f;
                            Vector3 spd = pos - m_Monolith[i].m_Matrix.Translation;
                            // The block moves at most 0.5 per frame; when closer than 0.5 it
                            // covers half the remaining gap, e.g. 0.4 away moves 0.2.
                            if (spd.Length() > 0.5f)
                            {
                                spd.Normalize();
                            }
                            spd *= 0.5f;
                            m_Monolith[i].m_Matrix.Translation += spd;

                            // Pre-multiplying applies the spin about the block's own axes. The
                            // product keeps the translation unchanged because m_Rotation has none.
                            m_Monolith[i].m_Matrix = m_Monolith[i].m_Rotation * m_Monolith[i].m_Matrix;
                            
                            break;


                    }

                    GameEffect.EmitParticle(2,
                                            m_Monolith[i].m_Matrix.Translation,
                                            new Vector3(0.0f, 0.0f, 0.0f),
                                            new Vector3(0.0f, 0.0f, 0.0f),
                                            new Vector3(0.3f, 0.1f, 0.1f),
                                            new Vector3(0.0f, 0.0f, 0.0f),
                                            512.0f + 512.0f,
                                            512.0f,
                                            true);

                    // The countdown stops at 0 and keeps counting in mode 1 only if it was still
                    // positive.
                    if (m_Monolith[i].m_ModeTimer > 0)
                    {
                        m_Monolith[i].m_ModeTimer--;
                    }

                }
            }

        }
        
        private void RenderMonolith()
        {
            for (int i = 0; i < m_Monolith.Length; i++)
            {
                if (m_Monolith[i].m_Exist == true)
                {
                    DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Monolith, DrawSystem.ShaderPass.Reflect, m_Monolith[i].m_Matrix, (int)Map.GetEnvTexID(), 0, null, null, 2.0f, new Vector4(1.5f, 1.0f, 1.0f, 0.0f));
                    DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Monolith, DrawSystem.ShaderPass.Shadow, m_Monolith[i].m_Matrix, 0, 0, null, null, 2.0f);
                }
            }
        }

        private void QuitMonolith()
        {
            for (int i = 0; i < m_Monolith.Length; i++)
            {
                if (m_Monolith[i].m_Exist == true)
                {
                    m_Monolith[i].m_Exist = false;
                }
            }
        }

        /// <summary>
        /// Returns the lowest-index existing monolith, or -1 when none remain, in which case
        /// UpdateWalk falls back to a rolling bullet.
        /// </summary>
        private int GetMonolithIndex()
        {
            for (int i = 0; i < m_Monolith.Length; i++)
            {
                if (m_Monolith[i].m_Exist == true)
                {
                    return i;
                }
            }
            return -1;
        }

        private void InitBomb()
        {
            m_BombTimer = new int[8];
            m_Bomb      = new RigidBody[8];
            for (int i = 0; i < m_BombTimer.Length; i++)
            {
                m_BombTimer[i] = 0;
            }
        }

        /// <summary>
        /// Builds a tetrahedral rigid body: an apex 2 units up and a base triangle of radius 2,
        /// with all six edges linked. It takes the first free slot and sets a fuse of 120 to 240
        /// frames on Normal or 90 to 150 otherwise. If all eight slots are busy, nothing is fired.
        /// </summary>
        private void FireBomb(Matrix mat, Vector3 spd)
        {
            Vector3[] cp = new Vector3[]
            {
                new Vector3(0.0f, 2.0f, 0.0f),
                new Vector3(0.0f, 0.0f, -2.0f),
                new Vector3(1.732f, 0.0f, 1.0f),
                new Vector3(-1.732f, 0.0f, 1.0f)
            };

            RigidBody.Link[] link = new RigidBody.Link[]
            {
                new RigidBody.Link(0, 1, 0.0f),
                new RigidBody.Link(0, 2, 0.0f), 
                new RigidBody.Link(0, 3, 0.0f), 
                new RigidBody.Link(1, 2, 0.0f), 
                new RigidBody.Link(2, 3, 0.0f), 
                new RigidBody.Link(3, 1, 0.0f),
            };

            for (int i = 0; i < m_Bomb.Length; i++)
            {
                if (m_Bomb[i] == null)
                {
                    m_Bomb[i] = new RigidBody();
                    m_Bomb[i].Initialize(cp, link, mat, spd, 0.07f, null, null);
                    if (Battle.m_Difficulty == Battle.EnumDifficulty.Normal)
                    {
                        m_BombTimer[i] = Game1.GetRandomInt(120, 240);
                    }
                    else
                    {
                        m_BombTimer[i] = Game1.GetRandomInt( 90, 150);
                    }

                    return;
                }
            }
        }

        private void UpdateBomb()
        {
            RigidBody.ControlPoint[] cp;
            Vector3 center;
            for (int i = 0; i < m_Bomb.Length; i++)
            {
                if (m_Bomb[i] != null)
                {
                    m_Bomb[i].Update();
                    
                    cp = m_Bomb[i].GetControlPoint();
                    // The centre is the mean of the four control points.
                    center = (cp[0].Pos + cp[1].Pos + cp[2].Pos + cp[3].Pos) * 0.25f;

                    m_BombTimer[i]--;
                    // Fuse out: explosion particles and a zero-speed explosion bullet appear at
                    // the centre, and the slot is freed.
                    if (m_BombTimer[i] <= 0)
                    {
                        EmitParticleBomb(center);
                        BulletManager.Fire(BulletManager.BulletType.BossAttackExplode, -1, center, new Vector3(0.0f, 0.0f, 0.0f), 0.0f, -1);
                        m_Bomb[i] = null;
                        GameSound.Play("bs1_attack_fire", center);
                    }
                    else if (m_BombTimer[i] <= 30)
                    {
                        EmitParticleBombAlert(center);
                        if (m_BombTimer[i] == 30)
                        {
                            GameSound.Play("bs1_pre_bom", center);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Orients each bomb from its simulated points. CreateWorld takes forward before up, so the
        /// model's forward axis runs from control point 1 toward the base triangle's centre and its
        /// up axis from that centre toward the apex. It is drawn at the base centre, not at the
        /// four-point mean used for the explosion.
        /// </summary>
        private void RenderBomb()
        {
            for (int i = 0; i < m_Bomb.Length; i++)
            {
                if (m_Bomb[i] != null)
                {
                    RigidBody.ControlPoint[] cp = m_Bomb[i].GetControlPoint();
                    Vector3 center = (cp[1].Pos + cp[2].Pos + cp[3].Pos) / 3.0f;
                    Vector3 up = center - cp[1].Pos;
                    up.Normalize();
                    Vector3 forward = cp[0].Pos - center;
                    forward.Normalize();
                    Matrix mtx = Matrix.CreateWorld(new Vector3(0.0f, 0.0f, 0.0f), up, forward);
                    mtx.Translation = center;
                    DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss00Bomb, DrawSystem.ShaderPass.Reflect, mtx, (int)Map.GetEnvTexID(), 0, null, null, 1.0f, new Vector4(1.5f, 1.0f, 1.0f, 0.0f));
                    DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Boss00Bomb, DrawSystem.ShaderPass.Shadow, mtx, 0, 0, null, null, 1.0f);
                }
            }
        }

        /// <summary>
        /// Clears every slot without exploding the bombs.
        /// </summary>
        private void QuitBomb()
        {
            for (int i = 0; i < m_Bomb.Length; i++)
            {
                if (m_Bomb[i] != null)
                {
                    m_Bomb[i] = null;
                }
            }
        }

        /// <summary>
        /// Ring volley: four Boss1Extra bullets from the same four rim points as the exhaust, each
        /// moving outward along its axis at 0.5. All four share one random value between 1.25 and
        /// 1.75 for the bullet parameter.
        /// </summary>
        private void ExtraAttack()
        {
            Vector3 pos;
            Vector3 spd;
            float pwr = Game1.GetRandom(1.25f, 1.75f);

            pos = m_Matrix.Translation + m_Matrix.Right * 15.0f;
            spd = m_Matrix.Right * 0.5f;
            BulletManager.Fire(BulletManager.BulletType.Boss1Extra, -1, pos, spd, pwr, -1);
            EmitParticleAttack(pos);

            pos = m_Matrix.Translation + m_Matrix.Left * 15.0f;
            spd = m_Matrix.Left * 0.5f;
            BulletManager.Fire(BulletManager.BulletType.Boss1Extra, -1, pos, spd, pwr, -1);
            EmitParticleAttack(pos);

            pos = m_Matrix.Translation + m_Matrix.Forward * 15.0f;
            spd = m_Matrix.Forward * 0.5f;
            BulletManager.Fire(BulletManager.BulletType.Boss1Extra, -1, pos, spd, pwr, -1);
            EmitParticleAttack(pos);

            pos = m_Matrix.Translation + m_Matrix.Backward * 15.0f;
            spd = m_Matrix.Backward * 0.5f;
            BulletManager.Fire(BulletManager.BulletType.Boss1Extra, -1, pos, spd, pwr, -1);
            EmitParticleAttack(pos);
        }
    }
}
