/*
 * Holds gameplay tuning values as static fields that other code reads directly: player durability,
 * shot and weapon damage, homing strengths, and boss durability, timing and damage. SetDefault
 * loads one table of player values and then picks a boss table by difficulty. SetVSMode loads a
 * different player table and does not touch the boss fields. Until one of them runs, the fields
 * hold C#'s zero defaults. Whichever setter ran last decides the current values, so the matching
 * setter has to run before its values are read.
 */
namespace XboxMechShooter
{
    /// <summary>
    /// Every member is static, so there is one shared set of values for the whole program. A setter
    /// call changes what every reader sees from then on.
    /// </summary>
    public class Params
    {
        /// <summary>共通パラメータ</summary>
        /// <summary>プレイヤーの耐久値</summary>
        public static int m_PlayerLife;
        /// <summary>プレイヤーのショット1</summary>
        public static int m_NormalShotDamage;		//ノーマル
        /// <summary>プレイヤーのショット2</summary>
        public static int m_PowerShotDamage;		//パワー
        /// <summary>プレイヤーのショット3</summary>
        public static int m_DashShotDamage;		//ダッシュ
        /// <summary>プレイヤーのジャンプショット</summary>
        public static int m_JumpShotDamage;		//ジャンプ
        /// <summary>プレイヤーの近接攻撃</summary>
        public static int m_AttackDamage;		//近接攻撃

        /// <summary>プレイヤーショット追尾性能1</summary>
        public static float m_NormalShotHoming;
        /// <summary>プレイヤーショット追尾性能2</summary>
        public static float m_DashShotHoming;
        /// <summary>プレイヤーのオフセット射撃の追尾性能</summary>
        public static float m_OffsetShotHoming;

        /// <summary>プレイヤー対空追尾性能（対空機）</summary>
        public static float m_AntiAirAirHoming;
        /// <summary>プレイヤー対空追尾性能（通常機）</summary>
        public static float m_AntiAirGroundHoming;		//あまり効き目がわからない

        /// <summary>プレイヤー対空ダメージ（対空機）</summary>
        public static int m_AntiAirAirDamage;
        /// <summary>プレイヤー対空ダメージ（通常機）</summary>
        public static int m_AntiAirGroundDamage;		//貫通性能になるので控えめに

        /// <summary>プレイヤー設置武器ダメージ</summary>
        public static int m_MineDamage;

        /// <summary>プレイヤー誘導武器ダメージ</summary>
        public static int m_TomahawkDamage;
        /// <summary>プレイヤー誘導武器追尾性能</summary>
        public static float m_TomahawkHoming;

        /// <summary>プレイヤー機銃ダメージ</summary>
        public static int m_PhalanxDamage;
        /// <summary>プレイヤー無誘導武器ダメージ</summary>
        public static int m_HornetDamage;
        /// <summary>プレイヤー爆弾ダメージ</summary>
        public static int m_BombDamage;


        /// <summary>ボス１コアの耐久</summary>
        public static int m_Boss1CoreLife;
        /// <summary>ボス１子機の耐久</summary>
        public static int m_Boss1ChildLife;
        /// <summary>ボス１の蘇生回数(0orマイナスだと永遠に蘇生を繰り返す)</summary>
        public static int m_Boss1ReviveCount;
        /// <summary>ボス１のコアその２の耐久</summary>
        public static int m_Boss1Core2Life;
        /// <summary>ボス１の待機時間</summary>
        public static int m_Boss1WaitTime;
        /// <summary>ボス１のキャノンの発射時間間隔(No)</summary>
        public static int m_Boss1ChildShotTime;
        /// <summary>ボス１のキャノンの発射時間間隔(Yes)</summary>
        public static int m_Boss1ShotTime;
        /// <summary>ボス１キャノンの弾が持つダメージ</summary>
        public static int m_Boss1AttackDamage;
        /// <summary>ボス１爆弾ダメージ</summary>
        public static int m_Boss1BombDamage;
        /// <summary>ボス１モノリスダメージ</summary>
        public static int m_Boss1MonolithDamage;
        /// <summary>ボス１転がるダメージ</summary>
        public static int m_Boss1RollDamage;


