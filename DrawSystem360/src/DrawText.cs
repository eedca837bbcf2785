/*
 * Queues text strings and integers during a frame and draws them all in a single SpriteBatch pass.
 * Initialize creates the batch, loads the font and allocates fixed request arrays. Draw and
 * DrawNum fill these arrays, and Render draws every queued entry and then empties both queues. All
 * state is static, so the whole program shares one pair of queues, and Initialize must run before
 * any other call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrawSystem360
{
    public class DrawText
    {
        static SpriteBatch m_SpriteBatch;
        static SpriteFont m_SpriteFont;

        /// <summary>
        /// Queue capacities: requests beyond 256 strings or 32 numbers in one frame are dropped.
        /// </summary>
        private enum Params
        {
            TextMAX = 256,
            NumMAX = 32,
        }

        private struct TextReq
        {
            public string Text;
            public Vector2 Pos;
            public Color Color;
            public float Scale;
        }
        /// <summary>
        /// Number of filled slots; entries past this index keep stale data from earlier frames and
        /// are ignored.
        /// </summary>
        static int m_NumTextReq;
        static TextReq[] m_TextReq;

        private struct NumberReq
        {
            public int Num;
            public float Step;
            public Vector2 Pos;
            public Color Color;
            public float Scale;
        }
        static int m_NumNumReq;
        static NumberReq[] m_NumReq;

        public static void Initialize(GraphicsDeviceManager graphics, ContentManager content)
        {
            m_SpriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            m_SpriteFont = content.Load<SpriteFont>("Font\\font");

            m_NumTextReq = 0;
            m_TextReq = new TextReq[(int)Params.TextMAX];

            m_NumNumReq = 0;
            m_NumReq = new NumberReq[(int)Params.NumMAX];
        }

        public static void Render()
        {
            m_SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            for (int i = 0; i < m_NumTextReq; ++i)
            {
                m_SpriteBatch.DrawString(m_SpriteFont, m_TextReq[i].Text, m_TextReq[i].Pos, m_TextReq[i].Color, 0.0f, new Vector2(0, 0), m_TextReq[i].Scale, SpriteEffects.None, 0.0f);
            }
            // The count is cleared only after drawing, so every frame starts empty. Strings are
            // drawn before numbers, so numbers appear on top where the two overlap.
            m_NumTextReq = 0;
            for (int i = 0; i < m_NumNumReq; ++i)
            {
                RenderNum(m_NumReq[i].Num, m_NumReq[i].Pos, m_NumReq[i].Color, m_NumReq[i].Step, m_NumReq[i].Scale);
            }
            m_NumNumReq = 0;
            m_SpriteBatch.End();
        }

        public static void Draw(string text, Vector2 pos, Color color, float scale)
        {
            // A full queue drops the request with no error or return value.
            if (m_NumTextReq < (int)Params.TextMAX)
            {
                m_TextReq[m_NumTextReq].Text = text;
                m_TextReq[m_NumTextReq].Pos = pos;
                m_TextReq[m_NumTextReq].Color = color;
                m_TextReq[m_NumTextReq].Scale = scale;
                ++m_NumTextReq;
            }
        }

        /// <summary>
        /// pos is where the units digit is drawn. Further digits go leftward, step pixels apart.
        /// </summary>
        public static void DrawNum(int num, Vector2 pos, Color color, float step, float scale)
        {
            if (m_NumNumReq < (int)Params.NumMAX)
            {
                m_NumReq[m_NumNumReq].Num = num;
                m_NumReq[m_NumNumReq].Step = step;
                m_NumReq[m_NumNumReq].Pos = pos;
                m_NumReq[m_NumNumReq].Color = color;
                m_NumReq[m_NumNumReq].Scale = scale;
                ++m_NumNumReq;
            }
        }

        /// <summary>
        /// Draws digits from right to left. Example: num -305, step 10, pos.X 100 draws 5 at X 100,
        /// 0 at 90, 3 at 80, then "-" at 70. C# remainders keep the sign of the dividend (-305 % 10
        /// is -5), so Abs is needed to turn them into digits.
        /// </summary>
        private static void RenderNum(int num, Vector2 pos, Color color, float step, float scale)
        {
            bool minus = (num < 0);
            // Twelve passes cover every int, which has at most ten digits; the loop leaves as soon
            // as num reaches zero, so 0 draws a single "0".
            for (int i = 0; i < 12; ++i)
            {
                int dsp = System.Math.Abs(num % 10);
                m_SpriteBatch.DrawString(m_SpriteFont, dsp.ToString(), pos, color, 0.0f, new Vector2(0, 0), scale, SpriteEffects.None, 0.0f);
                // Integer division truncates toward zero, so -305 becomes -30, then -3, then 0.
                num /= 10;
                if (num == 0)
                {
                    break;
                }
                else
                {
                    pos.X = pos.X - step;
                }
            }
            if (minus)
            {
                pos.X = pos.X - step;
                m_SpriteBatch.DrawString(m_SpriteFont, "-", pos, color, 0.0f, new Vector2(0, 0), scale, SpriteEffects.None, 0.0f);
            }
        }
    }
}
