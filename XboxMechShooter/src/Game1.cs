/*
 * Sets up a 1280×720 full-screen graphics device and loads every model, texture, bone and motion
 * asset into tables keyed by number. It then runs a per-frame loop that hands control to the
 * input, drawing, menu and sound systems. The enums give each asset its slot: a member's ordinal
 * is the integer passed to DrawSystem or used to index the static bone and motion arrays, so
 * loading code and using code agree only through these enums. Startup runs the constructor, the
 * device-settings callback, Initialize and then LoadContent; after that, each frame is one Update
 * followed by one Draw. Static fields give the rest of the program the device manager, the running
 * instance and a shared random generator.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using ContentExReader360;
using DrawSystem360;

using System.Diagnostics;

namespace XboxMechShooter
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        //ゲーム全てのグラフィック管理
        public static GraphicsDeviceManager graphics;

        //2Dデータ表示用
        private SpriteBatch spriteBatch;

        //ゲーム管理システム登録
        static public Game1 m_Instance = null;

        /// <summary>
        /// Ordinals index m_BoneData, which Initialize sizes with (int)BoneID.Max. That is 1 here,
        /// so Robo00 gets slot 0 and is the only slot.
        /// </summary>
        public enum BoneID
        {
            Robo00,
            /// <summary>
            /// Max is a count sentinel, not an asset, and must stay last. A new bone set added
            /// above it enlarges the array automatically but stays null until LoadContent loads
            /// something into it.
            /// </summary>
            Max,
        }
        /// <summary>
        /// Each member's ordinal is the slot number given to DrawSystem.LoadModel, so Robo00 is
        /// slot 0 and Map01 is slot 5. Inserting or reordering members shifts every later slot.
        /// That stays consistent only because loads and later uses both go through the enum. Unlike
        /// the bone and motion enums, this one has no Max member, so nothing here is sized from it.
        /// </summary>
        public enum ModelID
        {
            Robo00,
            LWeapon00,
            LWeapon01,
            Fist,
            Hornet,
            Map01,
            Map02,
            Map03,
            SkyDome,
            Wall,
            WallWhite,
            Wall2,
            Arrow,
            Monolith,
            Ball,
            Cross,
            Bullet,
            Bullet2,
            Bomb,
            BombS,
            Boss00,
            Boss00Core,
            Boss00Barrier,
            Boss00Bullet,
            Boss00Child,
            Boss00ChildLeg,
            Boss00Leg,
            Boss00Foot,
            Boss00Bomb,
            Boss00Explode,
            Boss02Body,
            Boss02Leg,
            Boss02Leg2,
            Boss02Leg3,
            Boss02Joint,
            Boss02LegCore,
            Boss02Bullet,
            Boss02Core,
            Boss02Attack,
            Boss02Body2,
            Boss02Core2,
            Boss03Body,
            Boss03Wing,
            Boss03Core,
            Boss03Reflect,
            Boss03Battery,
            Boss03BatteryCore,
            Boss03BatteryBarrier,
            ItemTomahawk,
            ItemPhalanx,
            ItemHornet,
            ItemBomb,
            ItemPowerUp,
            ItemMine,
            LogoGo,
            LogoGameOver,
            LogoClear,
            Flat,
            Cylinder,
        }
        /// <summary>
        /// Ordinals index m_MotionData. Max (14) sizes that array, and LoadContent loads one motion
        /// asset into each of slots 0 through 13.
        /// </summary>
        public enum MotionID
        {
            Robo00Default,
            Robo00Run,
            Robo00RunShot,
            Robo00Shot,
            Robo00Jump,
            Robo00Land,
            Robo00Dash,
            Robo00Brake,
            Robo00DashShot,
            Robo00Defense,
            Robo00Attack,
            Robo00Weapon00,
            Robo00Weapon01,
            Robo00Weapon02,
            Max,
        }
        /// <summary>
        /// Ordinals are the slot numbers given to DrawSystem.LoadTexture. Null takes slot 0 and
        /// LoadContent loads nothing into it, so the first loaded texture, Robo00, sits in slot 1.
        /// </summary>
        public enum TextureID
        {
            Null,
            Robo00,
            Robo01,
            Robo02,
            Robo03,
            Sky01,
            Env01,
            Sand,
            Sky02,
            Env02,
            Grass,
            Cray,
            Sky03,
            Env03,
            Noise,
            Noise2,
            WaterMask,
            Circle,
            Bar,
            Boss00Core,
            Boss00Barrier,
            UIWhite16,
            UITarget,
            UITargetLifeW,
            UITargetHit,
            UITargetNG,
            UICtrlJump,
            UICtrlDash,
            UICtrlTarget,
            UICtrlAiming,
            UIButtonA,
            UIButtonB,
            UIButtonX,
            UIButtonY,
            UILStick,
            UIRT,
            UILT,
            UIPlayerLifeW,
            UILBullet,
            UIAdjustSight,
            UIPunch,
            UILWTomahawk,
            UILWPhalanx,
            UILWHornet,
            UILWBomb,
            UILWMine,
            UIGo,
            UIGameOver,
            UIClear,
            UIArrowL,
            UIArrowR,
            UIWin,
            UILose,
            MenuTitle,
            MenuBG,
            Menu0,
            Menu1,
            Menu2,
            Menu3,
            Menu4,
            Menu5,
            Menu6,
            Menu7,
            Menu8,
            Menu9,
            MenuColon,
            MenuHyphen,
            MenuCursorL,
            MenuCursorR,
            MenuNamePlate,
            MenuSingle,
            MenuNetwork,
            MenuHowTo,
            MenuExit,
            MenuClearTime,
            MenuBestTime,
            MenuCreateSession,
            MenuSerchSession,
            MenuSessionType,
            MenuStage,
            MenuPlayerColor,
            MenuItem,
            MenuSessionTypeLan,
            MenuSessionTypeLive,
            MenuColor,
            MenuColorWaku,
            MenuItemOff,
            MenuItemOn,
            MenuHostName,
            MenuVS,
            MenuReady,
            MenuCreating,
            MenuSearching,
            MenuLobbyGuide,
            MenuNetworkError,
            MenuNetworkErrorGuide,
            MenuResumeGame,
            MenuExitGame,
            MenuNotFound,
            MenuJoining,
            MenuPushStart,
            MenuLevel1,
            MenuLevel2,
            MenuLevel3,
            MenuLevelHard,
            MenuLevelCleared,
            MenuLevel1Image,
            MenuLevel2Image,
            MenuLevel3Image,
            MenuControlHelp,
            ResultBG,

        };

        //モデルデータ用配列
        public static BoneData[] m_BoneData;
        /// <summary>
        /// Both static arrays are null until Initialize allocates them, and their entries stay null
        /// until LoadContent fills them. Any code that reads a bone or motion entry earlier gets
        /// null or a NullReferenceException.
        /// </summary>
        public static MotionData[] m_MotionData;

        /// <summary>
        /// Runs before the graphics device exists. It only arranges how the device will be created,
        /// leaving every asset load to LoadContent.
        /// </summary>
        public Game1()
        {
            //ゲーム管理システム登録
            graphics = new GraphicsDeviceManager(this);
            // Every asset name passed to Content.Load below, such as "Model\\robo", resolves
            // relative to this folder.
            Content.RootDirectory = "Content";

            // The handler is attached here, before the device manager builds the device. Attached
            // later, it could not shape the first device, and the back-buffer and presentation
            // settings would not apply to it.
            graphics.PreparingDeviceSettings +=
                new EventHandler<PreparingDeviceSettingsEventArgs>(
                    graphics_PreparingDeviceSettings);

            // Registers the gamer-services component. base.Initialize initializes it, and
            // base.Update updates it each frame along with any other registered components.
            Components.Add(new GamerServicesComponent(this));

            // Draw passes this flag to DrawSystem.Render on every frame. It is a public field, so
            // other code can change it between frames.
            Hide2DLayer = false;
            // Publishes the running instance for code that has no reference to the game. It is
            // assigned once per constructed Game1, so constructing a second one would replace it.
            m_Instance = this;
        }

        /// <summary>
        /// Raised by the device manager while it prepares the device. It fixes the back-buffer
        /// format, size, refresh rate, full-screen mode and presentation interval instead of taking
        /// them from the display.
        /// </summary>
        void graphics_PreparingDeviceSettings(
            object sender,
            PreparingDeviceSettingsEventArgs e)
        {
            // BackBufferの設定をおこないます
            e.GraphicsDeviceInformation.PresentationParameters.BackBufferFormat =
                SurfaceFormat.Bgr32;
            // Height 720 and width 1280 are constant values, giving a 16:9 back buffer of fixed
            // size.
            e.GraphicsDeviceInformation.PresentationParameters.BackBufferHeight =
                720;
            e.GraphicsDeviceInformation.PresentationParameters.BackBufferWidth =
                1280;

            // リフレッシュレートの設定をおこないます
            e.GraphicsDeviceInformation.PresentationParameters.FullScreenRefreshRateInHz =
                60;
            // Full screen at a 60 Hz refresh rate. Together with PresentInterval.Two, each present
            // waits for every second vertical retrace, so at 60 Hz the game shows at most 30
            // frames per second.
            e.GraphicsDeviceInformation.PresentationParameters.IsFullScreen =
                true;

            // バーティカルリトレースの設定をおこないます
            e.GraphicsDeviceInformation.PresentationParameters.PresentationInterval = PresentInterval.Two;

            // With the fixed time step off, the framework calls Update once and then Draw once per
            // frame at whatever rate presentation allows. It does not run extra Updates to catch
            // up to a set interval. The stopwatch readings in Draw depend on this one-to-one
            // pairing.
            this.IsFixedTimeStep = false;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // BoneID.Max is 1 and MotionID.Max is 14, so these arrays start with 1 and 14 null
            // slots. They must be allocated before base.Initialize below, because that call leads
            // into LoadContent, which writes into them.
            m_BoneData = new BoneData[(int)BoneID.Max];
            m_MotionData = new MotionData[(int)MotionID.Max];

            // The shared generator is created here. GetRandom and GetRandomInt throw a
            // NullReferenceException if called before Initialize. The parameterless Random takes a
            // clock-based seed, so each run produces different values.
            m_Random = new Random();
            // m_Watch0 measures the work done in Update and m_Watch1 measures rendering in Draw.
            // Draw reads and resets both.
            m_Watch0 = new Stopwatch();
            m_Watch1 = new Stopwatch();

            //Xbox360入力システム開始
            Input.Initialize();

            // Initializes the registered components and then leads into LoadContent, so the
            // arrays, generator and input set up above are ready before any asset is loaded.
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            //データ表示システム
            DrawSystem.Initialize(graphics, Content);

            DrawSystem.SetColorAdj(1.0f, 1.0f, 1.0f, 1.0f);

            //Modelの読み込み
            DrawSystem.LoadModel((int)ModelID.Map01, Content.Load<Model>("Model\\xna_mechshooter00"));
            // The loads follow a different order from ModelID. That is harmless, because each
            // model goes into the slot named by its enum member, not into the next free slot.
            // Content.Load throws if an asset is missing, which aborts LoadContent and so the
            // start of the game.
            DrawSystem.LoadModel((int)ModelID.Map02, Content.Load<Model>("Model\\xna_mechshooter01"));
            DrawSystem.LoadModel((int)ModelID.Map03, Content.Load<Model>("Model\\xna_mechshooter02"));
            DrawSystem.LoadModel((int)ModelID.Robo00, Content.Load<Model>("Model\\robo"));
            DrawSystem.LoadModel((int)ModelID.LWeapon00, Content.Load<Model>("Model\\lweapon00"));
            DrawSystem.LoadModel((int)ModelID.LWeapon01, Content.Load<Model>("Model\\lweapon01"));
            DrawSystem.LoadModel((int)ModelID.SkyDome, Content.Load<Model>("Model\\skydome"));
            DrawSystem.LoadModel((int)ModelID.Wall, Content.Load<Model>("Model\\wall"));
            DrawSystem.LoadModel((int)ModelID.WallWhite, Content.Load<Model>("Model\\wall_w"));
            DrawSystem.LoadModel((int)ModelID.Wall2, Content.Load<Model>("Model\\wall2"));
            DrawSystem.LoadModel((int)ModelID.Arrow, Content.Load<Model>("Model\\arrow"));
            DrawSystem.LoadModel((int)ModelID.Monolith, Content.Load<Model>("Model\\monolith"));
            DrawSystem.LoadModel((int)ModelID.Ball, Content.Load<Model>("Model\\ball"));
            DrawSystem.LoadModel((int)ModelID.Cross, Content.Load<Model>("Model\\cross"));
            DrawSystem.LoadModel((int)ModelID.Bullet, Content.Load<Model>("Model\\bullet"));
            DrawSystem.LoadModel((int)ModelID.Bullet2, Content.Load<Model>("Model\\bullet2"));
            DrawSystem.LoadModel((int)ModelID.Bomb, Content.Load<Model>("Model\\bomb"));
            DrawSystem.LoadModel((int)ModelID.BombS, Content.Load<Model>("Model\\bomb_s"));
            DrawSystem.LoadModel((int)ModelID.Fist, Content.Load<Model>("Model\\fist"));
            DrawSystem.LoadModel((int)ModelID.Hornet, Content.Load<Model>("Model\\hornet"));
            DrawSystem.LoadModel((int)ModelID.Boss00, Content.Load<Model>("Model\\boss00"));
            DrawSystem.LoadModel((int)ModelID.Boss00Core, Content.Load<Model>("Model\\boss00_core"));
            DrawSystem.LoadModel((int)ModelID.Boss00Barrier, Content.Load<Model>("Model\\boss00_barrier"));
            DrawSystem.LoadModel((int)ModelID.Boss00Bullet, Content.Load<Model>("Model\\boss00_bullet"));
            DrawSystem.LoadModel((int)ModelID.Boss00Child, Content.Load<Model>("Model\\boss00_child"));
            DrawSystem.LoadModel((int)ModelID.Boss00ChildLeg, Content.Load<Model>("Model\\boss00_child_leg"));
            DrawSystem.LoadModel((int)ModelID.Boss00Leg, Content.Load<Model>("Model\\boss00_leg"));
            DrawSystem.LoadModel((int)ModelID.Boss00Foot, Content.Load<Model>("Model\\boss00_foot"));
            DrawSystem.LoadModel((int)ModelID.Boss00Bomb, Content.Load<Model>("Model\\boss00_bomb"));
            DrawSystem.LoadModel((int)ModelID.Boss00Explode, Content.Load<Model>("Model\\boss00_explode"));
            DrawSystem.LoadModel((int)ModelID.Boss02Body, Content.Load<Model>("Model\\boss02_body"));
            DrawSystem.LoadModel((int)ModelID.Boss02Leg, Content.Load<Model>("Model\\boss02_leg"));
            DrawSystem.LoadModel((int)ModelID.Boss02Leg2, Content.Load<Model>("Model\\boss02_leg2"));
            DrawSystem.LoadModel((int)ModelID.Boss02Leg3, Content.Load<Model>("Model\\boss02_leg3"));
            DrawSystem.LoadModel((int)ModelID.Boss02Joint, Content.Load<Model>("Model\\boss02_joint"));
            DrawSystem.LoadModel((int)ModelID.Boss02LegCore, Content.Load<Model>("Model\\boss02_leg_core"));
            DrawSystem.LoadModel((int)ModelID.Boss02Bullet, Content.Load<Model>("Model\\boss02_bullet"));
            DrawSystem.LoadModel((int)ModelID.Boss02Core, Content.Load<Model>("Model\\boss02_core"));
            DrawSystem.LoadModel((int)ModelID.Boss02Attack, Content.Load<Model>("Model\\boss02_attack"));
            DrawSystem.LoadModel((int)ModelID.Boss02Body2, Content.Load<Model>("Model\\boss02_body2"));
            DrawSystem.LoadModel((int)ModelID.Boss02Core2, Content.Load<Model>("Model\\boss02_core2"));
            DrawSystem.LoadModel((int)ModelID.Boss03Body, Content.Load<Model>("Model\\boss03_body"));
            DrawSystem.LoadModel((int)ModelID.Boss03Wing, Content.Load<Model>("Model\\boss03_wing"));
            DrawSystem.LoadModel((int)ModelID.Boss03Core, Content.Load<Model>("Model\\boss03_core"));
            DrawSystem.LoadModel((int)ModelID.Boss03Reflect, Content.Load<Model>("Model\\boss03_reflect"));
            DrawSystem.LoadModel((int)ModelID.Boss03Battery, Content.Load<Model>("Model\\boss03_battery"));
            // Member names and asset names need not match: Boss03BatteryCore reads
            // "boss03_battery_eye" and Boss03BatteryBarrier reads "boss03_battery_bari". Only the
            // enum member ties a slot to its later use.
            DrawSystem.LoadModel((int)ModelID.Boss03BatteryCore, Content.Load<Model>("Model\\boss03_battery_eye"));
            DrawSystem.LoadModel((int)ModelID.Boss03BatteryBarrier, Content.Load<Model>("Model\\boss03_battery_bari"));
            DrawSystem.LoadModel((int)ModelID.ItemTomahawk, Content.Load<Model>("Model\\item_w_t"));
            DrawSystem.LoadModel((int)ModelID.ItemPhalanx, Content.Load<Model>("Model\\item_w_p"));
            DrawSystem.LoadModel((int)ModelID.ItemHornet, Content.Load<Model>("Model\\item_w_h"));
            DrawSystem.LoadModel((int)ModelID.ItemBomb, Content.Load<Model>("Model\\item_w_b"));
            DrawSystem.LoadModel((int)ModelID.ItemPowerUp, Content.Load<Model>("Model\\item_pow"));
            DrawSystem.LoadModel((int)ModelID.ItemMine, Content.Load<Model>("Model\\item_w_m"));
            DrawSystem.LoadModel((int)ModelID.Flat, Content.Load<Model>("Model\\flat"));
            // The Cylinder slot is filled from the asset named "bar".
            DrawSystem.LoadModel((int)ModelID.Cylinder, Content.Load<Model>("Model\\bar"));



            //Textureの読み込み
            DrawSystem.LoadTexture((int)TextureID.Robo00, Content.Load<Texture2D>("Texture\\toon00"));
            // The four Robo textures take slots 1 through 4, after the empty Null slot 0.
            DrawSystem.LoadTexture((int)TextureID.Robo01, Content.Load<Texture2D>("Texture\\toon01"));
            DrawSystem.LoadTexture((int)TextureID.Robo02, Content.Load<Texture2D>("Texture\\toon02"));
            DrawSystem.LoadTexture((int)TextureID.Robo03, Content.Load<Texture2D>("Texture\\toon03"));

            DrawSystem.LoadTexture((int)TextureID.Sky01, Content.Load<Texture2D>("Texture\\sky01"));
            // The scene textures are loaded in groups: a sky, an environment texture named after
            // that sky, then ground textures. The pattern repeats for the 01, 02 and 03 sets.
            DrawSystem.LoadTexture((int)TextureID.Env01, Content.Load<Texture2D>("Texture\\sky01_env_ycrcb"));
            DrawSystem.LoadTexture((int)TextureID.Sand, Content.Load<Texture2D>("Texture\\sand"));

            DrawSystem.LoadTexture((int)TextureID.Boss00Core, Content.Load<Texture2D>("Texture\\core_tex"));
            DrawSystem.LoadTexture((int)TextureID.Boss00Barrier, Content.Load<Texture2D>("Texture\\barrier"));

            DrawSystem.LoadTexture((int)TextureID.Sky02, Content.Load<Texture2D>("Texture\\sky02"));
            DrawSystem.LoadTexture((int)TextureID.Env02, Content.Load<Texture2D>("Texture\\sky02_env_ycrcb"));
            DrawSystem.LoadTexture((int)TextureID.Grass, Content.Load<Texture2D>("Texture\\grass"));
            DrawSystem.LoadTexture((int)TextureID.Cray, Content.Load<Texture2D>("Texture\\cray"));

            DrawSystem.LoadTexture((int)TextureID.Sky03, Content.Load<Texture2D>("Texture\\sky03"));
            DrawSystem.LoadTexture((int)TextureID.Env03, Content.Load<Texture2D>("Texture\\sky03_env_ycrcb"));

            DrawSystem.LoadTexture((int)TextureID.Noise, Content.Load<Texture2D>("Texture\\noise"));
            DrawSystem.LoadTexture((int)TextureID.Noise2, Content.Load<Texture2D>("Texture\\noise2"));

            DrawSystem.LoadTexture((int)TextureID.WaterMask, Content.Load<Texture2D>("Texture\\water_mask"));
            DrawSystem.LoadTexture((int)TextureID.Circle, Content.Load<Texture2D>("Texture\\circle"));
            DrawSystem.LoadTexture((int)TextureID.Bar, Content.Load<Texture2D>("Texture\\bar_tex"));


            // From here the assets come from the "UI" folder under the content root rather than
            // "Texture". They are still stored by TextureID slot, so their call order does not
            // matter.
            DrawSystem.LoadTexture((int)TextureID.UIWhite16, Content.Load<Texture2D>("UI\\white16"));
            DrawSystem.LoadTexture((int)TextureID.UITarget, Content.Load<Texture2D>("UI\\lockon_cursor"));
            DrawSystem.LoadTexture((int)TextureID.UITargetLifeW, Content.Load<Texture2D>("UI\\target_life_w"));
            DrawSystem.LoadTexture((int)TextureID.UITargetHit, Content.Load<Texture2D>("UI\\target_hit"));
            DrawSystem.LoadTexture((int)TextureID.UITargetNG, Content.Load<Texture2D>("UI\\target_ng"));
            DrawSystem.LoadTexture((int)TextureID.UICtrlJump, Content.Load<Texture2D>("UI\\ctrl_jump"));
            DrawSystem.LoadTexture((int)TextureID.UICtrlDash, Content.Load<Texture2D>("UI\\ctrl_dash"));
            DrawSystem.LoadTexture((int)TextureID.UICtrlTarget, Content.Load<Texture2D>("UI\\ctrl_ctarget"));
            DrawSystem.LoadTexture((int)TextureID.UICtrlAiming, Content.Load<Texture2D>("UI\\ctrl_aiming"));
            DrawSystem.LoadTexture((int)TextureID.UIButtonA, Content.Load<Texture2D>("UI\\button_A"));
            DrawSystem.LoadTexture((int)TextureID.UIButtonB, Content.Load<Texture2D>("UI\\button_B"));
            DrawSystem.LoadTexture((int)TextureID.UIButtonX, Content.Load<Texture2D>("UI\\button_X"));
            DrawSystem.LoadTexture((int)TextureID.UIButtonY, Content.Load<Texture2D>("UI\\button_Y"));
            DrawSystem.LoadTexture((int)TextureID.UILStick, Content.Load<Texture2D>("UI\\left_stick"));
            DrawSystem.LoadTexture((int)TextureID.UIRT, Content.Load<Texture2D>("UI\\button_RT"));
            DrawSystem.LoadTexture((int)TextureID.UILT, Content.Load<Texture2D>("UI\\button_lt"));
            DrawSystem.LoadTexture((int)TextureID.UIPlayerLifeW, Content.Load<Texture2D>("UI\\player_life_w"));
            DrawSystem.LoadTexture((int)TextureID.UILBullet, Content.Load<Texture2D>("UI\\num_bullet"));
            DrawSystem.LoadTexture((int)TextureID.UIAdjustSight, Content.Load<Texture2D>("UI\\adjust_sight"));
            DrawSystem.LoadTexture((int)TextureID.UIPunch, Content.Load<Texture2D>("UI\\punch"));
            DrawSystem.LoadTexture((int)TextureID.UILWTomahawk, Content.Load<Texture2D>("UI\\w_name_t"));
            DrawSystem.LoadTexture((int)TextureID.UILWPhalanx, Content.Load<Texture2D>("UI\\w_name_p"));
            DrawSystem.LoadTexture((int)TextureID.UILWHornet, Content.Load<Texture2D>("UI\\w_name_h"));
            DrawSystem.LoadTexture((int)TextureID.UILWBomb, Content.Load<Texture2D>("UI\\w_name_b"));
            DrawSystem.LoadTexture((int)TextureID.UILWMine, Content.Load<Texture2D>("UI\\w_name_m"));
            DrawSystem.LoadTexture((int)TextureID.UIGo, Content.Load<Texture2D>("UI\\go"));
            DrawSystem.LoadTexture((int)TextureID.UIGameOver, Content.Load<Texture2D>("UI\\gameover"));
            DrawSystem.LoadTexture((int)TextureID.UIClear, Content.Load<Texture2D>("UI\\clear"));
            DrawSystem.LoadTexture((int)TextureID.UIWin, Content.Load<Texture2D>("UI\\win"));
            DrawSystem.LoadTexture((int)TextureID.UILose, Content.Load<Texture2D>("UI\\lose"));
            DrawSystem.LoadTexture((int)TextureID.UIArrowL, Content.Load<Texture2D>("UI\\arrow_l"));
            DrawSystem.LoadTexture((int)TextureID.UIArrowR, Content.Load<Texture2D>("UI\\arrow_r"));
            DrawSystem.LoadTexture((int)TextureID.MenuTitle, Content.Load<Texture2D>("UI\\title"));
            DrawSystem.LoadTexture((int)TextureID.MenuBG, Content.Load<Texture2D>("UI\\menu_bg"));
            DrawSystem.LoadTexture((int)TextureID.Menu0, Content.Load<Texture2D>("UI\\menu_0"));
            DrawSystem.LoadTexture((int)TextureID.Menu1, Content.Load<Texture2D>("UI\\menu_1"));
            DrawSystem.LoadTexture((int)TextureID.Menu2, Content.Load<Texture2D>("UI\\menu_2"));
            DrawSystem.LoadTexture((int)TextureID.Menu3, Content.Load<Texture2D>("UI\\menu_3"));
            DrawSystem.LoadTexture((int)TextureID.Menu4, Content.Load<Texture2D>("UI\\menu_4"));
            DrawSystem.LoadTexture((int)TextureID.Menu5, Content.Load<Texture2D>("UI\\menu_5"));
            DrawSystem.LoadTexture((int)TextureID.Menu6, Content.Load<Texture2D>("UI\\menu_6"));
            DrawSystem.LoadTexture((int)TextureID.Menu7, Content.Load<Texture2D>("UI\\menu_7"));
            DrawSystem.LoadTexture((int)TextureID.Menu8, Content.Load<Texture2D>("UI\\menu_8"));
            DrawSystem.LoadTexture((int)TextureID.Menu9, Content.Load<Texture2D>("UI\\menu_9"));
            DrawSystem.LoadTexture((int)TextureID.MenuColon, Content.Load<Texture2D>("UI\\menu_colon"));
            DrawSystem.LoadTexture((int)TextureID.MenuHyphen, Content.Load<Texture2D>("UI\\menu_hyphen"));
            DrawSystem.LoadTexture((int)TextureID.MenuCursorL, Content.Load<Texture2D>("UI\\menu_cursor_l"));
            DrawSystem.LoadTexture((int)TextureID.MenuCursorR, Content.Load<Texture2D>("UI\\menu_cursor_r"));
            DrawSystem.LoadTexture((int)TextureID.MenuNamePlate, Content.Load<Texture2D>("UI\\menu_name_plate"));
            DrawSystem.LoadTexture((int)TextureID.MenuSingle, Content.Load<Texture2D>("UI\\menu_single"));
            DrawSystem.LoadTexture((int)TextureID.MenuNetwork, Content.Load<Texture2D>("UI\\menu_network"));
            DrawSystem.LoadTexture((int)TextureID.MenuHowTo, Content.Load<Texture2D>("UI\\menu_howto"));
            DrawSystem.LoadTexture((int)TextureID.MenuExit, Content.Load<Texture2D>("UI\\menu_exit"));
            DrawSystem.LoadTexture((int)TextureID.MenuClearTime, Content.Load<Texture2D>("UI\\menu_clear_time"));
            DrawSystem.LoadTexture((int)TextureID.MenuBestTime, Content.Load<Texture2D>("UI\\menu_best_time"));
            DrawSystem.LoadTexture((int)TextureID.MenuCreateSession, Content.Load<Texture2D>("UI\\menu_create_session"));
            DrawSystem.LoadTexture((int)TextureID.MenuSerchSession, Content.Load<Texture2D>("UI\\menu_search_session"));
            DrawSystem.LoadTexture((int)TextureID.MenuSessionType, Content.Load<Texture2D>("UI\\menu_session_type"));
            DrawSystem.LoadTexture((int)TextureID.MenuSessionTypeLan, Content.Load<Texture2D>("UI\\menu_session_type_lan"));
            DrawSystem.LoadTexture((int)TextureID.MenuSessionTypeLive, Content.Load<Texture2D>("UI\\menu_session_type_live"));
            DrawSystem.LoadTexture((int)TextureID.MenuStage, Content.Load<Texture2D>("UI\\menu_stage"));
            DrawSystem.LoadTexture((int)TextureID.MenuPlayerColor, Content.Load<Texture2D>("UI\\menu_player_color"));
            DrawSystem.LoadTexture((int)TextureID.MenuColor, Content.Load<Texture2D>("UI\\menu_color"));
            DrawSystem.LoadTexture((int)TextureID.MenuColorWaku, Content.Load<Texture2D>("UI\\menu_color_waku"));
            DrawSystem.LoadTexture((int)TextureID.MenuItem, Content.Load<Texture2D>("UI\\menu_item"));
            DrawSystem.LoadTexture((int)TextureID.MenuItemOff, Content.Load<Texture2D>("UI\\menu_off"));
            DrawSystem.LoadTexture((int)TextureID.MenuItemOn, Content.Load<Texture2D>("UI\\menu_on"));
            DrawSystem.LoadTexture((int)TextureID.MenuHostName, Content.Load<Texture2D>("UI\\menu_host_name"));
            DrawSystem.LoadTexture((int)TextureID.MenuVS, Content.Load<Texture2D>("UI\\menu_vs"));
            DrawSystem.LoadTexture((int)TextureID.MenuReady, Content.Load<Texture2D>("UI\\menu_ready"));
            DrawSystem.LoadTexture((int)TextureID.MenuCreating, Content.Load<Texture2D>("UI\\menu_creating"));
            DrawSystem.LoadTexture((int)TextureID.MenuSearching, Content.Load<Texture2D>("UI\\menu_searching"));
            DrawSystem.LoadTexture((int)TextureID.MenuLobbyGuide, Content.Load<Texture2D>("UI\\menu_lobby_guide"));
            DrawSystem.LoadTexture((int)TextureID.MenuNetworkError, Content.Load<Texture2D>("UI\\menu_network_err"));
            // MenuNetworkErrorGuide reads the asset "menu_ok". As with the models, the slot name
            // and the file name are independent.
            DrawSystem.LoadTexture((int)TextureID.MenuNetworkErrorGuide, Content.Load<Texture2D>("UI\\menu_ok"));
            DrawSystem.LoadTexture((int)TextureID.MenuResumeGame, Content.Load<Texture2D>("UI\\menu_resume_game"));
            DrawSystem.LoadTexture((int)TextureID.MenuExitGame, Content.Load<Texture2D>("UI\\menu_exit_game"));
            DrawSystem.LoadTexture((int)TextureID.MenuNotFound, Content.Load<Texture2D>("UI\\menu_not_found"));
            DrawSystem.LoadTexture((int)TextureID.MenuJoining, Content.Load<Texture2D>("UI\\menu_joining"));
            DrawSystem.LoadTexture((int)TextureID.MenuPushStart, Content.Load<Texture2D>("UI\\menu_push_start"));
            DrawSystem.LoadTexture((int)TextureID.MenuLevel1, Content.Load<Texture2D>("UI\\menu_level1"));
            DrawSystem.LoadTexture((int)TextureID.MenuLevel2, Content.Load<Texture2D>("UI\\menu_level2"));
            DrawSystem.LoadTexture((int)TextureID.MenuLevel3, Content.Load<Texture2D>("UI\\menu_level3"));
            DrawSystem.LoadTexture((int)TextureID.MenuLevelHard, Content.Load<Texture2D>("UI\\menu_level_hard"));
            DrawSystem.LoadTexture((int)TextureID.MenuLevel1Image, Content.Load<Texture2D>("UI\\level1_image"));
            DrawSystem.LoadTexture((int)TextureID.MenuLevel2Image, Content.Load<Texture2D>("UI\\level2_image"));
            DrawSystem.LoadTexture((int)TextureID.MenuLevel3Image, Content.Load<Texture2D>("UI\\level3_image"));
            DrawSystem.LoadTexture((int)TextureID.MenuLevelCleared, Content.Load<Texture2D>("UI\\menu_level_cleared"));
            DrawSystem.LoadTexture((int)TextureID.MenuControlHelp, Content.Load<Texture2D>("UI\\control"));
            // The last texture slot, ResultBG, is filled from the "ending" image.
            DrawSystem.LoadTexture((int)TextureID.ResultBG, Content.Load<Texture2D>("UI\\ending"));


            //パーティクル生成
            Particle.Initialize(graphics, Content.Load<Texture2D>("Texture\\maru"));

            //文字表示
            DrawText.Initialize(graphics, Content);

            //MotionData/BoneDataの読み込み
            m_BoneData[(int)BoneID.Robo00] = Content.Load<BoneData>("Motion\\robo");
            // Each motion goes into the m_MotionData slot of its MotionID, so this block fills all
            // 14 slots from Robo00Default (0) to Robo00Weapon02 (13), matching MotionID.Max. A
            // MotionID added without a matching line here would stay null. The single m_BoneData
            // slot is filled just before this block.
            m_MotionData[(int)MotionID.Robo00Default] = Content.Load<MotionData>("Motion\\default");
            m_MotionData[(int)MotionID.Robo00Run] = Content.Load<MotionData>("Motion\\run");
            m_MotionData[(int)MotionID.Robo00RunShot] = Content.Load<MotionData>("Motion\\run_shot");
            m_MotionData[(int)MotionID.Robo00Shot] = Content.Load<MotionData>("Motion\\shot");
            m_MotionData[(int)MotionID.Robo00Jump] = Content.Load<MotionData>("Motion\\jump");
            m_MotionData[(int)MotionID.Robo00Land] = Content.Load<MotionData>("Motion\\land");
            m_MotionData[(int)MotionID.Robo00Dash] = Content.Load<MotionData>("Motion\\dash");
            m_MotionData[(int)MotionID.Robo00Brake] = Content.Load<MotionData>("Motion\\brake");
            m_MotionData[(int)MotionID.Robo00DashShot] = Content.Load<MotionData>("Motion\\dash_shot");
            m_MotionData[(int)MotionID.Robo00Defense] = Content.Load<MotionData>("Motion\\defense");
            m_MotionData[(int)MotionID.Robo00Attack] = Content.Load<MotionData>("Motion\\attack");
            m_MotionData[(int)MotionID.Robo00Weapon00] = Content.Load<MotionData>("Motion\\weapon00");
            m_MotionData[(int)MotionID.Robo00Weapon01] = Content.Load<MotionData>("Motion\\weapon01");
            m_MotionData[(int)MotionID.Robo00Weapon02] = Content.Load<MotionData>("Motion\\weapon02");


            // The menu starts in Title mode only after all models, textures, particles, text and
            // motions are loaded. From then on it is driven once per frame by Update.
            Menu.Initialize(Menu.Mode.Title);

            // Sound and effects are set up after the menu, as the final steps of LoadContent.
            GameSound.Initialize();

            GameEffect.Initialize();

        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            //Xbox360入力情報更新
            Input.Update();

            // Started after Input.Update, so input polling is not counted. The measurement covers
            // everything up to base.Update.
            m_Watch0.Start();

            // Per frame, DrawSystem updates first, then the menu's Update and Render calls, then
            // sound, then the framework components. Menu.Render runs here inside Update; Draw
            // itself only calls DrawSystem.Render.
            DrawSystem.Update();
            Menu.Update();
            Menu.Render();

            GameSound.Update();

            // Updates the registered components, including the gamer-services component added in
            // the constructor.
            base.Update(gameTime);

            // Stopped but not reset here. Draw reads the elapsed time and then resets it, so the
            // reading covers exactly this frame's Update as long as one Update precedes each Draw.
            m_Watch0.Stop();
        }

        //グローバル変数
        private Stopwatch m_Watch0;
        /// <summary>
        /// Both stopwatches are per-instance and created in Initialize. The static m_Random is
        /// shared by every caller of the static random helpers.
        /// </summary>
        private Stopwatch m_Watch1;
        private static Random m_Random;


        //ランダム値
        public static float GetRandom(float min, float max)
        {
            // NextDouble returns a value in [0, 1), which is scaled by the span and shifted by
            // min. For example, GetRandom(2, 5) with 0.5 gives 0.5 × 3 + 2 = 3.5. The cast to
            // float can round a double just under 1 up to 1.0f, so max itself can come back. If
            // min exceeds max, the result falls between them in reverse.
            return ((float)m_Random.NextDouble()) * (max - min) + min;
        }
        /// <summary>
        /// The upper bound is exclusive: GetRandomInt(0, 3) returns 0, 1 or 2. Equal bounds return
        /// min, and a min greater than max makes Random.Next throw ArgumentOutOfRangeException.
        /// </summary>
        public static int GetRandomInt(int min, int max)
        {
            return m_Random.Next(min, max);
        }


        /// <summary>
        /// Read on every Draw and handed to DrawSystem.Render. The constructor sets it to false.
        /// </summary>
        public bool Hide2DLayer;
        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Times only DrawSystem.Render; base.Draw below falls outside the measurement.
            m_Watch1.Start();
            DrawSystem.Render(graphics, Hide2DLayer);
            m_Watch1.Stop();

            // Converts elapsed ticks to milliseconds by scaling with the tick frequency. With a
            // Frequency of 10,000,000 ticks per second, 333,333 ticks gives 1000 × 333,333 /
            // 10,000,000 ≈ 33.3 ms.
            float tm1 = 1000.0f * m_Watch0.ElapsedTicks / Stopwatch.Frequency;
            float tm2 = 1000.0f * m_Watch1.ElapsedTicks / Stopwatch.Frequency;

            // Reset zeroes both watches. Without it, the next Start would resume from the previous
            // total and the readings would grow every frame.
            m_Watch0.Reset();
            m_Watch1.Reset();

            // Lets the framework draw the registered components after DrawSystem has rendered the
            // scene.
            base.Draw(gameTime);
        }
    }
}