        /// <summary>ボス２コアの耐久</summary>
        public static int m_Boss2CoreLife;
        /// <summary>ボス２クローラーの耐久</summary>
        public static int m_Boss2CrawlerLife;
        /// <summary>ボス２のコアその２の耐久</summary>
        public static int m_Boss2Core2Life;
        /// <summary>ボス２ドリルミサイルダメージ</summary>
        public static int m_Boss2AttackDamage;
        /// <summary>ボス２ミサイルダメージ</summary>
        public static int m_Boss2Attack2Damage;
        /// <summary>ボス２クローラーダメージ</summary>
        public static int m_Boss2CrawlerDamage;


        /// <summary>ボス３ボス本体、キャノン台の耐久</summary>
        public static int m_Boss3Life;
        /// <summary>ボス３キャノン砲の耐久</summary>
        public static int m_Boss3BatteryLife;
        /// <summary>ボス３キャノンが死亡した際、復活までの秒数</summary>
        public static int m_Boss3BatteriTime;
        /// <summary>ボス３コアその２の耐久</summary>
        public static int m_Boss3Life2;
        /// <summary>ボス３追尾ミサイルダメージ</summary>
        public static int m_Boss3MissileDamage;
        /// <summary>ボス３太陽ダメージ</summary>
        public static int m_Boss3SolDamage;
        /// <summary>ボス３キャノンダメージ</summary>
        public static int m_Boss3BatteryDamage;
        /// <summary>ボス３キャノンダメージ２</summary>
        public static int m_Boss3BatteryDamage2;
        /// <summary>ボス３反射ダメージ</summary>
        public static int m_Boss3ReflectDamage;


