/*
 * Runs a 256×256 GPU water simulation in render targets, one effect pass per step. Initialize
 * creates the targets and a full-screen quad. Each Render call runs the stream step, then the
 * surface step, then a copy into the output surface, and finally draws queued wave pushes into the
 * control target. Each step reads the textures kept from the previous call, and the Get… methods
 * hand the latest results to other drawing code. SetWave queues pushes in world coordinates, and
 * they are consumed by the next Render.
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
    public class Water
    {
        /// <summary>
        /// Values are used directly as pass indices into the effect's current technique, so this
        /// order has to match the pass order there.
        /// </summary>
        enum Pass
        {
            ResetStream,
            ResetSurface,

            ProcessStream,
            ProcessSurface,

            PushSurface,

            Copy,
            CopyStream,
        }

        Effect m_Effect;
		RenderTarget2D m_Surface;
        RenderTarget2D m_Stream;
        RenderTarget2D m_OutSurface;

        Texture2D m_SurfaceTex;
        Texture2D m_StreamTex;
        Texture2D m_OutSurfaceTex;

        RenderTarget2D m_Control;
        Texture2D m_ControlTex;

        VertexPositionTexture[] Vertices;
        VertexDeclaration Decl;

        SpriteBatch m_Sprite;

        Vector4 m_Values;
        int m_WaveNum;
        Vector3[] m_WavePos;
        Vector4[] m_WaveColor;

        /// <summary>
        /// Initialize Water
        /// </summary>
        /// <param name="graphics">GraphicsDeviceManagerate</param>
        /// <param name="content">ContentManage</param>
        public void Initialize(GraphicsDeviceManager graphics, ContentManager content)
        {
            // Vector2 targets carry two float channels per texel for the simulation state.
            m_Surface = new RenderTarget2D(graphics.GraphicsDevice, 256, 256, 1, SurfaceFormat.Vector2);
            m_Stream = new RenderTarget2D(graphics.GraphicsDevice, 256, 256, 1, SurfaceFormat.Vector2);
            m_OutSurface = new RenderTarget2D(graphics.GraphicsDevice, 256, 256, 1, SurfaceFormat.Vector2);

            m_Control = new RenderTarget2D(graphics.GraphicsDevice, 256, 256, 1, SurfaceFormat.Bgra1010102);
            m_Effect = content.Load<Effect>("Shader\\watereffect");
            Vertices = new VertexPositionTexture[4];
            // 1/512 is half a texel of a 256-wide target; shifting the coordinates by it lines
            // texel centres up with pixel centres when the quad covers the target.
            float Ofst = -1.0f / 512.0f;
            Vertices[0].Position = new Vector3(1.0f, 1.0f, 1.0f);
            Vertices[0].TextureCoordinate = new Vector2(1 - Ofst, 0 - Ofst);
            Vertices[1].Position = new Vector3(1.0f, -1.0f, 1.0f);
            Vertices[1].TextureCoordinate = new Vector2(1 - Ofst, 1 - Ofst);
            Vertices[2].Position = new Vector3(-1.0f, 1.0f, 1.0f);
            Vertices[2].TextureCoordinate = new Vector2(0 - Ofst, 0 - Ofst);
            Vertices[3].Position = new Vector3(-1.0f, -1.0f, 1.0f);
            Vertices[3].TextureCoordinate = new Vector2(0 - Ofst, 1 - Ofst);
            Decl = new VertexDeclaration(graphics.GraphicsDevice, VertexPositionTexture.VertexElements);
            m_Sprite = new SpriteBatch(graphics.GraphicsDevice);

            m_Values = new Vector4(0, 0, 0, 0);
            m_WaveNum = 0;
            m_WavePos = new Vector3[32];
            m_WaveColor = new Vector4[32];
        }

        /// <summary>
        /// Render
        /// </summary>
        /// <param name="graphics">GraphicsDeviceManager</param>
        /// <param name="flag">true=first,false=normal</param>
        public void Render(GraphicsDeviceManager graphics, bool flag)
        {
            // Render overwrites Z and W every call, so only X and Y set through SetValues reach
            // the shader.
            m_Values.Z = Game1.GetRandom(0, 1);
            m_Values.W = Game1.GetRandom(0, 1);

            graphics.GraphicsDevice.RenderState.DepthBufferEnable = false;
            graphics.GraphicsDevice.RenderState.CullMode = CullMode.None;
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            graphics.GraphicsDevice.RenderState.AlphaTestEnable = false;

            graphics.GraphicsDevice.VertexDeclaration = Decl;

            m_Effect.Begin();

            m_Effect.Parameters["v4Values"].SetValue(m_Values);
            m_Effect.Parameters["texNoise"].SetValue(DrawSystem.GetTexture((int)Game1.TextureID.Noise));

            // The normal step feeds the previous results back in: stream first, then surface, then
            // the output copy, so each stage sees its inputs from the last Render.
            if (flag == false)
            {
                m_Effect.Parameters["texSurface"].SetValue(m_SurfaceTex);
                m_Effect.Parameters["texStream"].SetValue(m_StreamTex);
                m_Effect.Parameters["texControl"].SetValue(m_ControlTex);

                Process(graphics, m_Stream, (int)Pass.ProcessStream);
                m_StreamTex = m_Stream.GetTexture();

                Process(graphics, m_Surface, (int)Pass.ProcessSurface);
                m_SurfaceTex = m_Surface.GetTexture();

                Process(graphics, m_OutSurface, (int)Pass.Copy);
                m_OutSurfaceTex = m_OutSurface.GetTexture();

                // Unbound before the control pass, so the previous control texture is not an input
                // while m_Control is the render target.
                m_Effect.Parameters["texControl"].SetValue((Texture)null);

                Control(graphics, m_Control, (int)Pass.PushSurface);
                m_ControlTex = m_Control.GetTexture();
            }
            else
            {
                // With flag true the reset passes start stream and surface from scratch. Pending
                // waves are still drawn into the control target.
                Process(graphics, m_Stream, (int)Pass.ResetStream);
                m_StreamTex = m_Stream.GetTexture();

                Process(graphics, m_Surface, (int)Pass.ResetSurface);
                m_SurfaceTex = m_Surface.GetTexture();

                Process(graphics, m_OutSurface, (int)Pass.Copy);
                m_OutSurfaceTex = m_OutSurface.GetTexture();

                Control(graphics, m_Control, (int)Pass.PushSurface);
                m_ControlTex = m_Control.GetTexture();
            }

            graphics.GraphicsDevice.SetRenderTarget(0, null);

            m_Effect.Parameters["texSurface"].SetValue((Texture)null);
            m_Effect.Parameters["texStream"].SetValue((Texture)null);
            m_Effect.Parameters["texNoise"].SetValue((Texture)null);
            m_Effect.CommitChanges();
            m_Effect.End();
        }

        /// <summary>
        /// Quit
        /// </summary>
        public void Quit()
        {
            m_Sprite.Dispose();

            m_Surface.Dispose();
            m_Stream.Dispose();
            m_OutSurface.Dispose();

            m_Control.Dispose();
            Decl.Dispose();
        }

        /// <summary>
        /// Draws one full-screen quad with the given pass into target, cleared to black first. The
        /// default target is restored afterwards so the caller can call GetTexture on the result.
        /// </summary>
        private void Process(GraphicsDeviceManager graphics, RenderTarget2D target,int pass)
        {
            EffectPass pEffectPass = m_Effect.CurrentTechnique.Passes[pass];

            pEffectPass.Begin();

            graphics.GraphicsDevice.SetRenderTarget(0, target);
            graphics.GraphicsDevice.Clear(Color.Black);

            m_Effect.CommitChanges();
            graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionTexture>(PrimitiveType.TriangleStrip, Vertices, 0, 2);

            pEffectPass.End();

            graphics.GraphicsDevice.SetRenderTarget(0, null);
        }

        /// <summary>
        /// Draws the quad once per queued wave, each with its own height/radius colour and offset.
        /// The offset moves the quad, so each draw stamps a push at that wave's place in the
        /// control target.
        /// </summary>
        private void Control(GraphicsDeviceManager graphics, RenderTarget2D target, int pass)
        {
            EffectPass pEffectPass = m_Effect.CurrentTechnique.Passes[pass];

            pEffectPass.Begin();

            graphics.GraphicsDevice.SetRenderTarget(0, target);
            graphics.GraphicsDevice.Clear(Color.Black);

            m_Effect.CommitChanges();

            for (int Id = 0; Id < m_WaveNum; Id++ )
            {
                m_Effect.Parameters["v4PushColor"].SetValue(m_WaveColor[Id]);
                m_Effect.Parameters["v4Ofst"].SetValue(new Vector4(m_WavePos[Id].X, m_WavePos[Id].Y, 0, 0));
                m_Effect.CommitChanges();
                graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionTexture>(PrimitiveType.TriangleStrip, Vertices, 0, 2);
            }

            // Queued waves affect exactly one Render call and are cleared here.
            m_WaveNum = 0;
            
            pEffectPass.End();

            graphics.GraphicsDevice.SetRenderTarget(0, null);
        }

        public Texture2D GetSurfaceTexture()
        {
            return m_SurfaceTex;
        }

        public Texture2D GetOutSurfaceTexture()
        {
            return m_OutSurfaceTex;
        }

        public Texture2D GetStreamTexture()
        {
            return m_StreamTex;
        }

        public Texture2D GetControlTex()
        {
            return m_ControlTex;
        }

        public void SetValues(float x, float y, float z, float w)
        {
            m_Values.X = x;
            m_Values.Y = y;
            m_Values.Z = z;
            m_Values.W = w;
        }

        /// <summary>
        /// Queues a push for the next Render call. Up to 32 fit, and further calls are ignored
        /// until Render empties the queue.
        /// </summary>
        public void SetWave(float x, float z, float height, float radius)
        {
            if (m_WaveNum >= m_WavePos.Length)
            {
                return;
            }
            // Maps world x and z to quad offsets: x = 0, z = 0 becomes (-1, 1), and x = -32, z =
            // -32 becomes (0, 0). Only X and Y reach the shader, and height and radius travel in
            // the colour's Y and W.
            m_WavePos[m_WaveNum].X = -(x + 32) / 32;
            m_WavePos[m_WaveNum].Y =  (z + 32) / 32;
            m_WavePos[m_WaveNum].Z = 0.0f;
            m_WaveColor[m_WaveNum] = new Vector4(0.0f, height, 0.0f, radius);
            m_WaveNum++;
        }
    }
}
