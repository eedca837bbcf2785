/*
 * Collects point-sprite particles in three separate lists (plain, glare and splash) and additive
 * textured quads in a fourth, all in fixed static vertex arrays. Draw, DrawGlare, DrawSplash and
 * DrawQuad append vertices and drop any beyond capacity. Each Render method sets device state,
 * binds a texture, issues one DrawUserPrimitives call with the effect pass the caller picks, and
 * then resets its count, so the lists must be refilled every frame. The vertices reuse
 * VertexPositionNormalTexture: Normal carries the color and TextureCoordinate.X carries the size.
 * Initialize must run before any other call.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrawSystem360
{
    public class Particle
    {
        private enum Constant
        {
            ParticleMax = 4096,
            QuadMax = 128,
        }

        /// <summary>
        /// Vertex layout shared by the three point lists. It reads the 32-byte
        /// VertexPositionNormalTexture as position at offset 0, color at 12 (the Normal field),
        /// point size at 24 (TextureCoordinate.X) and a single texture coordinate at 28
        /// (TextureCoordinate.Y).
        /// </summary>
        static VertexDeclaration m_Decl;
        static int m_Count;
        static VertexPositionNormalTexture[] m_Vertex;
        static int m_GlareCount;
        static VertexPositionNormalTexture[] m_GlareVertex;
        static int m_SplashCount;
        static VertexPositionNormalTexture[] m_SplashVertex;

        /// <summary>
        /// Layout for quads. It matches the struct field for field but reads Normal as color.
        /// </summary>
        static VertexDeclaration m_QuadDecl;
        static int m_QuadCount;
        static VertexPositionNormalTexture[] m_QuadVertex;

        static Texture2D m_Texture;
        static int m_EnvTexIndex;
        static int m_QuadTexIndex;

        static public void Initialize(GraphicsDeviceManager graphics, Texture2D tex)
        {
            // The offsets must match the struct layout exactly. Changing the vertex type or these
            // offsets would make the shader read the wrong fields.
            VertexElement[] elem = new VertexElement[]
            {
                new VertexElement(0, 0,  VertexElementFormat.Vector3,VertexElementMethod.Default,VertexElementUsage.Position,  0),
                new VertexElement(0, 12, VertexElementFormat.Vector3,VertexElementMethod.Default,VertexElementUsage.Color,     0),
                new VertexElement(0, 24, VertexElementFormat.Single, VertexElementMethod.Default,VertexElementUsage.PointSize, 0),
                new VertexElement(0, 28, VertexElementFormat.Single, VertexElementMethod.Default,VertexElementUsage.TextureCoordinate,0),
            };
            m_Decl = new VertexDeclaration(graphics.GraphicsDevice, elem);

            VertexElement[] elem2 = new VertexElement[]
            {
                new VertexElement(0, 0,  VertexElementFormat.Vector3,VertexElementMethod.Default,VertexElementUsage.Position,0),
                new VertexElement(0, 12, VertexElementFormat.Vector3,VertexElementMethod.Default,VertexElementUsage.Color,   0),
                new VertexElement(0, 24, VertexElementFormat.Vector2,VertexElementMethod.Default,VertexElementUsage.TextureCoordinate,0),
            };
            m_QuadDecl = new VertexDeclaration(graphics.GraphicsDevice, elem2);

            m_Count = 0;
            m_Vertex = new VertexPositionNormalTexture[(int)Constant.ParticleMax];
            m_GlareCount = 0;
            m_GlareVertex = new VertexPositionNormalTexture[(int)Constant.ParticleMax];
            m_SplashCount = 0;
            m_SplashVertex = new VertexPositionNormalTexture[(int)Constant.ParticleMax];

            m_QuadCount = 0;
            // Each quad uses six vertices, two triangles with no index buffer, so 128 quads need
            // 768 slots.
            m_QuadVertex = new VertexPositionNormalTexture[(int)Constant.QuadMax * 6];

            m_Texture = tex;
            m_EnvTexIndex = 0;
            m_QuadTexIndex = 0;
        }

        static public void Render(GraphicsDeviceManager graphics, Effect effect, int passidx)
        {
            if (m_Count > 0)
            {
                // Alpha test with depth test on and depth writes off means particles are hidden by
                // solid geometry but do not hide one another.
                graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                graphics.GraphicsDevice.RenderState.AlphaTestEnable = true;
                graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
                graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
                graphics.GraphicsDevice.RenderState.PointSpriteEnable = true;
                graphics.GraphicsDevice.RenderState.PointSize = 64.0f;

                graphics.GraphicsDevice.VertexDeclaration = m_Decl;
                effect.Parameters["texTexture0"].SetValue(m_Texture);

                EffectPass pass = effect.CurrentTechnique.Passes[passidx];

                pass.Begin();
                effect.CommitChanges();

                graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionNormalTexture>(PrimitiveType.PointList, m_Vertex, 0, m_Count);

                pass.End();

                // Only point sprites and alpha test are switched back off. Depth writes stay
                // disabled, so later draws inherit that unless they set it.
                graphics.GraphicsDevice.RenderState.PointSpriteEnable = false;
                graphics.GraphicsDevice.RenderState.AlphaTestEnable = false;
                // Clearing the count here is what empties the list; the vertex data stays in place
                // and is overwritten next frame.
                m_Count = 0;
            }
        }

        static public void RenderGlare(GraphicsDeviceManager graphics, Effect effect, int passidx)
        {
            // The glare pass sets no blend, depth or alpha-test state of its own, so it draws with
            // whatever state the earlier draw left on the device.
            if (m_GlareCount > 0)
            {
                graphics.GraphicsDevice.RenderState.PointSpriteEnable = true;
                graphics.GraphicsDevice.RenderState.PointSize = 64.0f;

                graphics.GraphicsDevice.VertexDeclaration = m_Decl;
                effect.Parameters["texTexture0"].SetValue(m_Texture);

                EffectPass pass = effect.CurrentTechnique.Passes[passidx];

                pass.Begin();
                effect.CommitChanges();

                graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionNormalTexture>(PrimitiveType.PointList, m_GlareVertex, 0, m_GlareCount);

                pass.End();

                graphics.GraphicsDevice.RenderState.PointSpriteEnable = false;
                // Alpha blending is forced off afterward whatever it was on entry.
                graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                m_GlareCount = 0;
            }
        }

        static public void RenderSplash(GraphicsDeviceManager graphics, Effect effect, int passidx)
        {
            if (m_SplashCount > 0)
            {
                graphics.GraphicsDevice.RenderState.PointSpriteEnable = true;
                graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                graphics.GraphicsDevice.RenderState.PointSize = 64.0f;

                graphics.GraphicsDevice.VertexDeclaration = m_Decl;
                // The texture is looked up at draw time by the index last given to SetEnvTex, not
                // taken from Initialize.
                effect.Parameters["texTexture0"].SetValue(DrawSystem.GetTexture(m_EnvTexIndex));


                EffectPass pass = effect.CurrentTechnique.Passes[passidx];

                pass.Begin();
                effect.CommitChanges();

                graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionNormalTexture>(PrimitiveType.PointList, m_SplashVertex, 0, m_SplashCount);

                pass.End();

                graphics.GraphicsDevice.RenderState.PointSpriteEnable = false;
                m_SplashCount = 0;
            }
        }

        static public void RenderQuad(GraphicsDeviceManager graphics, Effect effect, int passidx)
        {
            if (m_QuadCount > 0)
            {
                // One-to-one blending adds the quad color onto the frame buffer. Blending is left
                // enabled when this method returns.
                graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.One;
                graphics.GraphicsDevice.RenderState.SourceBlend = Blend.One;
                graphics.GraphicsDevice.VertexDeclaration = m_QuadDecl;
                effect.Parameters["texTexture0"].SetValue(DrawSystem.GetTexture(m_QuadTexIndex));

                EffectPass pass = effect.CurrentTechnique.Passes[passidx];

                pass.Begin();
                effect.CommitChanges();

                // The primitive count is in triangles: 3 quads give 6 triangles from 18 vertices.
                graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionNormalTexture>(PrimitiveType.TriangleList, m_QuadVertex, 0, m_QuadCount * 2);

                pass.End();

                m_QuadCount = 0;
            }
        }


        /// <summary>
        /// The size goes into TextureCoordinate.X, which m_Decl presents to the shader as the point
        /// size.
        /// </summary>
        static public void Draw(Vector3 pos, Vector3 color, float size)
        {
            if (m_Count < (int)Constant.ParticleMax)
            {
                m_Vertex[m_Count].Position = pos;
                m_Vertex[m_Count].Normal = color;
                m_Vertex[m_Count].TextureCoordinate.X = size;
                m_Vertex[m_Count].TextureCoordinate.Y = 0.0f;
                ++m_Count;
            }
        }

        static public void DrawGlare(Vector3 pos, Vector3 color, float size)
        {
            if (m_GlareCount < (int)Constant.ParticleMax)
            {
                m_GlareVertex[m_GlareCount].Position = pos;
                m_GlareVertex[m_GlareCount].Normal = color;
                m_GlareVertex[m_GlareCount].TextureCoordinate.X = size;
                m_GlareVertex[m_GlareCount].TextureCoordinate.Y = 0.0f;
                ++m_GlareCount;
            }
        }

        static public void DrawSplash(Vector3 pos, Vector3 color, float size)
        {
            if (m_SplashCount < (int)Constant.ParticleMax)
            {
                m_SplashVertex[m_SplashCount].Position = pos;
                m_SplashVertex[m_SplashCount].Normal = color;
                m_SplashVertex[m_SplashCount].TextureCoordinate.X = size;
                m_SplashVertex[m_SplashCount].TextureCoordinate.Y = 0.0f;
                ++m_SplashCount;
            }
        }

        /// <summary>
        /// Builds a quad from the matrix axes: corners at Translation ± Forward ± Left/Right, so it
        /// lies in the Forward–Right plane and its half-extents equal those vectors' lengths. With
        /// the identity matrix the corners are (-1,0,-1), (1,0,-1), (-1,0,1) and (1,0,1), a 2x2
        /// square in the XZ plane. UV (0,0) sits at the forward-left corner.
        /// </summary>
        static public void DrawQuad(Matrix mat, Vector3 color)
        {
            if (m_QuadCount < (int)Constant.QuadMax)
            {
                int idx = m_QuadCount * 6;

                m_QuadVertex[idx].Position = mat.Translation + mat.Forward + mat.Left;
                m_QuadVertex[idx].Normal = color;
                m_QuadVertex[idx].TextureCoordinate.X = 0.0f;
                m_QuadVertex[idx].TextureCoordinate.Y = 0.0f;
                ++idx;

                m_QuadVertex[idx].Position = mat.Translation + mat.Forward + mat.Right;
                m_QuadVertex[idx].Normal = color;
                m_QuadVertex[idx].TextureCoordinate.X = 1.0f;
                m_QuadVertex[idx].TextureCoordinate.Y = 0.0f;
                ++idx;

                m_QuadVertex[idx].Position = mat.Translation + mat.Backward + mat.Left;
                m_QuadVertex[idx].Normal = color;
                m_QuadVertex[idx].TextureCoordinate.X = 0.0f;
                m_QuadVertex[idx].TextureCoordinate.Y = 1.0f;
                ++idx;

                // The second triangle repeats the back-left and forward-right corners, so both
                // triangles share that diagonal.
                m_QuadVertex[idx].Position = mat.Translation + mat.Backward + mat.Left;
                m_QuadVertex[idx].Normal = color;
                m_QuadVertex[idx].TextureCoordinate.X = 0.0f;
                m_QuadVertex[idx].TextureCoordinate.Y = 1.0f;
                ++idx;

                m_QuadVertex[idx].Position = mat.Translation + mat.Forward + mat.Right;
                m_QuadVertex[idx].Normal = color;
                m_QuadVertex[idx].TextureCoordinate.X = 1.0f;
                m_QuadVertex[idx].TextureCoordinate.Y = 0.0f;
                ++idx;

                m_QuadVertex[idx].Position = mat.Translation + mat.Backward + mat.Right;
                m_QuadVertex[idx].Normal = color;
                m_QuadVertex[idx].TextureCoordinate.X = 1.0f;
                m_QuadVertex[idx].TextureCoordinate.Y = 1.0f;

                m_QuadCount++;
            }
        }

        /// <summary>
        /// Only the index is stored, so the value set last before RenderSplash runs decides the
        /// splash texture for the whole batch.
        /// </summary>
        static public void SetEnvTex(int idx)
        {
            m_EnvTexIndex = idx;
        }

        static public void SetQuadTex(int idx)
        {
            m_QuadTexIndex = idx;
        }

    }
}