        /// <summary>
        /// Works in two stages. First it assigns the nineteen player fields unconditionally, then
        /// the switch fills the twenty-six boss fields for the chosen difficulty. Because every
        /// assignment overwrites, calling this after SetVSMode restores all player values.
        /// </summary>
        public static void SetDefault(Battle.EnumDifficulty difficulty)
        {
            //プレイヤー耐久値
            m_PlayerLife = 1000;
            //プレイヤーの射撃系
            m_NormalShotDamage = 5;		//ノーマル
            m_PowerShotDamage = 10;		//パワー
            // Dash shot is the strongest shot here, 50 against 5 for a normal shot. VS mode sets
            // it to 0.
            m_DashShotDamage = 50;		//ダッシュ
            m_JumpShotDamage = 8;		//ジャンプ
            m_AttackDamage = 100;		//近接攻撃
            //プレイヤー自機誘導性能
            m_NormalShotHoming = 0.01f;	//ノーマルショットの誘導性能
            m_DashShotHoming = 0.05f;	//ダッシュショットの誘導性能
            // Offset homing, anti-air homing and damage, and mine damage are all zero in this
            // setup. SetVSMode gives each of them a nonzero value.
            m_OffsetShotHoming = 0f;	//オフセットショットの誘導性能
            //プレイヤー対空射撃系
            m_AntiAirAirHoming = 0f;	//対空兵器チーム機体属性の追尾性能（大きいほど）
            m_AntiAirGroundHoming = 0f;	//対空兵器チーム機体属性以外の追尾性能（あまり効き目がわからない）
            //プレイヤー対空ダメージ
            m_AntiAirAirDamage = 0;		//対空兵器のチーム対象機体属性へのダメージ
            m_AntiAirGroundDamage = 0;	//対空兵器のチーム対象機体属性以外へのダメージ（貫通性能になるので控えめに）
            //設置武器ダメージ
            m_MineDamage = 0;			//設置武器のダメージ
            //誘導武器ダメージ
            m_TomahawkDamage = 100;		//誘導武器のダメージ
            // Equals the dash shot homing of 0.05. VS mode keeps this value but raises tomahawk
            // damage from 100 to 150.
            m_TomahawkHoming = 0.05f;	//誘導武器の追尾性能
            //機銃ダメージ
            m_PhalanxDamage = 20;		//機銃のダメージ
            //無誘導武器ダメージ
            m_HornetDamage = 10;		//無誘導武器のダメージ
            //爆弾系ダメージ
            m_BombDamage = 10;			//爆弾系のダメージ
            
            // There is no default branch. A difficulty other than Normal or Hard leaves every boss
            // field at its previous value, or at zero if no case has run yet.
            switch(difficulty)
            {
                case Battle.EnumDifficulty.Normal:
                ///ノーマル///
                    //ボス１耐久値
                    m_Boss1CoreLife = 150;			//ボス１のコアの耐久
                    m_Boss1ChildLife = 100;			//ボス１の子機１体の耐久
                    // Both difficulties use a positive count, so neither takes the endless revive
                    // path the field's note gives for 0 or below.
                    m_Boss1ReviveCount = 2;			//ボス１の蘇生回数(0orマイナスだと永遠に蘇生を繰り返す)
                    m_Boss1Core2Life = 500;			//ボス１のコアその２の耐久
                    //ボス攻撃関係
                    m_Boss1WaitTime = 360;			//ボス１の待機時間
                    // Hard shortens both Boss 1 intervals and the wait: 120 to 45, 60 to 30, and
                    // 360 to 180.
                    m_Boss1ChildShotTime = 120;		//ボス１のキャノンの発射時間間隔
                    m_Boss1ShotTime = 60;			//ボス１のキャノンの発射時間間隔
                    //ボス１ダメージ
                    m_Boss1AttackDamage = 50;		//ボス１の爆弾以外の攻撃のダメージ
                    m_Boss1BombDamage = 100;		//ボス１の爆弾攻撃のダメージ
                    m_Boss1MonolithDamage = 75;		//ボス１のモノリス攻撃のダメージ
                    m_Boss1RollDamage = 75;			//ボス１の転がる攻撃のダメージ
                    //ボス２耐久値
                    m_Boss2CoreLife = 400;			//ボス２のコアの耐久
                    m_Boss2CrawlerLife = 100;		//ボス２のクローラー１体の耐久
                    m_Boss2Core2Life = 750;			//ボス２のコアその２の耐久
                    //ボス２ダメージ
                    m_Boss2AttackDamage = 50;		//ボス２の携帯攻撃のダメージ
                    // Boss 2 damage values are the same in Normal and Hard. Only its durability
                    // values change between difficulties.
                    m_Boss2Attack2Damage = 50;		//ボス２のボム攻撃のダメージ
                    m_Boss2CrawlerDamage = 100;		//ボス２のクローラー攻撃のダメージ
                    //ボス３耐久値
                    m_Boss3Life = 500;				//ボス３のボス本体、キャノン台の耐久
                    m_Boss3BatteryLife = 200;		//ボス３がぶら下げているキャノン砲の耐久
                    // Hard raises this to 3, so a destroyed cannon stays down longer before it
                    // revives.
                    m_Boss3BatteriTime = 2;			//ボス３キャノンが死亡した際、復活までの秒数
                    m_Boss3Life2 = 1000;			//ボス３のコアその２の耐久
                    //ボス３ダメージ
                    m_Boss3MissileDamage = 25;		//ボス３の追尾ミサイルのダメージ
                    // This is the only Boss 3 damage value that differs by difficulty: 50 here,
                    // 100 in Hard.
                    m_Boss3SolDamage = 50;			//ボス３の太陽のダメージ
                    m_Boss3BatteryDamage = 20;		//ボス３のキャノンダメージ
                    m_Boss3BatteryDamage2 = 50;		//ボス３のキャノンダメージ２
                    m_Boss3ReflectDamage = 50;		//ボス３の反射ダメージ
                    break;
                case Battle.EnumDifficulty.Hard:
                ///ハード///
                    //ボス１耐久値
                    m_Boss1CoreLife = 200;			//ボス１のコアの耐久
                    // Hard doubles each Boss 1 child's durability from 100 to 200, while the first
                    // core rises only from 150 to 200.
                    m_Boss1ChildLife = 200;			//ボス１の子機１体の耐久
                    m_Boss1ReviveCount = 3;			//ボス１の蘇生回数(0orマイナスだと永遠に蘇生を繰り返す)
                    m_Boss1Core2Life = 1000;		//ボス１のコアその２の耐久
                    //ボス攻撃関係
                    m_Boss1WaitTime = 180;			//ボス１の待機時間
                    m_Boss1ChildShotTime = 45;		//ボス１のキャノンの発射時間間隔
                    m_Boss1ShotTime = 30;			//ボス１のキャノンの発射時間間隔
                    //ボス１ダメージ
                    m_Boss1AttackDamage = 75;		//ボス１の爆弾以外の攻撃のダメージ
                    m_Boss1BombDamage = 150;		//ボス１の爆弾攻撃のダメージ
                    m_Boss1MonolithDamage = 100;	//ボス１のモノリス攻撃のダメージ
                    m_Boss1RollDamage = 100;		//ボス１の転がる攻撃のダメージ
                    //ボス２耐久値
                    m_Boss2CoreLife = 600;			//ボス２のコアの耐久
                    m_Boss2CrawlerLife = 200;		//ボス２のクローラー１体の耐久
                    m_Boss2Core2Life = 1000;		//ボス２のコアその２の耐久
                    //ボス２ダメージ
                    m_Boss2AttackDamage = 50;		//ボス２の携帯攻撃のダメージ
                    m_Boss2Attack2Damage = 50;		//ボス２のボム攻撃のダメージ
                    m_Boss2CrawlerDamage = 100;		//ボス２のクローラー攻撃のダメージ
                    //ボス３耐久値
                    m_Boss3Life = 750;				//ボス３のボス本体、キャノン台の耐久
                    // Each Boss 3 durability rises by half in Hard: 500 to 750, 200 to 300, and
                    // 1000 to 1500.
                    m_Boss3BatteryLife = 300;		//ボス３がぶら下げているキャノン砲の耐久
                    m_Boss3BatteriTime = 3;			//ボス３キャノンが死亡した際、復活までの秒数
                    m_Boss3Life2 = 1500;			//ボス３のコアその２の耐久
                    //ボス３ダメージ
                    m_Boss3MissileDamage = 25;		//ボス３の追尾ミサイルのダメージ
                    m_Boss3SolDamage = 100;			//ボス３の太陽のダメージ
                    m_Boss3BatteryDamage = 20;		//ボス３のキャノンダメージ
                    m_Boss3BatteryDamage2 = 50;		//ボス３のキャノンダメージ２
                    m_Boss3ReflectDamage = 50;		//ボス３の反射ダメージ
                    break;
            }
        }

