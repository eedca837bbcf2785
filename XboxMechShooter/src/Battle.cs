/*
 * Runs one battle as a set of static state shared with the rest of the game. Initialize builds the
 * map, players, enemy, HUD and, in versus play, the per-player mine arrays. Update is called once
 * per frame and drives the Mode state machine: Intro, then Main, then GameOverWait or ClearWait,
 * then GameOver or Clear, then End. Render draws everything. Target and damage queries aim at the
 * opposing player in versus modes and at the enemy's target list in single play. In network play
 * every Update ends by sending a position packet, and CheckRecvData reads incoming packets, which
 * start with an int type tag.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using DrawSystem360;

namespace XboxMechShooter
{
    public class Battle
    {
        // バトルの種類
        public enum Stage : int
        {
            /// <summary>
            /// Each stage picks a map. In Single play it also picks the enemy class, the player's
            /// start point and the BGM played by StartMainMode.
            /// </summary>
            Stage1,
            Stage2,
            Stage3,
        }
        public enum BattleType : int
        {
            /// <summary>
            /// Only Single builds one player and an enemy. VSCPU and VSPlayer both build two
            /// players and the mine arrays, and IsVSMode is true for both of them.
            /// </summary>
            Single,
            VSCPU,//AI
            VSPlayer,//通信
        }
        public enum EnumDifficulty : int
        {
            /// <summary>
            /// Passed to Params.SetDefault in Initialize. In versus modes Params.SetVSMode is
            /// applied after it.
            /// </summary>
            Normal,
            Hard,
        }

        // バトルの状態
        public enum Mode
        {
            /// <summary>
            /// During Intro the enemy updates and the players update without game-over handling.
            /// The mode moves to Main once the enemy's IsIntro turns false, or on the first frame
            /// when there is no enemy.
            /// </summary>
            Intro,// 入場
            Main,// メイン
            /// <summary>
            /// GameOverWait and ClearWait are entered only from Main, through SetGameOver or
            /// SetClear. Each moves on to GameOver or Clear once m_ModeTimer passes 60.
            /// </summary>
            GameOverWait,// 待ち
            GameOver,// ゲームオーバー
            ClearWait,// 待ち
            Clear,// クリア
            /// <summary>
            /// Reached after GameOver or Clear has lasted more than 120 frames. From then on
            /// CheckRecvData discards every packet except color packets.
            /// </summary>
            End,
        }

        /***********************************/
        /*  データ  */
        /***********************************/
        public static BattleType m_Type;// バトルの種類
        public static EnumDifficulty m_Difficulty;// 難易度
        public static Stage m_Stage;// 現在のステージ
        public static Mode m_Mode;// 現在のバトルの状態
        /// <summary>
        /// Set to 0 on each mode change and incremented once at the end of each Update, so the 60
        /// and 120 thresholds count Update calls since the change.
        /// </summary>
        public static int m_ModeTimer;// 状態設定してからの時間
        /// <summary>
        /// Set true only on the ClearWait to Clear transition, and reset to false in Initialize.
        /// </summary>
        public static bool m_Cleared;// 失敗でも終了時にクリアならtrue

        /// <summary>
        /// Starts at 0 and goes up by one per Update. It is sent in every position packet so the
        /// receiver can drop packets older than one it has already applied.
        /// </summary>
        public static int m_BattleTimer;// バトルが始まってからの時間
        public static bool m_ItemEnable;

        /// <summary>
        /// Holds one player in Single and two in the versus modes. In versus, index 0 starts south
        /// at z = 40 facing 0, and index 1 starts north at z = -40 facing GameMath.PI.
        /// </summary>
        public static Player[] m_Player;//プレイヤー配列
        /// <summary>
        /// Index of the locally controlled player. The opponent is always (index + 1) % 2, so 0
        /// pairs with 1 and 1 with 0.
        /// </summary>
        public static int m_CurrentPlayerIndex;//
        /// <summary>
        /// Left null in versus modes, which is why every enemy access here is guarded by a null
        /// check.
        /// </summary>
        private static Enemy m_Enemy;
        public static BulletManager m_BulletManager;// 弾管理
        public static HUD m_HUD;// HUD

        /// <summary>
        /// Updated and rendered only while non-null. Render drops the reference after drawing once
        /// IsExist returns false.
        /// </summary>
        public static Hornet m_Hornet;

        /// <summary>
        /// The four mine arrays run in parallel, indexed by player. They are allocated only in
        /// versus modes and are null in Single, where every mine method does nothing. Each player
        /// has at most one mine, since placing a new one overwrites the slot.
        /// </summary>
        public static bool[] m_MineExist;
        /// <summary>
        /// Pulse phase for the local player's mine glow. It resets to 0 on placement and advances
        /// 0.2 per Render.
        /// </summary>
        public static float[] m_MineTimer;
        /// <summary>
        /// Per-player counter raised on each local placement. An explode request fires only when
        /// its id matches, so a request for a mine that has since been replaced does nothing.
        /// </summary>
        public static int[] m_MineID;
        public static Vector3[] m_MinePos;

        /***********************************/
        /*  Local static  */
        /***********************************/
        private struct FireData
        {
            /// <summary>
            /// One pending attack waiting to go out with the next position packet. Exist is cleared
            /// once it is sent, so a second SendFireData before that send replaces the first.
            /// </summary>
            public bool Exist;
            public Vector3 Pos0;
            public Vector3 Pos1;
            public Vector3 Vec;
            public int Type;
            public int Target;
        }
        /// <summary>
        /// Highest remote battle timer applied so far. Initialize sets it to -1 so the first
        /// packet, whose timer is 0 or more, is always accepted.
        /// </summary>
        private static int m_LastRecvTimer;// 最後に受け取ったタイマー
        private static FireData m_FireData;

        /***********************************/
        /*  初期化  */
        /***********************************/
        public static void Initialize(Stage stage, BattleType type, EnumDifficulty diff, int current, int p1col, int p2col, bool itemenable)
        {
            // バトルタイプ指定
            m_Type = type;
            m_Difficulty = diff;

            // エフェクトの初期化
            GameEffect.Initialize();

            // クリアがまだ
            m_Cleared = false;

            // パラメータセットの初期化
            Params.SetDefault(diff);

            // Cleared here and rebuilt only in the versus branch, so Single play leaves all mine
            // arrays null.
            m_MineExist = null;
            m_MineTimer = null;
            m_MineID = null;
            m_MinePos = null;

            // アイテムの有効利ふ
            m_ItemEnable = itemenable;

            // ステージ選択
            m_Stage = stage;

            // エネミー初期化
            m_Enemy = null;

            // 弾管理
            BulletManager.Initialize();

            // Single play builds one player at index 0 plus the stage's enemy. The enemy is
            // initialized before the player is placed.
            if (m_Type == BattleType.Single)// 通常
            {
                m_CurrentPlayerIndex = 0;

                // プレイヤー初期化
                m_Player = new Player[1];
                m_Player[0] = new Player();

                // ステージ初期化
                switch (m_Stage)
                {
                    case Stage.Stage1:
                        {
                            Map.Initialize(Map.MapID.Map01);

                            // エネミー初期化
                            m_Enemy = new EnemySpider();
                            m_Enemy.Initialize();

                            //プレイヤー初期化を実行
                            Matrix temp0 = Matrix.CreateRotationY(GameMath.PI * 0.05f);
                            // Stage 1 start: the rotation's Forward is (-sinθ, 0, -cosθ), so
                            // negating it and scaling by 48 gives (48 sinθ, 0, 48 cosθ). With θ =
                            // 0.05·PI, and GameMath.PI taken as π, that is about (7.5, 0, 47.4),
                            // and the player faces the same angle θ.
                            Vector3 pos = -temp0.Forward * 48.0f;
                            m_Player[0].Initialize(0, pos, GameMath.PI * 0.05f, Player.ControlType.Player, 1);
                        }
                        break;
                    case Stage.Stage2:
                        {
                            Map.Initialize(Map.MapID.Map02);

                            // エネミー初期化
                            m_Enemy = new EnemyCrawler();
                            m_Enemy.Initialize();

                            // Stage 2 uses a fixed start point and a facing value of 6.0 as given.
                            m_Player[0].Initialize(0, new Vector3(-12.0f, 0.0f, 37.0f), 6.0f, Player.ControlType.Player, 1);
                        }
                        break;
                    case Stage.Stage3:
                        {
                            Map.Initialize(Map.MapID.Map03);

                            // エネミー初期化
                            m_Enemy = new EnemyStingray();
                            m_Enemy.Initialize();

                            m_Player[0].Initialize(0, new Vector3(0.0f, 0.0f, 0.0f), 0.0f, Player.ControlType.Player, 1);
                        }
                        break;
                }
            }
            else
            {
                /***********************************/
                /*  VSプレイヤー  */
                /***********************************/
                m_MineExist = new bool[2];
                m_MineExist[0] = false;
                m_MineExist[1] = false;

                m_MineTimer = new float[2];
                m_MineTimer[0] = 0;
                m_MineTimer[1] = 0;

                m_MineID = new int[2];
                m_MineID[0] = 0;
                m_MineID[1] = 0;

                m_MinePos = new Vector3[2];
                m_MinePos[0] = Vector3.Zero;
                m_MinePos[1] = Vector3.Zero;

                // VSモードはダメージ少なめに
                Params.SetVSMode();

                // ステージ初期化
                switch (m_Stage)
                {
                    case Stage.Stage1:
                        Map.Initialize(Map.MapID.Map01);
                        break;
                    case Stage.Stage2:
                        Map.Initialize(Map.MapID.Map02);
                        break;
                    case Stage.Stage3:
                        Map.Initialize(Map.MapID.Map03);
                        break;
                }

                // 先攻設定
                m_CurrentPlayerIndex = current;

                // プレイヤー初期化
                m_Player = new Player[2];
                m_Player[0] = new Player();
                m_Player[1] = new Player();

                if (m_Type == BattleType.VSCPU)
                {
                    // CPU対戦

                    // 自分は南
                    m_Player[0].Initialize(0, new Vector3(0.0f, 0.0f, 40.0f), 0.0f, Player.ControlType.Player, 1 + p1col);
                    // CPUは北
                    m_Player[1].Initialize(1, new Vector3(0.0f, 0.0f, -40.0f), GameMath.PI, Player.ControlType.CPU, 1 + p2col);
                }
                else
                {
                    // Both peers build the same layout, with index 0 south and index 1 north. Each
                    // marks its own slot as Player and the other as Network. Colors always map
                    // p1col to index 0 and p2col to index 1, offset by 1.
                    if (m_CurrentPlayerIndex == 0)
                    {
                        // 自分は南
                        m_Player[0].Initialize(0, new Vector3(0.0f, 0.0f, 40.0f), 0.0f, Player.ControlType.Player, 1 + p1col);
                        // 相手は北
                        m_Player[1].Initialize(1, new Vector3(0.0f, 0.0f, -40.0f), GameMath.PI, Player.ControlType.Network, 1 + p2col);
                    }
                    else
                    {
                        // 相手は南
                        m_Player[0].Initialize(0, new Vector3(0.0f, 0.0f, 40.0f), 0.0f, Player.ControlType.Network, 1 + p1col);
                        // 自分は北
                        m_Player[1].Initialize(1, new Vector3(0.0f, 0.0f, -40.0f), GameMath.PI, Player.ControlType.Player, 1 + p2col);
                    }
                }
            }

            // HUD
            m_HUD = new HUD();
            m_HUD.Initialize();

            // ホーネット
            m_Hornet = null;

            // 現在のモードを設定
            m_Mode = Mode.Intro;
            m_BattleTimer = 0;

            // 攻撃パケット構造体
            m_FireData = new FireData();
            // Cleared so no attack left from a previous battle rides on the first position packet.
            m_FireData.Exist = false;

            // 最初に受け取ったパケットのタイマー
            m_LastRecvTimer = -1;
        }
        public static void Update()
        {
            // punchenable OFF
            m_HUD.SetPunchEnable(false);

            switch (m_Mode)
            {
                case Mode.Intro:
                case Mode.Main:
                case Mode.GameOverWait:
                case Mode.ClearWait:
                    {
                        // エネミー管理
                        if (m_Enemy != null)
                        {
                            m_Enemy.Update();
                        }

                        // Checked after the enemy update, so IsIntro reflects the enemy's state
                        // for this frame.
                        if (m_Mode == Mode.Intro)
                        {
                            // 現在がイントロの場合
                            if (m_Enemy != null)
                            {
                                // 敵がいれば敵のイントロが終わるまで
                                if (!m_Enemy.IsIntro())
                                {
                                    StartMainMode();
                                }
                            }
                            else
                            {
                                // 敵がいなければ普通に始動
                                StartMainMode();
                            }

                            // プレイヤー管理（ゲームオーバーはしない）
                            for (int i = 0; i < m_Player.Length; i++)
                            {
                                m_Player[i].Update(false);
                            }
                        }
                        else
                        {
                            // プレイヤー管理（ゲームオーバーをする）
                            for (int i = 0; i < m_Player.Length; i++)
                            {
                                // Main and both wait modes update players with game-over handling
                                // turned on.
                                m_Player[i].Update(true);
                            }
                        }

                        // ホーネット管理
                        if (m_Hornet != null)
                        {
                            m_Hornet.Update();
                        }

                        // 弾管理
                        BulletManager.Update();

                        // マップ管理
                        Map.Update();

                        // The wait modes let the scene keep running for more than 60 frames before
                        // the result is shown on the HUD.
                        if (m_Mode == Mode.GameOverWait)
                        {
                            // ゲームオーバー待ち
                            if (m_ModeTimer > 60)
                            {
                                // ゲームオーバー
                                m_Mode = Mode.GameOver;
                                m_ModeTimer = 0;

                                // HUDにゲームオーバーを加える
                                m_HUD.SetGameOver();
                            }
                        }
                        else if (m_Mode == Mode.ClearWait)
                        {
                            // クリア待ち
                            if (m_ModeTimer > 60)
                            {
                                // クリア
                                m_Cleared = true;
                                m_Mode = Mode.Clear;
                                m_ModeTimer = 0;

                                // HUDにクリアを加える
                                m_HUD.SetClear();
                            }
                        }
                        else if (IsNetworkMode())
                        {
                            // 通信モード
                            if ((m_Player[0].GetDeadTime() != 0) || (m_Player[1].GetDeadTime() != 0))
                            {
                                // どちらかが0じゃない
                                int dtidx;
                                // Chooses dtidx, the player who counts as the winner. If only one
                                // dead time is non-zero, the winner is the player whose dead time
                                // is 0. If both are non-zero, the larger one wins, so dead times
                                // 30 and 10 give index 0. The local player gets SetClear when it
                                // is dtidx and SetGameOver otherwise. Both act only in Main, so
                                // during Intro this has no effect.
                                if (m_Player[0].GetDeadTime() == 0)
                                {
                                    dtidx = 0;
                                }
                                else if (m_Player[1].GetDeadTime() == 0)
                                {
                                    dtidx = 1;
                                }
                                else if (m_Player[0].GetDeadTime() > m_Player[1].GetDeadTime())
                                {
                                    dtidx = 0;
                                }
                                else
                                {
                                    dtidx = 1;
                                }

                                // クリアかゲームオーバー
                                if (m_CurrentPlayerIndex == dtidx)
                                {
                                    SetClear();
                                }
                                else
                                {
                                    SetGameOver();
                                }
                            }
                        }
                    }
                    break;
                case Mode.GameOver:
                case Mode.Clear:
                    {
                        // The GameOver or Clear screen lasts more than 120 frames before End,
                        // which is what IsEnd reports.
                        if(m_ModeTimer > 120)
                        {
                            m_Mode = Mode.End;
                        }
                    }
                    break;
            }

            // HUD
            m_HUD.Update();

            // ゲームオーバーとクリア中はパーティクルの表示をしない
            if ((m_Mode != Mode.GameOver) && (m_Mode != Mode.Clear) && (m_Mode != Mode.End))
            {
                // パーティクル
                GameEffect.Update();
            }

            // タイマー進める
            m_ModeTimer++;
            m_BattleTimer++;

            // シリアルライズ
            if (m_Type == BattleType.VSPlayer)
            {
                // Only VSPlayer sends. VSCPU runs both players locally and sends nothing.
                SendPlayerPos();
            }
        }
        public static void Render()
        {
            // エネミー描画
            if (m_Enemy != null)
            {
                m_Enemy.Render();
            }

            // プレイヤー描画
            if (m_Player != null)
            {
                for (int i = 0; i < m_Player.Length; i++)
                {
                    m_Player[i].Render();
                }
            }

            // ホーネット描画
            if (m_Hornet != null)
            {
                m_Hornet.Render();
                // The hornet is dropped only after its final render, so it is still drawn on the
                // frame its IsExist turns false.
                if (!m_Hornet.IsExist())
                {
                    m_Hornet = null;
                }
            }

            // 弾管理
            BulletManager.Render();

            // マップ描画
            Map.Render();

            // HUD
            m_HUD.Render();

            // パーティクル
            GameEffect.Render();

            // Mines exist only in versus modes. Only the local player's own mine is drawn, so the
            // opponent's mine stays invisible on this screen.
            if (m_MineExist != null)
            {
                for (int i = 0; i < m_MineExist.Length; i++)
                {
                    if (m_MineExist[i])
                    {
                        Matrix m0 = Matrix.CreateTranslation(m_MinePos[i]);
                        if (i == m_CurrentPlayerIndex)
                        {
                            // 自分のだけ表示
                            m_MineTimer[i] = GameMath.RoundAngle(m_MineTimer[i] + 0.2f);
                            float per = (float)Math.Sin(m_MineTimer[i]) * 0.4f + 0.6f;
                            DrawSystem.DrawModelColor((int)Game1.ModelID.Ball, DrawSystem.ShaderPass.MColor, m0, 0, 0, null, null, 1.0f, new Vector4(1, 1, 1, 0), new Vector3(1, 0.3f, 0.3f) * per);
                        }
                    }
                }
            }
        }
        public static void Quit()
        {
            if (m_Enemy != null)
            {
                m_Enemy.Quit();
                m_Enemy = null;
            }
            // m_Player and m_HUD are used without null checks, so Quit must follow Initialize and
            // must run only once per battle.
            for (int i = 0; i < m_Player.Length; i++)
            {
                m_Player[i].Quit();
            }
            m_Player = null;
            if (m_Hornet != null)
            {
                m_Hornet.Quit();
                m_Hornet = null;
            }
            BulletManager.Quit();
            Map.Quit();
            m_HUD.Quit();

            // エフェクトの終了
            GameEffect.Initialize();

            m_MineExist = null;
            m_MineTimer = null;
            m_MinePos = null;
        }

        public static void SetGameOver()
        {
            // Acts only from Main, so the first outcome wins. A later SetClear, or a repeated
            // call, is ignored once the mode has left Main.
            if (m_Mode == Mode.Main)
            {
                m_Mode = Mode.GameOverWait;
                m_ModeTimer = 0;
                GameSound.FadeBGM();
            }
        }
        public static void SetClear()
        {
            // Same guard as SetGameOver. Both also fade the BGM, which StartMainMode started.
            if (m_Mode == Mode.Main)
            {
                m_Mode = Mode.ClearWait;
                m_ModeTimer = 0;
                GameSound.FadeBGM();
            }
        }
        public static bool IsEnd()
        {
            if (m_Mode == Mode.End)
            {
                return true;
            }
            return false;
        }
        public static bool IsCleared()
        {
            return m_Cleared;
        }
        public static bool IsPauseEnable()
        {
            // Pausing is allowed only in Main, not during the intro, the wait phases or the result
            // screens.
            if (m_Mode == Mode.Main)
            {
                return true;
            }
            return false;
        }
        public static Player GetCurrentPlayer()
        {
            // Valid only after Initialize. In Single the index is always 0.
            return m_Player[m_CurrentPlayerIndex];
        }
        public static Player GetPlayer(int idx)
        {
            return m_Player[idx];
        }
        public static int GetCurrentIndex()
        {
            return m_CurrentPlayerIndex;
        }

        public static bool IsItemEnable()
        {
            return m_ItemEnable;
        }

        private static void StartMainMode()
        {
            // BGM再生
            GameSound.InitBGM();
            // InitBGM runs first, then the stage's track starts. This happens once, on leaving
            // Intro.
            switch (m_Stage)
            {
                case Stage.Stage1:
                    GameSound.Play("Stage1");
                    break;
                case Stage.Stage2:
                    GameSound.Play("Stage2");
                    break;
                case Stage.Stage3:
                    GameSound.Play("Stage3");
                    break;
            }

            // HUD
            m_HUD.SetGo();

            // メインへ
            m_Mode = Mode.Main;
            m_ModeTimer = 0;
        }

        // ターゲット
        public static bool IsTargetExist()
        {
            // Versus modes always report a target, namely the opponent. Single play reports true
            // if any entry in the enemy's m_Target array exists.
            if (IsVSMode())
            {
                return true;
            }
            else if (m_Enemy != null)
            {
                for (int i = 0; i < m_Enemy.m_Target.Length; i++)
                {
                    if (m_Enemy.m_Target[i].m_Exist)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public static bool IsTargetActive()
        {
            // Like IsTargetExist, but an entry must also be Active to count.
            if (IsVSMode())
            {
                return true;
            }
            else if (m_Enemy != null)
            {
                for (int i = 0; i < m_Enemy.m_Target.Length; i++)
                {
                    if (m_Enemy.m_Target[i].m_Exist && m_Enemy.m_Target[i].m_Active)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public static bool IsTargetEnable(int idx)
        {
            // Index-based check. Negative indices, or a null result from GetTarget, give false in
            // Single play.
            if (IsVSMode())
            {
                return true;
            }
            else if(m_Enemy != null && idx >= 0)
            {
                Enemy.Target target = m_Enemy.GetTarget(idx);
                if (target != null && target.m_Exist && target.m_Active)
                {
                    return true;
                }
            }
            return false;
        }
        public static int NumActiveTarget()
        {
            // The opponent counts as exactly one active target in versus. In Single the count is
            // the enemy targets that are both existing and active, or 0 with no enemy.
            if (IsVSMode())
            {
                return 1;
            }

            int num = 0;
            if (m_Enemy != null)
            {
                for (int i = 0; i < m_Enemy.m_Target.Length; i++)
                {
                    if (m_Enemy.m_Target[i].m_Exist && m_Enemy.m_Target[i].m_Active)
                    {
                        num++;
                    }
                }
            }
            return num;
        }
        public static bool IsTargetExist(int idx)
        {
            if (IsVSMode())
            {
                return true;
            }
            else if (m_Enemy != null && idx >= 0)
            {
                Enemy.Target target = m_Enemy.GetTarget(idx);
                if (target != null && target.m_Exist)
                {
                    return true;
                }
            }
            return false;
        }
        public static bool GetTargetLife(int idx, out int outlife, out int outmax)
        {
            // In versus, idx indexes m_Player directly, so only 0 and 1 are meaningful. In Single
            // it is an enemy target index. On failure both outputs are 0.
            if (IsVSMode() && idx >= 0)
            {
                outlife = m_Player[idx].GetLife();
                outmax = m_Player[idx].GetLifeMax();
                return true;
            }
            else if (m_Enemy != null && idx >= 0)
            {
                Enemy.Target target = m_Enemy.GetTarget(idx);
                if (target != null)
                {
                    outlife = target.m_Life;
                    outmax = target.m_LifeMax;
                    return true;
                }
            }
            outlife = 0;
            outmax = 0;
            return false;
        }
        public static bool GetTargetPos(int idx, out Vector3 pos)
        {
            if (IsVSMode() && idx >= 0)
            {
                // In versus the target position is the opponent's hit position. On failure pos is
                // Vector3.Zero.
                pos = m_Player[idx].GetHitPos();
                return true;
            }
            else if (m_Enemy != null && idx >= 0)
            {
                Enemy.Target target = m_Enemy.GetTarget(idx);
                if (target != null)
                {
                    pos = target.m_Pos;
                    return true;
                }
            }
            pos = Vector3.Zero;
            return false;
        }
        public static int GetNumTarget()
        {
            // Comes only from the enemy, so it is 0 in versus modes even though NumActiveTarget
            // returns 1 there.
            if (m_Enemy != null)
            {
                return m_Enemy.GetNumTarget();
            }
            return 0;
        }

        // エネミーとのあたり判定チェック
        public static bool CheckEnemyColi(int playeridx, Vector3 checkpos, float radius, out Vector3 newpos)
        {
            // In Single the enemy's body collision uses a fixed radius of 1.0. In versus the other
            // player is tested with a fixed radius of 2.0 on the XZ plane only. With no hit,
            // newpos equals checkpos.
            if (m_Type == BattleType.Single)
            {
                // 一人プレイ
                if (m_Enemy != null)
                {
                    if (m_Enemy.CheckBodyColi(checkpos, 1.0f, out newpos))
                    {
                        return true;
                    }
                }
            }
            else
            {
                // 対戦
                int otheridx = (playeridx + 1) % 2;
                if (GameMath.CheckSphereVsSphereXZ(checkpos, m_Player[otheridx].GetHitPos(), 2.0f, out newpos))
                {
                    return true;
                }
            }

            newpos = checkpos;
            return false;
        }
        public static bool CheckDamage(int playeridx, Vector3 pos0, Vector3 pos1, float radius, int dmg, float blow, out Vector3 hitpos)
        {
            // In versus the opponent is tested first and a hit returns at once. Otherwise control
            // falls through to the enemy, which is null in versus, so the result is false with
            // hitpos set to pos0.
            if (IsVSMode())
            {
                // 対戦
                int otheridx = (playeridx + 1) % 2;
                if (m_Player[otheridx].CheckDamage(pos0, pos1, radius, dmg, blow, out hitpos))
                {
                    return true;
                }
            }

            // エネミーにダメージ判定取る
            if (m_Enemy != null)
            {
                return m_Enemy.CheckDamage(pos0, pos1, radius, dmg, out hitpos);
            }
            else
            {
                hitpos = pos0;
                return false;
            }
        }

        public static bool IsVSMode()
        {
            if (m_Type == BattleType.Single)
            {
                return false;
            }
            return true;
        }
        public static bool IsNetworkMode()
        {
            if (m_Type == BattleType.VSPlayer)
            {
                return true;
            }
            return false;
        }
        public static int GetBattleTimer()
        {
            return m_BattleTimer;
        }
        /// <summary>
        /// Places the local player's mine and replaces any earlier one. It raises the id, so a
        /// player's first mine gets id 1, and returns that id for the caller to send. It returns 0
        /// with no effect in Single play.
        /// </summary>
        public static int SetMine(int playeridx, Vector3 pos)
        {
            if (m_MineExist != null)
            {
                m_MineExist[playeridx] = true;
                m_MineTimer[playeridx] = 0;
                m_MineID[playeridx]++;
                m_MinePos[playeridx] = pos;
                GameSound.Play("right_dash_fire", pos);
                return m_MineID[playeridx];
            }
            return 0;
        }
        /// <summary>
        /// Mirrors a remote placement: it copies the sender's id instead of incrementing and plays
        /// no sound.
        /// </summary>
        public static void SetMineID(int playeridx, int id, Vector3 pos)
        {
            if (m_MineExist != null)
            {
                m_MineExist[playeridx] = true;
                m_MineTimer[playeridx] = 0;
                m_MineID[playeridx] = id;
                m_MinePos[playeridx] = pos;
            }
        }

        /// <summary>
        /// Explodes only when id matches the owner's current mine. It emits 256 particles, plays a
        /// sound, and deals Params.m_MineDamage with blow 0.3 along a short vertical segment of
        /// radius 8. playeridx is passed as the attacker, so the damage goes to the mine owner's
        /// opponent.
        /// </summary>
        public static void ExplodeMine(int playeridx, int id)
        {
            if (m_MineExist != null)
            {
                if (m_MineID[playeridx] == id)
                {
                    //爆発
                    for (int i = 0; i < 256; i++)
                    {
                        // Random yaw over a full turn and pitch from 0 to π/2 give directions from
                        // horizontal up to straight up. Each particle starts up to 2 units out and
                        // moves 0.25 to 0.5 along that direction.
                        Matrix temp0 = Matrix.CreateFromYawPitchRoll(
                            Game1.GetRandom(0.0f, GameMath.PI * 2.0f),
                            Game1.GetRandom(0.0f, GameMath.PI * 0.5f),
                            0.0f
                            );
                        Vector3 pos = m_MinePos[playeridx] + temp0.Forward * Game1.GetRandom(0.0f, 2.0f);
                        GameEffect.EmitParticle(
                            Game1.GetRandomInt(10, 15),
                            pos,
                            temp0.Forward * Game1.GetRandom(0.25f, 0.5f),
                            new Vector3(0.0f, 0.0f, 0.0f),
                            new Vector3(1.0f, 0.4f, 0.2f),
                            new Vector3(0.0f, 0.0f, 0.0f),
                            256.0f,
                            128.0f,
                            true
                            );
                    }
                    // 音
                    GameSound.Play("bs1_bom", m_MinePos[playeridx]);
                    // ダメージ
                    Vector3 hitpos;
                    CheckDamage(
                        playeridx,
                        m_MinePos[playeridx],
                        m_MinePos[playeridx] + new Vector3(0.0f, 0.1f, 0.0f),
                        8.0f,
                        Params.m_MineDamage,
                        0.3f,
                        out hitpos
                        );

                    // Removes the mine from Render and from CheckMine.
                    m_MineExist[playeridx] = false;
                }
            }
        }
        /// <summary>
        /// Tests the given player's position against the opponent's mine and triggers it within 6
        /// units, measured as full 3D distance.
        /// </summary>
        public static void CheckMine(int playeridx, Vector3 pos)
        {
            if (m_MineExist != null)
            {
                int otheridx = (playeridx + 1) % 2;
                if (m_MineExist[otheridx])
                {
                    // 相手の地雷がある
                    if ((m_MinePos[otheridx] - pos).Length() < 6.0f)
                    {
                        // 起爆
                        if (IsNetworkMode())
                        {
                            // The explode packet carries the mine's id. The receiving peer runs
                            // ExplodeMine on its own index, which is the owner of that mine, so
                            // both machines explode the same mine.
                            SendMineData(true, m_MineID[otheridx], Vector3.Zero);
                        }
                        ExplodeMine(otheridx, m_MineID[otheridx]);
                    }
                }
            }
        }
        public static void CheckRecvData()
        {
            // Drains every waiting packet each call, stopping when RecvData returns 0 or less.
            // Each packet gets a fresh 256-byte reader.
            while (true)
            {
                int size;
                PacketReader reader = new PacketReader(256);
                size = GameNet.RecvData(reader);
                if (size <= 0)
                {
                    break;
                }

                // パケットのタイプを取得
                int type = reader.ReadInt32();

                // 終了後は色以外は受け取らない
                if (type != 0)
                {
                    // After End, non-color packets are skipped once their type is read. The rest
                    // of the packet is left unread, which is harmless because the next one uses a
                    // new reader.
                    if (m_Mode == Mode.End)
                    {
                        continue;
                    }
                }

                switch (type)
                {
                    case 0:// 色
                        {
                            int col = reader.ReadInt32();
                            Menu.SetRemotePlayerColor(col);
                        }
                        break;
                    case 1:// 相手のポジション受け取り
                        {
                            RecvPlayerPos(reader);
                        }
                        break;
                    case 2:// アイテムの設置、削除
                        {
                            // インデックス（どの場所に置いたアイテムか？
                            int mpidx = reader.ReadInt32();

                            // アイテムのタイプ
                            int itemtype = reader.ReadInt32();

                            // アイテムの発生時間
                            int itemtimer = reader.ReadInt32();

                            // ユニークな数値アイテムゲット者を識別できる
                            int unique = reader.ReadInt32();

                            // 設置場所
                            Vector3 mppos = reader.ReadVector3();

                            // Item packets do opposite things on the two peers. The one at index 0
                            // deletes the item named by index and unique value, and any other
                            // index places the described item. Field order must match
                            // SendItemData.
                            if (m_CurrentPlayerIndex == 0)
                            {
                                // 自分がアイテムを消す
                                Map.DeleteItem(mpidx, unique);
                            }
                            else
                            {
                                // 相手がアイテムを設置
                                Map.SetItem(
                                    mpidx, 
                                    (Map.ItemID)itemtype, 
                                    itemtimer, 
                                    unique, 
                                    mppos);
                            }
                        }
                        break;
                    case 3:// 地雷
                        {
                            // 爆発するか？
                            bool explode = reader.ReadBoolean();

                            // 地雷のID
                            int id = reader.ReadInt32();

                            // 地雷の位置
                            Vector3 pos = reader.ReadVector3();

                            // An explode packet always refers to the receiver's own mine, since
                            // the sender stepped on it. A placement packet fills the sender's
                            // slot, which is the opponent's index here.
                            if (explode)
                            {
                                // 爆発
                                ExplodeMine(m_CurrentPlayerIndex, id);


                            }
                            else
                            {
                                // 設置
                                int otheridx = (m_CurrentPlayerIndex + 1) % 2;
                                SetMineID(otheridx, id, pos);
                            }
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Color packet: type 0, then the color index, sent without reliability.
        /// </summary>
        public static void SendMyColor(int colidx)
        {
            PacketWriter writer = new PacketWriter();
            writer.Write(0);
            writer.Write(colidx);
            GameNet.SendData(writer, SendDataOptions.None);
        }
        /// <summary>
        /// Only queues the attack. It is sent inside the next position packet at the end of Update,
        /// and a newer call before then replaces it.
        /// </summary>
        public static void SendFireData(
            int type,
            Vector3 pos0, 
            Vector3 pos1,
            Vector3 vec,
            int target
            )
        {
            m_FireData.Exist = true;
            m_FireData.Type = type;
            m_FireData.Pos0 = pos0;
            m_FireData.Pos1 = pos1;
            m_FireData.Vec = vec;
            m_FireData.Target = target;
        }
        /// <summary>
        /// Type 2 layout: slot index, item id, timer, unique value, position. CheckRecvData reads
        /// these in exactly this order, and delivery is reliable and in order.
        /// </summary>
        public static void SendItemData(int idx, int itemid, int time, int uid, Vector3 pos)
        {
            PacketWriter writer = new PacketWriter();
            writer.Write(2);
            writer.Write(idx);
            writer.Write(itemid);
            writer.Write(time);
            writer.Write(uid);
            writer.Write(pos);
            GameNet.SendData(writer, SendDataOptions.ReliableInOrder);
        }
        /// <summary>
        /// Type 3 layout: explode flag, mine id, position. Explode packets send Vector3.Zero
        /// because the receiver uses its stored position.
        /// </summary>
        public static void SendMineData(bool explode, int id, Vector3 pos)
        {
            PacketWriter writer = new PacketWriter();
            writer.Write(3);
            writer.Write(explode);
            writer.Write(id);
            writer.Write(pos);
            GameNet.SendData(writer, SendDataOptions.ReliableInOrder);
        }

        /// <summary>
        /// Type 1 layout: battle timer, position, direction, motion id, motion frame, life, body
        /// rotation, four bytes, fire flag, and an optional fire block. RecvPlayerPos reads in the
        /// same order, so any change must be made on both sides.
        /// </summary>
        private static void SendPlayerPos()
        {
            PacketWriter writer = new PacketWriter();

            writer.Write(1);

            // バトルタイマー
            writer.Write(m_BattleTimer);

            // 情報
            if (m_Player[m_CurrentPlayerIndex].IsDown())
            {
                // 転倒
                writer.Write(m_Player[m_CurrentPlayerIndex].GetRagdollPos());
                writer.Write(m_Player[m_CurrentPlayerIndex].GetDir());

                // ダウンの場合はマイナスで送る
                writer.Write(-1);
            }
            else
            {
                writer.Write(m_Player[m_CurrentPlayerIndex].GetPos());
                writer.Write(m_Player[m_CurrentPlayerIndex].GetDir());
                writer.Write(m_Player[m_CurrentPlayerIndex].GetMotionID());
            }

            writer.Write(m_Player[m_CurrentPlayerIndex].GetMotionFrame());
            // A life of 0 is sent as the negated dead time, and the receiver negates it back. A
            // dead time of 45 goes out as -45 and comes back as SetDeadTime(45).
            if (m_Player[m_CurrentPlayerIndex].GetLife() == 0)
            {
                writer.Write(-m_Player[m_CurrentPlayerIndex].GetDeadTime());
            }
            else
            {
                writer.Write(m_Player[m_CurrentPlayerIndex].GetLife());
            }
            writer.Write(m_Player[m_CurrentPlayerIndex].GetBodyRotate());
            // Casting to byte keeps only the low 8 bits, so these timers must stay within 0 to 255
            // to arrive unchanged.
            byte mottimer = (byte)m_Player[m_CurrentPlayerIndex].GetMotionLerpTimer();
            byte shotimer = (byte)m_Player[m_CurrentPlayerIndex].GetShotTimer();
            byte fisttime = (byte)m_Player[m_CurrentPlayerIndex].GetFistDispTimer();
            byte pwerup;
            // Flag byte: bit 0 means power-up active, bit 1 means damaged since the last packet.
            // Both set gives 0x03. The damaged flag is reset after sending, so each hit is
            // reported once.
            if (m_Player[m_CurrentPlayerIndex].GetPowerUpTimer() > 0)
            {
                pwerup = 0x01;
            }
            else
            {
                pwerup = 0x00;
            }
            if (m_Player[m_CurrentPlayerIndex].IsDamaged())
            {
                pwerup = (byte)(pwerup + 0x02);
                m_Player[m_CurrentPlayerIndex].ResetDamaged();
            }

            writer.Write(mottimer);// モーションの補完カウンタ（開始時点から何％のフレームだけ補完がかかるか？）
            writer.Write(shotimer);// 0が撃った瞬間、255に向かって照準が戻る
            writer.Write(fisttime);
            writer.Write(pwerup);

            // The fire flag is 1 followed by the fire block, or 0 with nothing after it. Exist is
            // cleared so each attack is sent only once.
            if (m_FireData.Exist)
            {
                writer.Write(1);

                writer.Write(m_FireData.Pos0);
                writer.Write(m_FireData.Pos1);
                writer.Write(m_FireData.Vec);
                writer.Write(m_FireData.Type);
                writer.Write(m_FireData.Target);

                m_FireData.Exist = false;
            }
            else
            {
                writer.Write(0);
            }

            // Sent without reliability, so lost or reordered packets are possible. The receiver
            // handles them with its battle timer check.
            GameNet.SendData(writer, SendDataOptions.None);
        }
        /// <summary>
        /// Every field is read even when the packet turns out stale, because the fire block follows
        /// and has to be reached either way.
        /// </summary>
        private static void RecvPlayerPos(PacketReader reader)
        {
            // VSのインデックス
            int otheridx = (m_CurrentPlayerIndex + 1) % 2;

            // battletimer
            int battletimer = reader.ReadInt32();

            // VSPlayer
            Vector3 pos = reader.ReadVector3();
            float dir = reader.ReadSingle();
            int motion = reader.ReadInt32();
            float framepos = reader.ReadSingle();
            int life = reader.ReadInt32();
            float rotate = reader.ReadSingle();
            byte motiontimer = reader.ReadByte();
            byte shottimer = reader.ReadByte();
            byte fistime = reader.ReadByte();
            byte powerup = reader.ReadByte();

            // A timer must be strictly greater to apply, so duplicate or older packets do not move
            // the opponent. Their fire data is still processed below.
            if (m_LastRecvTimer < battletimer)
            {
                m_LastRecvTimer = battletimer;
                if (life > 0)
                {
                    m_Player[otheridx].SetPosData(pos, dir, motion, framepos, life, rotate, motiontimer, shottimer, fistime, powerup);
                }
                else
                {
                    m_Player[otheridx].SetPosData(pos, dir, motion, framepos, 0, rotate, motiontimer, shottimer, fistime, powerup);
                    // A non-positive life means the opponent is down. Life is set to 0 and the
                    // dead time is restored from the negated value.
                    m_Player[otheridx].SetDeadTime(-life);// 値を反転
                }
            }


            // 攻撃データ
            int fire = reader.ReadInt32();
            // The remote attack is replayed on the opponent's slot. Bullet count, the float
            // argument (1.5, 1.0, 0.75 or 0.25) and the sound depend on the type, and Homing and
            // ShotGun are ignored.
            if (fire == 1)
            {
                // type
                Vector3 pos0 = reader.ReadVector3();
                Vector3 pos1 = reader.ReadVector3();
                Vector3 vec = reader.ReadVector3();
                BulletManager.BulletType type = (BulletManager.BulletType)reader.ReadInt32();
                int target = reader.ReadInt32();
                switch (type)
                {
                    case BulletManager.BulletType.Homing:
                    case BulletManager.BulletType.ShotGun:
                        break;
                    case BulletManager.BulletType.Valcan:
                    case BulletManager.BulletType.Valcan2:
                    case BulletManager.BulletType.VSValcanL:
                    case BulletManager.BulletType.VSValcanR:
                    case BulletManager.BulletType.VSValcanL2:
                    case BulletManager.BulletType.VSValcanR2:
                        BulletManager.Fire(type, otheridx, pos0, vec, 1.5f, target);
                        GameSound.Play("right_fire", pos0);
                        break;
                    case BulletManager.BulletType.AntiAirMissile:
                        BulletManager.Fire(type, otheridx, pos0, vec, 1.0f, target);
                        // Two missiles, one from each of pos0 and pos1, with the sound placed at
                        // their midpoint.
                        BulletManager.Fire(type, otheridx, pos1, vec, 1.0f, target);
                        GameSound.Play("phalanx_fire", (pos0 + pos1) * 0.5f);
                        break;
                    case BulletManager.BulletType.AntiSurfaceBom:
                        BulletManager.Fire(type, otheridx, pos0, vec, 1.5f, target);
                        GameSound.Play("right_jump_fire", pos0);
                        break;
                    case BulletManager.BulletType.Bomb:
                        {
                            BulletManager.Fire(type, otheridx, pos0, vec, 0.75f, target);
                            BulletManager.Fire(type, otheridx, pos1, vec, 0.75f, target);
                            GameSound.Play("right_jump_fire", (pos0 + pos1) * 0.5f);
                            // Bombs also fire from both positions and add the opponent's bomb
                            // effect between them.
                            m_Player[otheridx].BombEffect(pos0, pos1);
                        }
                        break;
                    case BulletManager.BulletType.Tomahawk:
                        BulletManager.Fire(type, otheridx, pos0, vec, 0.25f, target);
                        GameSound.Play("right_dash_fire", pos0);
                        m_Player[otheridx].TomahawkEffect(pos0, vec);
                        break;
                }
            }
        }
    }
}
