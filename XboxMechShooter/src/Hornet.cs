/*
 * A drone that launches straight ahead from a given matrix, then flies in legs to hover points
 * near a randomly picked enabled target and fires at it, and finally bursts into particles. Update
 * runs a three-state machine, Start, then alternating Move and Fire, with m_ModeTimer counting
 * frames in the current state and reset on every transition. Initialize must run first. Quit
 * clears m_Exist, after which Update and Render do nothing. CheckTarget and SetTargetPos refresh
 * the target index and hover point at the start of each leg.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DrawSystem360;

namespace XboxMechShooter
{
    /// <summary>
    /// ドローン.
    /// </summary>
    public class Hornet
    {
        bool m_Exist;
        Mode m_Mode;
        /// <summary>
        /// Frames spent in the current mode, reset to 0 whenever the mode changes.
        /// </summary>
        int m_ModeTimer;
        /// <summary>
        /// Fire phases still to run, so the drone makes four Move/Fire legs before Quit.
        /// </summary>
        int m_ActionCount;
        /// <summary>
        /// Index into Battle's targets, or -1 when no enabled target was found.
        /// </summary>
        int m_TargetIndex;
        int m_PlayerIndex;

        Vector3 m_MoveTargetPos;
        /// <summary>
        /// Fallback look-at point for TurnToTarget when the target position is unavailable.
        /// </summary>
        Vector3 m_DmyTargetPos;
        Matrix m_Matrix;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(Matrix mat, int playeridx)
        {
            m_PlayerIndex = playeridx;
            m_Exist = true;
            m_Mode = Mode.Start;
            m_ModeTimer = 0;
            m_ActionCount = 4;
            m_MoveTargetPos = new Vector3(0.0f, 0.0f, 0.0f);
            m_Matrix = mat;

            CheckTarget();
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update()
        {
            if (m_Exist == false) return;

            switch(m_Mode)
            {
                case Mode.Start: UpdateStart(); break;
                case Mode.Move: UpdateMove(); break;
                case Mode.Fire: UpdateFire(); break;
            }

            // Incremented after the mode handler, so a handler that reset the timer to 0 sees 1 on
            // the next frame.
            m_ModeTimer++;

            //排気エフェクト
            GameEffect.EmitParticle(10,
                            m_Matrix.Translation + m_Matrix.Backward * 0.25f, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, 0.0f),
                            new Vector3(3.0f, 3.5f, 1.5f), new Vector3(0.0f, 0.0f, 0.0f), 1.5f * 32.0f, 24.0f, true);
        }

        /// <summary>
        /// 描画
        /// </summary>
        public void Render()
        {
            if (m_Exist == false) return;

            DrawSystem.DrawModel((int)Game1.ModelID.Hornet, DrawSystem.ShaderPass.Reflect, m_Matrix, (int)Map.GetEnvTexID(), 1, null, null, 1.0f, new Vector4(1.6f, 1.0f, 1.0f, 0.0f));

        }

        public bool IsExist() { return m_Exist; }

        /// <summary>
        /// 終了
        /// </summary>
        public void Quit()
        {
            m_Exist = false;

            for (int i = 0; i < 24; i++)
            {
                GameEffect.EmitParticle(Game1.GetRandomInt(15, 30),
                             m_Matrix.Translation,
                             new Vector3(Game1.GetRandom(-0.3f, 0.3f), Game1.GetRandom(-0.3f, 0.3f), Game1.GetRandom(-0.3f, 0.3f)),
                             new Vector3(0.0f, -0.03f, 0.0f),
                             new Vector3(6.0f, 7.0f, 3.0f),
                             new Vector3(0.0f, 0.0f, 0.0f),
                             2.0f * 32.0f, 16.0f, true);
            }

        }

        #region MoveLogic
        void UpdateStart()
        {
            // Start never turns, so the drone flies along its spawn heading. Timer values 0 to 21
            // give 22 steps, about 11 units.
            m_Matrix.Translation += m_Matrix.Forward * 0.5f;

            if (m_ModeTimer > 20)
            {
                m_Mode = Mode.Move;
                m_ModeTimer = 0;
                SetTargetPos();
            }
        }

        void UpdateMove()
        {
            TurnToTarget();

            Vector3 vec = m_MoveTargetPos - m_Matrix.Translation;
            // Snapping once within one 0.3 step keeps the drone from overshooting and jittering
            // around the point.
            if(vec.Length() <= 0.3f)
            {
                m_Matrix.Translation = m_MoveTargetPos;
                m_Mode = Mode.Fire;
                m_ModeTimer = 0;
                return ;
            }
            vec.Normalize();
            m_Matrix.Translation += vec * 0.3f;//移動
        }

        void UpdateFire()
        {
            TurnToTarget();

            // The first frame the handler sees is 1, so shots fall at 5, 10, 15, 20, 25 and 30,
            // six per phase. The phase ends at 31.
            if(m_ModeTimer % 5 == 0)
            {
                // With no target the phase still lasts its full time, but nothing is fired.
                if (m_TargetIndex != -1)
                {
                    BulletManager.Fire(BulletManager.BulletType.Hornet, m_PlayerIndex, m_Matrix.Translation + m_Matrix.Forward * 0.45f,
                        m_Matrix.Forward,
                        5.0f * 0.3f, m_TargetIndex);
                }
            }
            else if(m_ModeTimer > 30)
            {
                m_ActionCount--;
                if(m_ActionCount > 0)
                {
                    m_Mode = Mode.Move;
                    m_ModeTimer = 0;
                    SetTargetPos();
                }
                else
                {
                    Quit();
                }
            }

        }

        /// <summary>
        /// 移動先設定
        /// </summary>
        void SetTargetPos()
        {
            CheckTarget();
            // The default hover point is a random offset above the player. It is kept when the
            // target position cannot be read.
            m_MoveTargetPos = Battle.GetCurrentPlayer().GetPos() + new Vector3(Game1.GetRandom(-5.0f, 5.0f), Game1.GetRandom(3.0f, 8.0f), Game1.GetRandom(-5.0f, 5.0f));

            Vector3 tgpos;
            if (Battle.GetTargetPos(m_TargetIndex, out tgpos) == true)
            {
                Matrix mat = Matrix.CreateRotationY(Game1.GetRandom(-0.5f, 0.5f));
                // Half the target-to-player offset, flattened and turned by up to ±0.5 rad, places
                // the drone between target and player.
                Vector3 vec = (Battle.GetCurrentPlayer().GetPos() - tgpos) * 0.5f;
                vec.Y = 0.0f;
                vec = Vector3.TransformNormal(vec, mat);

                // A minimum of 5 units: a player 4 units from the target gives a length of 2,
                // which is scaled to 5.
                if (vec.Length() < 5.0f)
                {
                    vec.Normalize();
                    vec = vec * 5.0f;
                }

                m_MoveTargetPos = tgpos + vec;
                // The height is absolute, 3 to 8, not relative to the target.
                m_MoveTargetPos.Y = Game1.GetRandom(3.0f, 8.0f);
            }

        }


        #endregion

        #region TargetAndMoveSub
        /// <summary>
        /// ターゲットをチェック
        /// </summary>
        void CheckTarget()
        {
            m_TargetIndex = -1;

            //ターゲット候補から抽出
            int[] Canlist = new int[16];
            int canNum = 0;
            for (int i = 0; i < Battle.GetNumTarget(); i++)
            {
                if (Battle.IsTargetEnable(i) == true)
                {
                    Canlist[canNum] = i;
                    canNum++;
                }
            }

            if (canNum > 0)
            {
                // Picks a random entry among the enabled targets collected above.
                m_TargetIndex = Canlist[Game1.GetRandomInt(0, canNum)];
            }

            m_DmyTargetPos = new Vector3(0.0f, 0.0f, 0.0f);

        }

        /// <summary>
        /// ターゲットの方向を向く
        /// </summary>
        void TurnToTarget()
        {
            Vector3 tgpos;
            if (Battle.GetTargetPos(m_TargetIndex, out tgpos) == false)
            {
                tgpos = m_DmyTargetPos;
            }

            Vector3 vec = tgpos - m_Matrix.Translation;

            // Turns the current forward toward the target, with 0.1 as the turn amount, so facing
            // changes gradually each frame.
            Vector3 newforward = GameMath.RotateVector(m_Matrix.Forward, vec, 0.1f);
            Vector3 pos = m_Matrix.Translation;

            // Rebuilds the orientation at the origin, keeping the old Up vector, then restores the
            // saved position.
            m_Matrix = Matrix.CreateWorld(new Vector3(0.0f, 0.0f, 0.0f), newforward, m_Matrix.Up);
            m_Matrix.Translation = pos;
        }

        #endregion

        //モード
        private enum Mode
        {
            Start,
            Move,
            Fire,
        }

    }

}