        /// <summary>
        /// Assigns the same nineteen player fields as SetDefault but no boss field. Boss values
        /// stay as the last SetDefault left them, or zero if it never ran. Calling SetDefault
        /// afterwards replaces every value set here.
        /// </summary>
        public static void SetVSMode()
        {
            //プレイヤー耐久値
            m_PlayerLife = 1500;
            //プレイヤーの射撃系
            m_NormalShotDamage = 20;		//ノーマル
            m_PowerShotDamage = 30;		//パワー
            // In this mode, dash shot, jump shot, m_PhalanxDamage and m_HornetDamage are all zero,
            // while melee rises from 100 to 250.
            m_DashShotDamage = 0;			//ダッシュ
            m_JumpShotDamage = 0;			//ジャンプ
            m_AttackDamage = 250;		//近接攻撃
            //プレイヤー自機誘導性能
            m_NormalShotHoming = 0.01f;	//ノーマルショットの誘導性能
            m_DashShotHoming = 0.03f;	//ダッシュショットの誘導性能
            // Offset homing of 0.2 and anti-air air homing of 0.4 are far above the 0.01 to 0.05
            // range used for the other homing values.
            m_OffsetShotHoming = 0.2f;	//オフセットショットの誘導性能
            //プレイヤー対空射撃系
            m_AntiAirAirHoming = 0.4f;	//対空兵器チーム機体属性の追尾性能（大きいほど）
            m_AntiAirGroundHoming = 0.03f;	//対空兵器チーム機体属性以外の追尾性能（あまり効き目がわからない）
            //プレイヤー対空ダメージ
            m_AntiAirAirDamage = 100;		//対空兵器のチーム対象機体属性へのダメージ
            // Non-target anti-air damage matches the target value here, 100 each.
            m_AntiAirGroundDamage = 100;		//対空兵器のチーム対象機体属性以外へのダメージ（貫通性能になるので控えめに）
            //設置武器ダメージ
            m_MineDamage = 100;			//設置武器のダメージ
            //誘導武器ダメージ
            m_TomahawkDamage = 150;		//誘導武器のダメージ
            // Tomahawk homing keeps the SetDefault value; only tomahawk damage changes in this
            // mode.
            m_TomahawkHoming = 0.05f;	//誘導武器の追尾性能
            //機銃ダメージ
            m_PhalanxDamage = 0;		//機銃のダメージ
            //無誘導武器ダメージ
            m_HornetDamage = 0;		//無誘導武器のダメージ
            //爆弾系ダメージ
            m_BombDamage = 15;
        }
    }
}
