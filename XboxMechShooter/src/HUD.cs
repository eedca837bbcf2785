/*
 * Draws the in-battle heads-up display and keeps the small counters that animate it. Other game
 * code calls SetHit, SetGo, SetGameOver or SetClear to start an effect, and the last three also
 * play a sound. Update runs once per frame and advances or counts down those counters. Render
 * reads the counters together with the current player's state from Battle to draw the target
 * reticle and its life gauge, the button hints, the weapon ammunition and energy, the player's
 * life bar, and the start, game-over and clear banners. Initialize sets every counter and flag
 * back to zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using DrawSystem360;

namespace XboxMechShooter
{
    public class HUD
    {

//## variable ##//

        private int m_TargetHitCount;
        private bool m_LockOnAlert;
        private int m_LockOnAlertTimer;
        /// <summary>
        /// Zero means no start banner is showing. Once SetGo sets it to 1, it counts up every frame
        /// until it passes 30 and drops back to 0.
        /// </summary>
        private int m_GoTimer;
        /// <summary>
        /// The game-over and clear counters start at 1 and then keep counting up with no upper
        /// limit. Render only uses them for a fade-in, and only Initialize clears them.
        /// </summary>
        private int m_GameOverTimer;
        private int m_ClearTimer;
        private int m_GlobalTimer;
        private bool m_PunchEnable;

//## method ##//

        public void Initialize()
        {
            m_TargetHitCount = 0;
            m_LockOnAlert = false;
            m_LockOnAlertTimer = 0;
            m_GoTimer = 0;
            m_GameOverTimer = 0;
            m_ClearTimer = 0;
            m_GlobalTimer = 0;
            m_PunchEnable = false;
        }

        public void Update()
        {
            m_LockOnAlert = false;

            if (m_TargetHitCount > 0) {
                m_TargetHitCount--;
            }
            if (m_LockOnAlert) {
                m_LockOnAlertTimer++;
            }

            if (m_GoTimer > 0) {
                m_GoTimer++;
                // Render only ever sees the values 1 to 30, because the counter is reset here as
                // soon as it reaches 31.
                if (m_GoTimer > 30) {
                    m_GoTimer = 0;
                }
            }
            if (m_GameOverTimer > 0) {
                m_GameOverTimer++;
            }
            if (m_ClearTimer > 0) {
                m_ClearTimer++;
            }
            
            m_GlobalTimer++;
        }

        public void Render()
        {
            int  life, full_life;
            // The reticle and gauge are drawn only when Battle reports a life for the player's
            // current target. The gauge width is scaled into 122 pixels with integer maths: life
            // 30 of 60 gives 61.
            if (Battle.GetTargetLife(Battle.GetCurrentPlayer().GetTargetIndex(), out life, out full_life)) {
                int  gauge_width = 122 * life / full_life;
                // The projected X and Y run from -1 to 1. Multiplying by 640 and adding 640 maps X
                // onto 0..1280. Y is flipped around 360 so that up on screen is positive.
                // Subtracting 64 centres the 128-pixel reticle, so X = 0 puts its left edge at
                // 576.
                Vector4  pos = DrawSystem.m_Camera[0].Project(Battle.GetCurrentPlayer().GetTargetPos());
                Color  c;
                int  dc;
                // While a hit is showing, the reticle turns orange and opaque, and its trailing
                // copies fade twice as fast per step.
                if (m_TargetHitCount > 0) {
                    c = new Color(255, 128, 32, 255);
                    dc = -48;
                }
                else {
                    c = new Color(255, 255, 255, 128);
                    dc = -24;
                }
                if (Battle.GetCurrentPlayer().GetOffsetType() == Player.OffsetType.None) {
                    DrawSystem.SpriteRect((int)Game1.TextureID.UITarget, new Rectangle((int)(pos.X * 640) + 640 - 64, 360 - (int)(pos.Y * 360) - 64, 128, 128), c);
                }
                else {
                    // With a side offset, the main reticle moves 128 pixels to that side. Three
                    // copies then step 32 pixels back toward the centre at half alpha, each
                    // fainter than the last.
                    int  d, add;
                    if (Battle.GetCurrentPlayer().GetOffsetType() == Player.OffsetType.Left) {
                        d = -128;
                        add = 32;
                    }
                    else {
                        d = 128;
                        add = -32;
                    }
                    DrawSystem.SpriteRect((int)Game1.TextureID.UITarget, new Rectangle((int)(pos.X * 640) + 640 - 64 + d, 360 - (int)(pos.Y * 360) - 64, 128, 128), c);
                    // The alpha is stored as a byte, so adding the negative step wraps around and
                    // works as a subtraction. A white reticle at 128 becomes 64, then 40 and 16.
                    // An orange one at 255 becomes 127, then 79 and 31. The final wrap after the
                    // third copy is never drawn.
                    c.A /= 2;
                    d += add;
                    for (int  i = 0; i < 3; i++) {
                        DrawSystem.SpriteRect((int)Game1.TextureID.UITarget, new Rectangle((int)(pos.X * 640) + 640 - 64 + d, 360 - (int)(pos.Y * 360) - 64, 128, 128), c);
                        c.A += (byte)dc;
                        d += add;
                    }
                }

                float  gx = pos.X * 640 + 640 - 64;
                // Adding 64 places the gauge just under the reticle's bottom edge. Later sprites
                // go back up 128 pixels to line up with the reticle box.
                float  gy = 360 - pos.Y * 360 + 64;
                Color  cy = new Color(64, 255, 64, 128);
                Color  cr = new Color(255, 64, 64, 128);
                // The green part is the remaining life and the red part fills the rest of the 122
                // pixels. Both start 3 pixels inside the frame sprite, which is drawn over them.
                Rectangle  gray = new Rectangle((int)gx + 3, (int)gy + 3, gauge_width, 10);
                Rectangle  red = new Rectangle();
                red.X = gray.X + gauge_width;
                red.Y = gray.Y;
                red.Width = 122 - gauge_width;
                red.Height = 10;
                DrawSystem.SpriteRect((int)Game1.TextureID.UIWhite16, gray, cy);
                DrawSystem.SpriteRect((int)Game1.TextureID.UIWhite16, red, cr);
                DrawSystem.Sprite((int)Game1.TextureID.UITargetLifeW, new Vector2(gx, gy), Color.White);

                // When Battle reports that the target is not enabled, a red mark is laid over the
                // reticle.
                if (Battle.IsTargetEnable(Battle.GetCurrentPlayer().GetTargetIndex()) == false) {
                    Color  c2 = new Color(255, 64, 64, 128);
                    DrawSystem.Sprite((int)Game1.TextureID.UITargetNG, new Vector2(gx + 32, gy - 128 + 32), c2);
                }
                else {
                    m_LockOnAlert = false;
                }

                if (m_TargetHitCount > 0) {
                    // The hit ring grows and fades as the counter falls. Count 3 gives a 16-pixel
                    // margin at alpha 255 (360 clamped), count 2 gives 32 pixels at alpha 240, and
                    // count 1 gives 48 pixels at alpha 120.
                    int  plus = 16 + (3 - m_TargetHitCount) * 16;
                    int  a = m_TargetHitCount * 120;
                    if (a > 255)  a = 255;
                    Color  c2 = new Color(255, 200, 160, (byte)a);
                    Rectangle  rect = new Rectangle((int)gx - plus, (int)gy - 128 - plus, 128 + plus * 2, 128 + plus * 2);
                    DrawSystem.SpriteRect((int)Game1.TextureID.UITargetHit, rect, c2);
                }
            }

            // VS Mode
            if (Battle.IsVSMode()) {
                // The button hints sit in one row at y 634, spaced 256 pixels apart, with each
                // label 32 pixels after its button. The stick icon is wider, so its label sits 64
                // pixels after it.
                float  x = 256;
                DrawSystem.Sprite((int)Game1.TextureID.UIButtonA, new Vector2(x, 640 - 6), Color.White);
                DrawSystem.Sprite((int)Game1.TextureID.UICtrlJump, new Vector2(x + 32, 640 - 6), Color.White);
                x += 256;
                DrawSystem.Sprite((int)Game1.TextureID.UIButtonX, new Vector2(x, 640 - 6), Color.White);
                DrawSystem.Sprite((int)Game1.TextureID.UICtrlDash, new Vector2(x + 32, 640 - 6), Color.White);
                    x += 256;
                DrawSystem.Sprite((int)Game1.TextureID.UILStick, new Vector2(x, 640 - 6), Color.White);
                DrawSystem.Sprite((int)Game1.TextureID.UICtrlAiming, new Vector2(x + 64, 640 - 6), Color.White);
            }
            else {
                float  x = 256;
                DrawSystem.Sprite((int)Game1.TextureID.UIButtonA, new Vector2(x, 640 - 6), Color.White);
                DrawSystem.Sprite((int)Game1.TextureID.UICtrlJump, new Vector2(x + 32, 640 - 6), Color.White);
                x += 256;
                DrawSystem.Sprite((int)Game1.TextureID.UIButtonX, new Vector2(x, 640 - 6), Color.White);
                DrawSystem.Sprite((int)Game1.TextureID.UICtrlDash, new Vector2(x + 32, 640 - 6), Color.White);
                // The target-switch hint only appears outside VS mode, and only when more than one
                // target is active.
                if (Battle.NumActiveTarget() > 1) {
                    x += 256;
                    DrawSystem.Sprite((int)Game1.TextureID.UIButtonY, new Vector2(x, 640 - 6), Color.White);
                    DrawSystem.Sprite((int)Game1.TextureID.UICtrlTarget, new Vector2(x + 32, 640 - 6), Color.White);
                }
            }

                // Left Weapon
            if (Battle.GetCurrentPlayer().GetLWeaponCount() > 0) {
                DrawSystem.Sprite((int)Game1.TextureID.UILT, new Vector2(128, 480 - 6), Color.White);
                // One bullet icon is drawn per remaining left-weapon shot, 32 pixels apart
                // starting at x 104.
                for (int  i = 0; i < Battle.GetCurrentPlayer().GetLWeaponCount(); i++) {
                    DrawSystem.Sprite((int)Game1.TextureID.UILBullet, new Vector2(104 + i * 32, 560 - 6), Color.White);
                }
                // The weapon icon is picked by offset from UILWTomahawk. This relies on weapon
                // type 1 mapping to that texture and on the following types' textures coming next
                // in order.
                DrawSystem.Sprite((int)Game1.TextureID.UILWTomahawk + (int)Battle.GetCurrentPlayer().GetLWeaponType() - 1, new Vector2(64, 440 - 6), Color.White);
            }
            
            // Right Weapon
            DrawSystem.Sprite((int)Game1.TextureID.UIRT, new Vector2(1088, 480 - 6), Color.White);
            
            Color  ec;
            Color  bc = new Color(64, 64, 64, 128);
            // While the right weapon is charging, its bar turns red and the red mark covers the
            // trigger icon.
            if (Battle.GetCurrentPlayer().IsRWCharge()) {
                ec = new Color(255, 64, 64, 128);    // red
                DrawSystem.Sprite((int)Game1.TextureID.UITargetNG, new Vector2(1088, 480 - 6), new Color(255, 64, 64, 128));
            }
            else {
                ec = new Color(255, 255, 128, 192);   // light yellow
            }
            // The energy ratio is scaled into 122 pixels and truncated, so 0.5 gives 61. The
            // remainder is drawn in dark gray rather than red.
            int  blue = (int)(122 * Battle.GetCurrentPlayer().GetRWEnergyRatio());
            float  bx = 1056, by = 560 - 6;
            Rectangle  gray2 = new Rectangle((int)bx + 3, (int)by + 3, blue, 10);
            Rectangle  red2 = new Rectangle();
            red2.X = gray2.X + blue;
            red2.Y = gray2.Y;
            red2.Width = 122 - blue;
            red2.Height = 10;
            DrawSystem.SpriteRect((int)Game1.TextureID.UIWhite16, gray2, ec);
            DrawSystem.SpriteRect((int)Game1.TextureID.UIWhite16, red2, bc);
            DrawSystem.Sprite((int)Game1.TextureID.UITargetLifeW, new Vector2(bx, by), Color.White);

                // Life (Green)
            int  l_green = (int)(506 * Battle.GetCurrentPlayer().GetLifeRatio());
            float  l_x = 96;
            float  l_y = 54;
            Color  cy2 = new Color(64, 255, 64, 128);
            Color  cr2 = new Color(255, 64, 64, 128);
            Rectangle  gray3 = new Rectangle((int)l_x + 3, (int)l_y + 3, l_green, 10);
            Rectangle  red3 = new Rectangle();
            red3.X = gray3.X + l_green;
            red3.Y = gray3.Y;
            red3.Width = 506 - l_green;
            red3.Height = 10;
            DrawSystem.SpriteRect((int)Game1.TextureID.UIWhite16, gray3, cy2);
            DrawSystem.SpriteRect((int)Game1.TextureID.UIWhite16, red3, cr2);
            DrawSystem.Sprite((int)Game1.TextureID.UIPlayerLifeW, new Vector2(96, 54), Color.White);

                // Go
            if (m_GoTimer > 0) {
                float  scale;
                byte  a;
                // For the first 14 frames the Go banner is fixed at full size and alpha. After
                // that it grows by 0.2 per frame while alpha drops 16 per frame. Frame 20 gives
                // scale 2 at alpha 160, and frame 30 gives scale 4 at alpha 0.
                if (m_GoTimer < 15) {
                    scale = 1;
                    a = 255;
                }
                else {
                    scale = 1.0f + (m_GoTimer - 15) * 0.2f;
                    a = (byte)((30 - m_GoTimer) * 16);
                }
                int  w = (int)(256 * scale);
                int  h = (int)(64 * scale);
                Color  gc = new Color(255, 255, 255, a);
                // The rectangle is centred on (640, 300). Here w and h are half the final size,
                // which is 512 by 128 at scale 1.
                Rectangle  rect = new Rectangle(640 - w, 300 - h, w * 2, h * 2);
                DrawSystem.SpriteRect((int)Game1.TextureID.UIGo, rect, gc);
            }
                // Gameover
            if (m_GameOverTimer > 0) {
                int  a;
                // The game-over banner fades in at 8 alpha per frame and reaches full opacity at
                // frame 32. VS mode shows the lose image instead.
                a = m_GameOverTimer * 8;
                if (a > 255) a = 255;
                Color  gc = new Color(255, 255, 255, (byte)a);
                if (Battle.IsVSMode()) {
                    DrawSystem.Sprite((int)Game1.TextureID.UILose, new Vector2(512, 256 - 20), gc);
                }
                else {
                    DrawSystem.Sprite((int)Game1.TextureID.UIGameOver, new Vector2(384, 256 - 20), gc);
                }
            }
                // Clear
            if (m_ClearTimer > 0) {
                int  a;
                // The clear banner fades in twice as fast, reaching full opacity at frame 16. VS
                // mode shows the win image instead.
                a = m_ClearTimer * 16;
                if (a > 255) a = 255;
                Color  gc = new Color(255, 255, 255, (byte)a);
                if (Battle.IsVSMode()) {
                    DrawSystem.Sprite((int)Game1.TextureID.UIWin, new Vector2(512, 256 - 20), gc);
                }
                else {
                    DrawSystem.Sprite((int)Game1.TextureID.UIClear, new Vector2(384, 256 - 20), gc);
                }
            }
        }

        public void Quit()
        {
        }

//## function ##//

        public void SetHit()
        {
            // A new hit always restarts the full three-frame flash rather than adding to one
            // already in progress.
            m_TargetHitCount = 3;
        }

        public void SetGo()
        {
            // Setting the timer to 1 makes it non-zero, which is what lets Update start advancing
            // it.
            m_GoTimer = 1;
            GameSound.Play("start");
        }

        public void SetGameOver()
        {
            m_GameOverTimer = 1;
            GameSound.Play("gameover");
        }

        public void SetClear()
        {
            m_ClearTimer = 1;
            GameSound.Play("clear");
        }

        public void SetPunchEnable(bool flag)
        {
            m_PunchEnable = flag;
        }

    }
}
