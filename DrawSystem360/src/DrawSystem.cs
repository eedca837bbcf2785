/*
 * Collects one frame's model, sprite and line draw requests in fixed-size static arrays, then
 * renders them in Render through a multi-pass effect. The stages are a light-space shadow map, the
 * opaque and transparent scene, an additive glare target blurred across four shrinking buffers,
 * and a star filter, composited onto the screen at the end. Callers run Initialize once, load
 * models and textures by integer id, and queue requests with DrawModel, Sprite, Line and related
 * calls before calling Render. Update advances the random value and frame counter passed to the
 * shader. In split-screen mode the same queued requests are rendered from two cameras into
 * separate half-size targets, which are then placed side by side.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System.Diagnostics;		// for Debug

namespace DrawSystem360
{
	/// <summary>
	/// All state is static and shared by every caller, and every member except Initialize assumes
	/// Initialize has already created the arrays, render targets and effect.
	/// </summary>
	public class DrawSystem
	{
		/// <summary>
		/// Capacities of the fixed arrays. DrawReqMax is the request limit per pass and is the
		/// second dimension of m_DrawReq. PSPMax sizes the sprite queue and LineMax the line queue.
		/// Requests past a limit are dropped without any error.
		/// </summary>
		public enum ConstantValue {
			DrawReqMax				= 128,		//!< 描画もーどが最大何種類あるか.
			ModelMax				= 256,		//!< モデルは最大いくつ.
			TextureMax				= 256,		//!< テクスチャは最大いくつ.
			PSPMax					= 4096,		//!< スプライトは最大いくつ.
			LineMax					= 1024,		//!< 線は最大いくつ.
		};

		//! シェーダタイプ.
		public enum ShaderPass {
			/// <summary>
			/// Each value is used directly as an index into m_Effect.CurrentTechnique.Passes and
			/// into the request arrays. The order here therefore has to match the pass order of the
			/// loaded effect's current technique. Max is only a count, used to size those arrays.
			/// </summary>
			SimpleTexture = 0,				//!< 単純にテクスチャを表示する.
			GlareTexture,					//!< グレア処理をする時のテクスチャ.
			Barrier,						//!< バリア用.
			MColor,							//!< 乗算色.
			Reflect,						//!< 反射用.
			Shadow,							//!< 影用.
			ShadowMask,						//!< 影の強さ計算.
			PreStar,						//!< 星のかがやきの前段部
			Star,							//!< 星.
			Copy,							//!< 単純にテクスチャしてバックバッファに描く.
			SoftH,							//!< 横方向にソフトイメージ.
			SoftV,							//!< 縦方向にソフトイメージ.
			SoftH2,							//!< 横方向にソフトイメージ(強め).
			SoftV2,							//!< 縦方向にソフトイメージ(強め).
			Point,							//!< ポイント型の光.
			PointTex,						//!< ポイント型の光(テクスチャが重なる時用.
			PointSplash,					//!< ポイント型の光(飛沫).
			Last,							//!< 全部あわせて最後に描く.
			LastDash,						//!< 高速化.
			Trans,							//!< 部分的に透明かした乗算色.
			TransRainbow,					//!< 部分的に透明かした乗算色(虹色用).
			LightTex,						//!< テクスチャの光の描画.
			Line,							//!< ライン.
			Motion,							//!< モーション用.
			MotionShadow,					//!< モーション用(Shadow).
			MotionParts,					//!< モーション用.
			MotionPartsShadow,				//!< モーション用(Shadow).
			BlurFilter,						//!< ブラー用.
			BlurFilter2,					//!< ブラー用2.
			Glare,							//!< グレア.
			Merge,							//!< 合成.
			Map03,							//!< 山.
			Water,							//!< 水.
			Quad,							//!< クアッド.
			Edge,							//!< エッジ.
			Edge2,							//!< エッジ2.
			Map01,							//!< マップ1.
			Map02,							//!< マップ2.
			Max,
		};

		//! 描画リクエスト
		struct DrawReqSt {
			/// <summary>
			/// Selects an entry of m_Model. If that slot holds no model, RenderPass still sets this
			/// request's shader parameters but draws no geometry for it.
			/// </summary>
			public int					ModelIndex;			//!< モデルインデックス.
			public Matrix				WorldMatrix;		//!< ワールドマトリクス.
			/// <summary>
			/// Indices into m_Texture. RenderPass binds one only when it is greater than 0, so 0
			/// leaves whichever texture the previous request bound in that slot.
			/// </summary>
			public int					Texture0;			//!< テクスチャインデックス(0枚め).
			public int					Texture1;			//!< テクスチャインデックス(1枚め).
			/// <summary>
			/// Bound only when non-null, so a null entry keeps whatever an earlier request bound in
			/// that vertex-texture slot.
			/// </summary>
			public Texture2D			VTexture0;			//!< バーテックステクスチャ(0枚め).
			public Texture2D			VTexture1;			//!< バーテックステクスチャ(1枚め).
			public Texture2D			VTexture2;			//!< バーテックステクスチャ(2枚め).
			/// <summary>
			/// Used by CheckDraw as the bounding radius; a negative value turns the visibility test
			/// off.
			/// </summary>
			public float				Radius;				//!< 描画範囲.
			public Vector4				Param;				//!< 汎用シェーダパラメータ.
			/// <summary>
			/// Multiplied channel by channel with each mesh part's diffuse color in RenderPass.
			/// </summary>
			public Vector3				Color;				//!< 色.
			/// <summary>
			/// When non-null, RenderPass also uploads matViewProj and these matrices as matBones.
			/// </summary>
			public Matrix[]				Bones;				//!< ボーン.
		};

		//! スプライト描画リクエスト.
		struct SpriteReqSt {
			/// <summary>
			/// Chooses between the Rectangle and Vector2 overloads of SpriteBatch.Draw in Render;
			/// Sprite and SpriteRect fill only the field that matches.
			/// </summary>
			public bool					ByRect;				//!< 矩形で描画するか.
			public int					TexID;				//!< テクスチャインデックス.
			public Vector2				Pos;				//!< 場所(ByRect が false).
			public Rectangle			Rect;				//!< 場所(ByRect が true).
			public Color				Color;				//!< 色.
		};

		//! モデル.
		struct ModelSt {
			/// <summary>
			/// Null until LoadModel stores a model in this slot.
			/// </summary>
			public Model				ModelData;			//!< モデルデータ.
		};

		/// <summary>
		/// Must run once before any other member. It allocates the request arrays before
		/// ClearDrawReq touches them, creates both cameras, loads the effect and builds every
		/// render target. Full-view targets are 1600x720. Each split view gets 640x360 targets, and
		/// the two views share one depth buffer of that size. The glare chain halves from 640x360
		/// to 320x180, 160x90 and 80x45.
		/// </summary>
		public static void Initialize(GraphicsDeviceManager graphics, ContentManager content)
		{
			m_NumDrawReq = new int[(int)ShaderPass.Max];
			// The first index is a ShaderPass value and the second a slot below DrawReqMax.
			// m_NumDrawReq holds how many slots of each row are in use.
			m_DrawReq = new DrawReqSt[(int)ShaderPass.Max,(int)ConstantValue.DrawReqMax];
			ClearDrawReq();

			m_Model = new ModelSt[(int)ConstantValue.ModelMax];
			m_Texture = new Texture2D[(int)ConstantValue.TextureMax];
			// Index 0 serves the single view and the left split view; index 1 serves the right
			// split view.
			m_Camera = new Camera[2];
			m_Camera[0] = new Camera();
			m_Camera[0].Initialize(graphics);
			m_Camera[1] = new Camera();
			m_Camera[1].Initialize(graphics);

			m_Effect = content.Load<Effect>("Shader\\Effect");

			m_SplitScreen = false;

			// PreserveContents keeps a target's contents when it is unset and set again.
			// RenderView relies on this when it resolves the opaque scene and then keeps drawing
			// transparent passes onto the same target.
			m_BackBuffer = new RenderTarget2D(graphics.GraphicsDevice, 1600, 720, 1, SurfaceFormat.Rgba32, RenderTargetUsage.PreserveContents);
			m_EffectBuffer = new RenderTarget2D(graphics.GraphicsDevice, 1600, 720, 1, SurfaceFormat.Rgba32, RenderTargetUsage.PreserveContents);
			m_DepthBuffer = new DepthStencilBuffer(graphics.GraphicsDevice, 1600, 720, DepthFormat.Depth24);

			// A single depth buffer serves both split views because they render one after the
			// other, and each main stage clears depth first.
			m_SplitDepthBuffer = new DepthStencilBuffer(graphics.GraphicsDevice, 640, 360, DepthFormat.Depth24);

			m_StarBuffer = new RenderTarget2D(graphics.GraphicsDevice, 320, 180, 1, SurfaceFormat.Rgba32, RenderTargetUsage.PreserveContents);
			// The shadow target is created without PreserveContents. Each blur step covers the
			// whole target with a full-screen quad, so its earlier contents are never needed.
			m_ShadowBuffer = new RenderTarget2D(graphics.GraphicsDevice, 512, 512, 1, SurfaceFormat.Rgba32);
			// Rgba1010102 stores 10 bits per color channel, against 8 in Rgba32, which gives the
			// summed glare more precision.
			m_GlareBuffer0 = new RenderTarget2D(graphics.GraphicsDevice, 640, 360, 1, SurfaceFormat.Rgba1010102, RenderTargetUsage.PreserveContents);
			m_GlareBuffer1 = new RenderTarget2D(graphics.GraphicsDevice, 640/2, 360/2, 1, SurfaceFormat.Rgba1010102, RenderTargetUsage.PreserveContents);
			m_GlareBuffer2 = new RenderTarget2D(graphics.GraphicsDevice, 640/4, 360/4, 1, SurfaceFormat.Rgba1010102, RenderTargetUsage.PreserveContents);
			m_GlareBuffer3 = new RenderTarget2D(graphics.GraphicsDevice, 640/8, 360/8, 1, SurfaceFormat.Rgba1010102, RenderTargetUsage.PreserveContents);
		
			//------- 2画面用.
			m_SpBackBuffer = new RenderTarget2D[2];
			m_SpEffectBuffer = new RenderTarget2D[2];
			m_SpStarBuffer = new RenderTarget2D[2];
			m_SpShadowBuffer = new RenderTarget2D[2];
			m_SpBackBuffer[0] = new RenderTarget2D(graphics.GraphicsDevice, 640, 360, 1, SurfaceFormat.Rgba32, RenderTargetUsage.PreserveContents);
			m_SpEffectBuffer[0] = new RenderTarget2D(graphics.GraphicsDevice, 640, 360, 1, SurfaceFormat.Rgba32, RenderTargetUsage.PreserveContents);
			m_SpStarBuffer[0] = new RenderTarget2D(graphics.GraphicsDevice, 320, 180, 1, SurfaceFormat.Rgba32, RenderTargetUsage.PreserveContents);
			m_SpShadowBuffer[0] = new RenderTarget2D(graphics.GraphicsDevice, 256, 256, 1, SurfaceFormat.Rgba32);
			m_SpBackBuffer[1] = new RenderTarget2D(graphics.GraphicsDevice, 640, 360, 1, SurfaceFormat.Rgba32, RenderTargetUsage.PreserveContents);
			m_SpEffectBuffer[1] = new RenderTarget2D(graphics.GraphicsDevice, 640, 360, 1, SurfaceFormat.Rgba32, RenderTargetUsage.PreserveContents);
			m_SpStarBuffer[1] = new RenderTarget2D(graphics.GraphicsDevice, 320, 180, 1, SurfaceFormat.Rgba32, RenderTargetUsage.PreserveContents);
			m_SpShadowBuffer[1] = new RenderTarget2D(graphics.GraphicsDevice, 256, 256, 1, SurfaceFormat.Rgba32);
			m_SplitBackTexture = new Texture2D[2];
			m_SplitEffectTexture = new Texture2D[2];
			m_SplitStarTexture = new Texture2D[2];

			//------- 頂点定義.
			Vertices = new VertexPositionTexture[4];
			// Full-screen quad in clip space at z = 1, drawn as a two-triangle strip. Texture V
			// runs opposite to Y, so the top edge (Y = 1) samples V = 0.
			Vertices[0].Position = new Vector3(1.0f, 1.0f, 1.0f);
			Vertices[0].TextureCoordinate = new Vector2(1.0f, 0.0f);
			Vertices[1].Position = new Vector3(1.0f, -1.0f, 1.0f);
			Vertices[1].TextureCoordinate = new Vector2(1.0f, 1.0f);
			Vertices[2].Position = new Vector3(-1.0f, 1.0f, 1.0f);
			Vertices[2].TextureCoordinate = new Vector2(0.0f, 0.0f);
			Vertices[3].Position = new Vector3(-1.0f, -1.0f, 1.0f);
			Vertices[3].TextureCoordinate = new Vector2(0.0f, 1.0f);

			//------- 2画面合成用頂点.
			float dxhalf = 0.00625f;
			// dxhalf is half the gap between the split views in clip-space X. Clip space is 2
			// units wide, so on a 1280-pixel-wide target 0.00625 is 4 pixels, leaving an 8-pixel
			// strip between the views.
			SplitVertices0 = new VertexPositionTexture[4];
			// The left view spans X from -1 to -dxhalf and Y from -0.5 to 0.5, the middle half of
			// the height. On a 720-row target that is 360 rows, matching the 640x360 split
			// targets.
			SplitVertices0[0].Position = new Vector3(-dxhalf, 0.5f, 1.0f);
			SplitVertices0[0].TextureCoordinate = new Vector2(1.0f, 0.0f);
			SplitVertices0[1].Position = new Vector3(-dxhalf, -0.5f, 1.0f);
			SplitVertices0[1].TextureCoordinate = new Vector2(1.0f, 1.0f);
			SplitVertices0[2].Position = new Vector3(-1.0f, 0.5f, 1.0f);
			SplitVertices0[2].TextureCoordinate = new Vector2(0.0f, 0.0f);
			SplitVertices0[3].Position = new Vector3(-1.0f, -0.5f, 1.0f);
			SplitVertices0[3].TextureCoordinate = new Vector2(0.0f, 1.0f);
			SplitVertices1 = new VertexPositionTexture[4];
			// The right view mirrors the left one, spanning X from +dxhalf to 1.
			SplitVertices1[0].Position = new Vector3(1.0f, 0.5f, 1.0f);
			SplitVertices1[0].TextureCoordinate = new Vector2(1.0f, 0.0f);
			SplitVertices1[1].Position = new Vector3(1.0f, -0.5f, 1.0f);
			SplitVertices1[1].TextureCoordinate = new Vector2(1.0f, 1.0f);
			SplitVertices1[2].Position = new Vector3(+dxhalf, 0.5f, 1.0f);
			SplitVertices1[2].TextureCoordinate = new Vector2(0.0f, 0.0f);
			SplitVertices1[3].Position = new Vector3(+dxhalf, -0.5f, 1.0f);
			SplitVertices1[3].TextureCoordinate = new Vector2(0.0f, 1.0f);

			//------- 頂点宣言.
			Decl = new VertexDeclaration(graphics.GraphicsDevice, VertexPositionTexture.VertexElements);

			//------- 光設定.
			SetLight(0.0f,-1.0f,0.0f);	//	光の向き.
			// Zero adjustment until SetColorAdj is called.
			m_ColorAdj = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);			// 画面色調整.
			// Assigned after the SetLight call above, so this direction is the one in effect when
			// Initialize returns. Normalized, it is about (-0.085, -0.513, 0.854).
			m_LightDir = new Vector3(-0.1f,-0.6f,1.0f);
			m_LightDir.Normalize();

			//------- 乱数初期化.
			m_Random = new Random();
			// Stays fixed until Update draws a new value, so every pass in a frame sees the same
			// number.
			m_RandomValue = (float)m_Random.NextDouble();
			m_Timer = 0;

			//------- スプライト初期化.
			m_SpriteBatch = new SpriteBatch( graphics.GraphicsDevice );
			m_SpriteCount = 0;
			m_SpriteReq = new SpriteReqSt[(int)ConstantValue.PSPMax];
			for(int ii = 0; ii < (int)ConstantValue.PSPMax; ii++)
			{
				m_SpriteReq[ii] = new SpriteReqSt();
			}

			//------- ライン初期化.
			VertexElement[] lineelements = new VertexElement[2]
				{
					new VertexElement(0, 0 , VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0 ),
					new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0 ),
				};
			// Position sits at byte offset 0 and the packed Color at offset 12, right after three
			// 4-byte floats. This matches the layout of VertexPositionColor.
			m_LineDecl = new VertexDeclaration(graphics.GraphicsDevice, lineelements);
			m_LineCount = 0;
			// Two vertices per line, so LineMax lines fill LineMax*2 entries of a LineList.
			m_Line = new VertexPositionColor[(int)ConstantValue.LineMax*2];

			// A negative id keeps the fade overlay off in Render until SetFade supplies a texture.
			m_FadeTexID = -1;
			m_FadeValue = 255;
			m_DashEffect = false;
		}

		/// <summary>
		/// Meant to run once per frame. It draws a new random value in [0, 1) and counts frames,
		/// and RenderView packs both into v4Values.
		/// </summary>
		public static void Update ()
		{
			//------- 乱数更新.
			m_RandomValue = (float)m_Random.NextDouble();
			m_Timer++;
		}

		/// <summary>
		/// Draws one frame: begins the effect, renders one or two views and ends the effect. It
		/// then clears the model request counts, draws and clears the queued sprites, draws text
		/// through DrawText.Render, and adds the fade overlay last. hidesprite only skips drawing
		/// the sprites; they are discarded either way.
		/// </summary>
		public static void Render(GraphicsDeviceManager graphics, bool hidesprite)
		{
			//------- エフェクト開始.
			m_Effect.Begin();

			// In single view, RenderView composites to the screen itself. In split mode each call
			// only leaves its textures in the m_Split* arrays, and the combine happens below.
			if (m_SplitScreen == false)
			{
				RenderView(graphics, m_Camera[0], m_BackBuffer, m_EffectBuffer, m_ShadowBuffer, m_StarBuffer, m_DepthBuffer, 0);
			}
			else
			{
				// Both views read the same request rows, which stay filled until ClearDrawReq runs
				// after both calls.
				RenderView(graphics, m_Camera[0], m_SpBackBuffer[0], m_SpEffectBuffer[0], m_SpShadowBuffer[0], m_SpStarBuffer[0], m_SplitDepthBuffer, 0);
				RenderView(graphics, m_Camera[1], m_SpBackBuffer[1], m_SpEffectBuffer[1], m_SpShadowBuffer[1], m_SpStarBuffer[1], m_SplitDepthBuffer, 1);

				// Restores the full-size depth buffer and targets the screen before the two
				// side-by-side quads are drawn.
				graphics.GraphicsDevice.DepthStencilBuffer = m_DepthBuffer;
				graphics.GraphicsDevice.SetRenderTarget(0, null);
				graphics.GraphicsDevice.Clear(ClearOptions.Target, new Vector4(0.0f, 0.0f, 0.0f, 0.0f), 1.0f, 0);

				EffectPass pass;
				// m_DashEffect is one-shot: it selects LastDash for this frame and is then reset,
				// so callers have to set it every frame to keep it on.
				if (m_DashEffect == true)
				{
					pass = m_Effect.CurrentTechnique.Passes[(int)ShaderPass.LastDash];
					m_DashEffect = false;
				}
				else
				{
					pass = m_Effect.CurrentTechnique.Passes[(int)ShaderPass.Last];
				}
				pass.Begin();
				m_Effect.Parameters["texTexture2"].SetValue((Texture)null);	// one glare buffer serves both views: none here
				// The left view's textures go with SplitVertices0. CommitChanges has to follow
				// each batch of SetValue calls because the pass has already begun.
				m_Effect.Parameters["texBackBuffer"].SetValue(m_SplitBackTexture[0]);
				m_Effect.Parameters["texTextureEff"].SetValue(m_SplitEffectTexture[0]);
				m_Effect.Parameters["texTexture3"].SetValue(m_SplitStarTexture[0]);
				m_Effect.CommitChanges();
				graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, SplitVertices0, 0, 2);
				// The same parameters are replaced with the right view's textures for
				// SplitVertices1.
				m_Effect.Parameters["texBackBuffer"].SetValue(m_SplitBackTexture[1]);
				m_Effect.Parameters["texTextureEff"].SetValue(m_SplitEffectTexture[1]);
				m_Effect.Parameters["texTexture3"].SetValue(m_SplitStarTexture[1]);
				m_Effect.CommitChanges();
				graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, SplitVertices1, 0, 2);
				pass.End();
			}

			//------- エフェクト終了.
			m_Effect.End();

			// Clearing only after both views lets split mode reuse one set of requests. Anything
			// queued from here on belongs to the next frame.
			ClearDrawReq();

			//------- スプライト表示.
			if (hidesprite == false)
			{
				m_SpriteBatch.Begin();
				// Sprites are drawn in the order they were queued, so under SpriteBatch's default
				// settings later ones paint over earlier ones.
				for(int ii = 0; ii < m_SpriteCount; ii++)
				{
					if (m_SpriteReq[ii].ByRect == true)
					{
						m_SpriteBatch.Draw(GetTexture(m_SpriteReq[ii].TexID), m_SpriteReq[ii].Rect, m_SpriteReq[ii].Color);
					}
					else
					{
						m_SpriteBatch.Draw(GetTexture(m_SpriteReq[ii].TexID), m_SpriteReq[ii].Pos, m_SpriteReq[ii].Color);
					}
				}
				m_SpriteBatch.End();
			}
			// Reset even when hidesprite is true, so hidden sprites are not carried into the next
			// frame.
			m_SpriteCount = 0;

			//------- 文字.
			DrawText.Render();

			//------- フェード.
			if (m_FadeValue > 0 && m_FadeTexID >= 0)
			{
				// Uses a fixed 1280x720 rectangle. Tinting with black turns the texture's colors
				// black, and the alpha byte sets the opacity: 255 covers fully and 128 covers
				// about half.
				Rectangle rect = new Rectangle(0, 0, 1280, 720);
				Color col = new Color(0, 0, 0, m_FadeValue);
				m_SpriteBatch.Begin();
				m_SpriteBatch.Draw(GetTexture(m_FadeTexID), rect, col);
				m_SpriteBatch.End();
			}

			// Detaches vertex stream 0 so the last mesh's vertex buffer is not left bound on the
			// device after the frame.
			graphics.GraphicsDevice.Vertices[0].SetSource(null, 0, 0);
		}

		//------- 2画面.
		static bool m_SplitScreen;

		//------- 光設定を渡す.
		public static void SetLight(float x, float y, float z)
		{
			// Normalized so the shader and the shadow camera, placed 75 units back along this
			// vector, get a unit direction. A zero vector would give NaN components.
			m_LightDir = new Vector3(x,y,z);
			m_LightDir.Normalize();
		}

		//------- 星のグレア加減を渡す.
		public static void SetStarColor(float r, float g, float b, float a)
		{
			// Only stored here; the single-view composite uploads it as v4StarColor each frame.
			m_StarColor.X = r;
			m_StarColor.Y = g;
			m_StarColor.Z = b;
			m_StarColor.W = a;
		}

		//------- グレアパラメータを渡す.
		public static void SetGlareParam(float r, float g, float b, float a)
		{
			// Uploaded as v4GlareParam at the start of each view's main stage.
			m_GlareParam.X = r;
			m_GlareParam.Y = g;
			m_GlareParam.Z = b;
			m_GlareParam.W = a;
		}

		//------- 画面色調整を渡す.
		public static void SetColorAdj(float bright, float sat, float gamma, float val)
		{
			// Uploaded as v4ColorAdj by RenderView for every view.
			m_ColorAdj.X = bright;
			m_ColorAdj.Y = sat;
			m_ColorAdj.Z = gamma;
			m_ColorAdj.W = val;
		}

		//------- 描画範囲内にあるか.
		static bool CheckDraw(Vector3 pos, float radius)
		{
			// Visibility test against whichever m_ViewProj and m_ViewVector RenderView set last,
			// so during the shadow stage it tests in light space. A negative radius skips the
			// test.
			if (radius < 0.0f)
				return true;

			// Moves the center back along the view direction by twice the radius and projects that
			// single point. For example, with radius 1 and the view looking down +Z, it tests the
			// point 2 units beyond the center. The request is culled if that point lies at or past
			// the far plane, or outside [-1, 1] in clip X or Y.
			Vector3 back = pos + m_ViewVector * radius * 2.0f;
			Vector4 ppos = Vector4.Transform(back, m_ViewProj);
			// The perspective divide yields normalized device coordinates; W is 1 for the
			// orthographic shadow projection.
			ppos = ppos / ppos.W;
			if (ppos.Z >= 1.0f)
				return false;
			if (ppos.X > 1.0f || ppos.X < -1.0f)
				return false;
			if (ppos.Y > 1.0f || ppos.Y < -1.0f)
				return false;

			return true;
		}

		static Effect					m_Effect;			//!< シェーダエフェクト.
		static int						[]m_NumDrawReq;		//!< 描画リクエスト数.
		static DrawReqSt				[,]m_DrawReq;		//!< 描画リクエスト.
		static ModelSt					[]m_Model;			//!< モデル.
		static Texture2D				[]m_Texture;		//!< テクスチャ.
		static RenderTarget2D			m_BackBuffer;		//!< バックバッファ.
		static RenderTarget2D			m_EffectBuffer;		//!< エフェクトバッファ.
		static RenderTarget2D			m_StarBuffer;		//!< 星バッファ.
		static RenderTarget2D			m_ShadowBuffer;		//!< 影バッファ.
		static RenderTarget2D			m_GlareBuffer0;		//!< グレア初期.
		static RenderTarget2D			m_GlareBuffer1;		//!< グレア小.
		static RenderTarget2D			m_GlareBuffer2;		//!< グレア中.
		static RenderTarget2D			m_GlareBuffer3;		//!< グレア大.
		static RenderTarget2D			[]m_SpBackBuffer;		//!< バックバッファ.
		static RenderTarget2D			[]m_SpEffectBuffer;		//!< エフェクトバッファ.
		static RenderTarget2D			[]m_SpStarBuffer;		//!< 星バッファ.
		static RenderTarget2D			[]m_SpShadowBuffer;		//!< 影バッファ.
		/// <summary>
		/// Holds the blurred shadow map from the most recent RenderView; GetShadowTexture returns
		/// it.
		/// </summary>
		static Texture2D				m_ShadowTexture;	//!< 影縮小.
		/// <summary>
		/// In split mode this still receives the opaque-only resolve of the view being rendered.
		/// The glare Merge and PreStar passes sample it.
		/// </summary>
		static Texture2D				m_BackTexture;		//!< バックバッファテクスチャ.
		static Texture2D				m_EffectTexture;	//!< エフェクトバッファテクスチャ.
		static Texture2D				m_GlareTexture;		//!< グレア最終.
		static VertexPositionTexture	[]Vertices;			//!< 合成用頂点.

		static Texture2D				[]m_SplitBackTexture;		//!< バックバッファテクスチャ.
		static Texture2D				[]m_SplitEffectTexture;		//!< エフェクトバッファテクスチャ.
		static Texture2D				[]m_SplitStarTexture;		//!< 星.
		static VertexPositionTexture	[]SplitVertices0;			//!< 2画面合成用頂点.
		static VertexPositionTexture	[]SplitVertices1;			//!< 2画面合成用頂点.
		static VertexDeclaration		Decl;				//!< 合成用頂点宣言.

		//------- 影用.
		static DepthStencilBuffer		m_DepthBuffer;		//!< 深度バッファ.
		static DepthStencilBuffer		m_SplitDepthBuffer;		//!< 深度バッファ.
		/// <summary>
		/// Shared between RenderView and CheckDraw. It holds the light-space matrix during the
		/// shadow stage and the camera's view-projection afterwards.
		/// </summary>
		static Matrix					m_ViewProj;			//!< ビューマトリクス.
		static Vector3					m_ViewVector;		//!< ビューベクトル.
		static Vector4					m_ColorAdj;			//!< 画面色合い調整.
		static Vector4					m_StarColor;		//!< 星の色.
		static Vector3					m_LightDir;			//!< 光の向き.
		static Vector4					m_GlareParam;		//!< グレアパラメータ.
		/// <summary>
		/// Incremented by Update. Only its low 8 bits reach the shader, so that value wraps every
		/// 256 frames.
		/// </summary>
		static int						m_Timer;			//!< タイマー.
		static float					m_RandomValue;		//!< ランダム.
		static Random					m_Random;			//!< ランダム.

		//------- 汎用変数.
		public static Camera[] m_Camera;					//!< カメラ.

		//------- スプライト.
		static SpriteBatch				m_SpriteBatch;		//!< スプライト.
		/// <summary>
		/// Number of queued sprites; Render resets it.
		/// </summary>
		static int						m_SpriteCount;		//!< スプライト数.
		static SpriteReqSt				[]m_SpriteReq;		//!< リクエスト.

		//------- ライン.
		static VertexDeclaration		m_LineDecl;			//!< ライン用宣言.
		/// <summary>
		/// Reset at the end of each RenderView's line step, so in split mode only the first view
		/// draws the queued lines.
		/// </summary>
		static int						m_LineCount;		//!< ライン数.
		static VertexPositionColor		[]m_Line;			//!< ライン.

		//------- フェード.
		static byte						m_FadeValue;		//!< フェード.
		static int						m_FadeTexID;		//!< フェード.

		//------- 汎用変数.
		public static bool				m_DashEffect;		//!< 高速化.

		//! モデルを渡す.
		public static void LoadModel(int id, Model model)
		{
			// Checked only by the array itself: an id outside 0 to 255 throws
			// IndexOutOfRangeException.
			m_Model[id].ModelData = model;
		}

		//! テクスチャを渡す.
		public static void LoadTexture(int id, Texture2D tex)
		{
			// Slot 0 can be stored, but RenderPass never binds index 0 as Texture0 or Texture1.
			m_Texture[id] = tex;
		}

		//! 描画リクエスト.
		public static void DrawModel(int idx, ShaderPass pass, Matrix mat, int tex0, int tex1, Texture2D vtex0, Texture2D vtex1, float radius)
		{
			// Shorthand for the param overload with param (1, 1, 1, 0).
			DrawModel(idx, pass, mat, tex0, tex1, vtex0, vtex1, radius, new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
		}

		//! 描画リクエスト.
		public static void DrawModelColor(int idx, ShaderPass pass, Matrix mat, int tex0, int tex1, Texture2D vtex0, Texture2D vtex1, float radius, Vector4 param, Vector3 color)
		{
			// Same as the param overload, but with a caller-chosen color tint. The request is
			// dropped silently when this pass already holds DrawReqMax (128) requests.
			int pass_ = (int)pass;
			if (m_NumDrawReq[pass_] < (int)ConstantValue.DrawReqMax)
			{
				m_DrawReq[pass_,m_NumDrawReq[pass_]].ModelIndex = idx;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].WorldMatrix = mat;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Texture0 = tex0;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Texture1 = tex1;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].VTexture0 = vtex0;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].VTexture1 = vtex1;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].VTexture2 = null;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Radius = radius;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Param = param;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Color = color;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Bones = null;

				// The count advances only after every field is written. ClearDrawReq later sets it
				// back to 0, so the slot is reused the next frame.
				m_NumDrawReq[pass_]++;
			}
		}

		//! 描画リクエスト.
		public static void DrawModel(int idx, ShaderPass pass, Matrix mat, int tex0, int tex1, Texture2D vtex0, Texture2D vtex1, float radius, Vector4 param)
		{
			int pass_ = (int)pass;
			if (m_NumDrawReq[pass_] < (int)ConstantValue.DrawReqMax)
			{
				m_DrawReq[pass_,m_NumDrawReq[pass_]].ModelIndex = idx;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].WorldMatrix = mat;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Texture0 = tex0;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Texture1 = tex1;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].VTexture0 = vtex0;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].VTexture1 = vtex1;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].VTexture2 = null;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Radius = radius;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Param = param;
				// White leaves each mesh part's diffuse color unchanged in RenderPass.
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Color = new Vector3(1.0f, 1.0f, 1.0f);
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Bones = null;

				m_NumDrawReq[pass_]++;
			}
		}

		/// <summary>
		/// The only overload that fills VTexture2, and so the only way for a request to bind
		/// texVertexTexture3.
		/// </summary>
		public static void DrawModel(int idx, ShaderPass pass, Matrix mat, int tex0, int tex1, Texture2D vtex0, Texture2D vtex1, Texture2D vtex2, float radius, Vector4 param)
		{
			int pass_ = (int)pass;
			if (m_NumDrawReq[pass_] < (int)ConstantValue.DrawReqMax)
			{
				m_DrawReq[pass_,m_NumDrawReq[pass_]].ModelIndex = idx;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].WorldMatrix = mat;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Texture0 = tex0;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Texture1 = tex1;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].VTexture0 = vtex0;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].VTexture1 = vtex1;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].VTexture2 = vtex2;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Radius = radius;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Param = param;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Color = new Vector3(1.0f, 1.0f, 1.0f);
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Bones = null;

				m_NumDrawReq[pass_]++;
			}
		}

		//! 描画リクエスト.
		public static void DrawModel(int idx, ShaderPass pass, Matrix mat, int tex0, int tex1, Texture2D vtex0, Texture2D vtex1, float radius, Vector4 param, Matrix[] bone)
		{
			// Skinned variant. The array reference itself is stored, so changes the caller makes
			// to its elements before Render reach the shader.
			int pass_ = (int)pass;
			if (m_NumDrawReq[pass_] < (int)ConstantValue.DrawReqMax)
			{
				m_DrawReq[pass_,m_NumDrawReq[pass_]].ModelIndex = idx;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].WorldMatrix = mat;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Texture0 = tex0;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Texture1 = tex1;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].VTexture0 = vtex0;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].VTexture1 = vtex1;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].VTexture2 = null;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Radius = radius;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Param = param;
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Color = new Vector3(1.0f, 1.0f, 1.0f);
				m_DrawReq[pass_,m_NumDrawReq[pass_]].Bones = bone;
				m_NumDrawReq[pass_]++;
			}
		}

		//! 描画リクエストクリア.
		static void ClearDrawReq()
		{
			// Only the counts are reset; old slot contents stay and are overwritten by the next
			// requests.
			for(int ii = 0; ii < (int)ShaderPass.Max; ii++)
			{
				m_NumDrawReq[ii] = 0;
			}
		}

		//! テクスチャを返す.
		public static Texture2D GetTexture(int id)
		{
			// Returns the slot as stored, which is null if nothing was loaded there.
			return m_Texture[id];
		}

		//! 影テクスチャを返す.
		public static Texture2D GetShadowTexture()
		{
			// Null until the first RenderView runs. After that it holds the shadow map, blurred
			// horizontally and vertically, for the last rendered view.
			return m_ShadowTexture;
		}

		//! モデルを返す.
		public static Model GetModel(int id)
		{
			return m_Model[id].ModelData;
		}

		//! モデル描画の汎用描画.
		static void RenderPass(int passidx, GraphicsDeviceManager graphics)
		{
			// Draws every queued request of one pass inside a single Begin/End of that effect
			// pass. Each request that passes CheckDraw sets its transforms, textures and draw
			// parameters. Each mesh part then gets its color and specular values and is drawn with
			// its own vertex buffer and declaration.
			EffectPass pass = m_Effect.CurrentTechnique.Passes[passidx];
			pass.Begin();
			for(int ii = 0; ii < m_NumDrawReq[passidx]; ii++)
			{
				if (CheckDraw(m_DrawReq[passidx,ii].WorldMatrix.Translation, m_DrawReq[passidx,ii].Radius) == false)
					continue;
				// World times view-projection gives the object-to-clip transform. Which
				// view-projection applies depends on whether RenderView is in its shadow or its
				// main stage.
				Matrix mat = m_DrawReq[passidx,ii].WorldMatrix * m_ViewProj;
				m_Effect.Parameters["matTransform"].SetValue(mat);
				m_Effect.Parameters["matWorld"].SetValue(m_DrawReq[passidx,ii].WorldMatrix);
				// Only indices above 0 are bound, so 0 keeps the previous binding.
				if (m_DrawReq[passidx,ii].Texture0 > 0) {
					m_Effect.Parameters["texTexture0"].SetValue(m_Texture[m_DrawReq[passidx,ii].Texture0]);
				}
				if (m_DrawReq[passidx,ii].Texture1 > 0) {
					m_Effect.Parameters["texTexture1"].SetValue(m_Texture[m_DrawReq[passidx,ii].Texture1]);
				}
				if (m_DrawReq[passidx,ii].VTexture0 != null) {
					m_Effect.Parameters["texVertexTexture"].SetValue(m_DrawReq[passidx,ii].VTexture0);
				}
				if (m_DrawReq[passidx,ii].VTexture1 != null) {
					m_Effect.Parameters["texVertexTexture2"].SetValue(m_DrawReq[passidx,ii].VTexture1);
				}
				if (m_DrawReq[passidx,ii].VTexture2 != null) {
					m_Effect.Parameters["texVertexTexture3"].SetValue(m_DrawReq[passidx,ii].VTexture2);
				}
				m_Effect.Parameters["v4DrawParam"].SetValue(m_DrawReq[passidx,ii].Param);
				// A bias of -1 makes sampler 0 pick one mip level sharper than the default.
				graphics.GraphicsDevice.SamplerStates[0].MipMapLevelOfDetailBias = -1.0f;

				if (m_DrawReq[passidx,ii].Bones != null)
				{
					m_Effect.Parameters["matViewProj"].SetValue(m_ViewProj);
					m_Effect.Parameters["matBones"].SetValue(m_DrawReq[passidx, ii].Bones);
				}

				//------- Modelでないやつはスキップ.
				Model model = m_Model[m_DrawReq[passidx,ii].ModelIndex].ModelData;
				// This request's parameters are already set, but without a model no geometry is
				// drawn for it.
				if (model == null)
					continue;
				foreach (ModelMesh mesh in model.Meshes) {
					// インデックスバッファをセット.
					graphics.GraphicsDevice.Indices = mesh.IndexBuffer;

					foreach (ModelMeshPart part in mesh.MeshParts){
						// The cast requires each mesh part's effect to be a BasicEffect, which the
						// content pipeline assigns by default; any other effect type throws
						// InvalidCastException.
						BasicEffect bef = (BasicEffect)part.Effect;
						// Example: diffuse (0.8, 0.6, 0.4) with request color (1, 0.5, 0) gives
						// v4Color (0.8, 0.3, 0, 1). Alpha is fixed at 1.
						Vector4 col = new Vector4(bef.DiffuseColor.X*m_DrawReq[passidx,ii].Color.X,bef.DiffuseColor.Y*m_DrawReq[passidx,ii].Color.Y,bef.DiffuseColor.Z*m_DrawReq[passidx,ii].Color.Z,1.0f);
						// Specular power is scaled by 0.1 into X, so a power of 20 arrives as 2.
						Vector4 spe = new Vector4(bef.SpecularPower * 0.1f, 0.0f, 0.0f, 0.0f);
						m_Effect.Parameters["v4Color"].SetValue(col);
						m_Effect.Parameters["v4Specular"].SetValue(spe);
						// Required because the pass has already begun; without it the new color
						// and specular values would not reach this draw.
						m_Effect.CommitChanges();
						graphics.GraphicsDevice.Vertices[0].SetSource(mesh.VertexBuffer, 0, part.VertexStride);
						graphics.GraphicsDevice.VertexDeclaration = part.VertexDeclaration;
						graphics.GraphicsDevice.DrawIndexedPrimitives(
							PrimitiveType.TriangleList,
							part.BaseVertex,
							0,
							part.NumVertices,
							part.StartIndex,
							part.PrimitiveCount);
					}
				}
			}
			pass.End();
		}

		//! ブラー用の描画.
		static void Blur(GraphicsDeviceManager graphics, RenderTarget2D tag, Texture2D tex, out Texture2D gettex, int passidx)
		{
			// Draws tex through the given pass as a full-screen quad into tag, then resolves tag
			// into gettex. Passing the texture from tag's own previous resolve, as RenderView
			// does, chains filters on one target. The caller must already have set the quad's
			// vertex declaration.
			EffectPass pass = m_Effect.CurrentTechnique.Passes[passidx];
			pass.Begin();
			graphics.GraphicsDevice.SetRenderTarget(0, tag);
			m_Effect.Parameters["texTexture2"].SetValue(tex);
			m_Effect.CommitChanges();
			graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip,Vertices,0,2);
			graphics.GraphicsDevice.SetRenderTarget(0, null);
			gettex = tag.GetTexture();
			pass.End();
		}

		//! 画面描画.
		static void RenderView(GraphicsDeviceManager graphics, Camera cam, RenderTarget2D tagback, RenderTarget2D tageff, RenderTarget2D tagshadow, RenderTarget2D tagstar, DepthStencilBuffer dbuff, int viewidx)
		{
			// Renders one view in stages. First the light-space shadow map is drawn and blurred
			// twice. The opaque scene, particles and lines go into tagback, followed by
			// transparent passes that sample the resolved opaque scene. Additive glare follows,
			// blurred across four levels, then quad particles into tageff and the star filter into
			// tagstar. In single view it ends with the composite to the screen. viewidx selects
			// the m_Split* slot where split mode stores its results.
			graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
			graphics.GraphicsDevice.RenderState.AlphaTestEnable = false;
			graphics.GraphicsDevice.RenderState.AlphaFunction = CompareFunction.Greater;
			graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
			graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
			graphics.GraphicsDevice.RenderState.DepthBufferFunction = CompareFunction.Less;
			graphics.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
			graphics.GraphicsDevice.RenderState.FillMode = FillMode.Solid;

			//------- グローバル変数をセット.
			EffectPass pass;
			// X is the random value for this frame. Y is the timer's low byte scaled to [0, 1]: a
			// timer of 300 gives 300 & 255 = 44, and 44 / 255 ≈ 0.173.
			Vector4 valu = new Vector4(m_RandomValue, (m_Timer&255)/255.0f, 0.0f, 0.0f);
			m_Effect.Parameters["v3LightDir"].SetValue(m_LightDir);
			m_Effect.Parameters["v3EyePos"].SetValue(cam.Position);
			Vector3 eyedir = cam.Target - cam.Position;
			eyedir.Normalize();
			m_Effect.Parameters["v3EyeDir"].SetValue(eyedir);
			m_Effect.Parameters["v4MapSize"].SetValue(new Vector4(192.0f, 7.0f, 1.0f, 256.0f));
			m_Effect.Parameters["v4ColorAdj"].SetValue(m_ColorAdj);
			m_Effect.Parameters["v4Values"].SetValue(valu);
			graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;

			//------- 影レンダリング #1.
			graphics.GraphicsDevice.SetRenderTarget(0, tagshadow);
			graphics.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, new Vector4(1.0f, 1.0f, 1.0f, 1.0f), 1.0f, 0);
			// The shadow focus is the view direction flattened onto the XZ plane, placed 20 units
			// ahead of the camera. Flattening keeps the focus at eye height however far the camera
			// pitches. A camera looking straight up or down gives a zero vector here.
			Vector3 viewvec = cam.Target - cam.Position;
			viewvec.Y = 0.0f;
			viewvec.Normalize();
			viewvec *= 20.0f;
			viewvec += cam.Position;
			// The light camera sits 75 units back along the light direction and looks at the focus
			// through a 40x40 orthographic box spanning depth 1 to 100. With the default direction
			// and a focus at (0, 5, 20), it is placed near (6.4, 43.5, -44.1).
			Vector3 shadowpos = viewvec - (m_LightDir * 75.0f);
			Matrix shadowview = Matrix.CreateLookAt(shadowpos, viewvec, new Vector3(0.0f,1.0f,0.0f));
			Matrix shadowproj = Matrix.CreateOrthographic(40.0f, 40.0f, 1.0f, 100.0f);
			m_ViewProj = shadowview * shadowproj;
			// CheckDraw culls shadow casters against the light matrix, so the light direction
			// serves as its view vector.
			m_ViewVector = m_LightDir;
			m_Effect.Parameters["matShadow"].SetValue(m_ViewProj);
			// All four shadow-type passes draw into the same target, which was cleared to white
			// with depth 1.
			RenderPass((int)ShaderPass.ShadowMask, graphics);
			RenderPass((int)ShaderPass.Shadow, graphics);
			RenderPass((int)ShaderPass.MotionShadow, graphics);
			RenderPass((int)ShaderPass.MotionPartsShadow, graphics);

			//------- 影レンダリング #2.
			graphics.GraphicsDevice.RenderState.DepthBufferEnable = false;
			graphics.GraphicsDevice.VertexDeclaration = Decl;
			// The target is unset before GetTexture so its contents can be resolved into a texture
			// that can be sampled.
			graphics.GraphicsDevice.SetRenderTarget(0, null);		//レンダーターゲット戻し.
			m_ShadowTexture = tagshadow.GetTexture();
			// Horizontal blur, then vertical. Each reads the last resolve and writes back into the
			// same target.
			pass = m_Effect.CurrentTechnique.Passes[(int)ShaderPass.SoftH];
			pass.Begin();
			graphics.GraphicsDevice.SetRenderTarget(0, tagshadow);
			m_Effect.Parameters["texTexture2"].SetValue(m_ShadowTexture);
			m_Effect.CommitChanges();
			graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip,Vertices,0,2);
			graphics.GraphicsDevice.SetRenderTarget(0, null);
			m_ShadowTexture = tagshadow.GetTexture();
			pass.End();

			pass = m_Effect.CurrentTechnique.Passes[(int)ShaderPass.SoftV];
			pass.Begin();
			graphics.GraphicsDevice.SetRenderTarget(0, tagshadow);
			m_Effect.Parameters["texTexture2"].SetValue(m_ShadowTexture);
			m_Effect.CommitChanges();
			graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip,Vertices,0,2);
			graphics.GraphicsDevice.SetRenderTarget(0, null);
			m_ShadowTexture = tagshadow.GetTexture();
			pass.End();

			//------- メインレンダリング.
			m_Effect.Parameters["v4GlareParam"].SetValue(m_GlareParam);

			// The main stage switches to this view's depth buffer and the camera's
			// view-projection, which also becomes CheckDraw's culling matrix.
			graphics.GraphicsDevice.DepthStencilBuffer = dbuff;
			graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
			graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
			graphics.GraphicsDevice.SetRenderTarget(0, tagback);
			m_Effect.Parameters["texTextureShadow"].SetValue(m_ShadowTexture);
			graphics.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, new Vector4(0.0f, 0.5f, 0.5f, 0.0f), 1.0f, 0);
			m_ViewProj = cam.View * cam.Projection;
			m_Effect.Parameters["matViewProj"].SetValue(m_ViewProj);
			// Receives the inverse of cam.View alone; the projection is not included.
			m_Effect.Parameters["matInvViewProj"].SetValue(Matrix.Invert(cam.View));
			m_ViewVector = cam.Target - cam.Position;
			m_ViewVector.Normalize();
			// Opaque passes run in this fixed order and write depth.
			RenderPass((int)ShaderPass.MColor, graphics);
			RenderPass((int)ShaderPass.LightTex, graphics);
			RenderPass((int)ShaderPass.Reflect, graphics);
			RenderPass((int)ShaderPass.Motion, graphics);
			RenderPass((int)ShaderPass.MotionParts, graphics);
			RenderPass((int)ShaderPass.Edge, graphics);
			RenderPass((int)ShaderPass.Edge2, graphics);
			RenderPass((int)ShaderPass.Map01, graphics);
			RenderPass((int)ShaderPass.Map02, graphics);

			// SimpleTexture tests depth but does not write it, so it cannot hide anything drawn
			// after it.
			graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
			RenderPass((int)ShaderPass.SimpleTexture, graphics);
			graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;

			// Sets matTransform back to the bare view-projection, replacing the last request's
			// world-view-projection that RenderPass left there.
			m_Effect.Parameters["matTransform"].SetValue(m_ViewProj);
			Particle.Render(graphics, m_Effect, (int)ShaderPass.Point);

			//------- ラインとパーティクル.
			if (m_LineCount > 0)
			{
				// Lines use their own declaration. LineList takes m_LineCount primitives from
				// 2*m_LineCount vertices.
				graphics.GraphicsDevice.VertexDeclaration = m_LineDecl;
				pass = m_Effect.CurrentTechnique.Passes[(int)ShaderPass.Line];
				pass.Begin();
				graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, m_Line, 0, m_LineCount);
				pass.End();
			}
			m_LineCount = 0;

			//------- 透過描画.
			graphics.GraphicsDevice.SetRenderTarget(0, null);
			// Resolves the opaque scene so the transparent passes below can sample it through
			// texTexture2 while drawing onto the same preserved target.
			m_BackTexture = tagback.GetTexture();

			graphics.GraphicsDevice.SetRenderTarget(0, tagback);
			m_Effect.Parameters["texTexture2"].SetValue(m_BackTexture);
			graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
			RenderPass((int)ShaderPass.Trans, graphics);
			RenderPass((int)ShaderPass.TransRainbow, graphics);
			Particle.RenderSplash(graphics, m_Effect, (int)ShaderPass.PointSplash);
			RenderPass((int)ShaderPass.Water, graphics);
			graphics.GraphicsDevice.SetRenderTarget(0, null);

			// This resolve includes the transparent passes. In split mode it goes to the per-view
			// slot, and m_BackTexture keeps the opaque-only resolve.
			if (m_SplitScreen == true)
			{
				m_SplitBackTexture[viewidx] = tagback.GetTexture();
			}
			else
			{
				m_BackTexture = tagback.GetTexture();
			}

			//------- グレア描画.
			graphics.GraphicsDevice.SetRenderTarget(0, m_GlareBuffer0);
			// Glare sources accumulate additively (One plus One) with alpha testing on, into a
			// cleared 640x360 target, with depth writes off.
			graphics.GraphicsDevice.Clear(ClearOptions.Target, new Vector4(0.0f, 0.0f, 0.0f, 0.0f), 1.0f, 0);
			graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;

			graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
			graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.One;
			graphics.GraphicsDevice.RenderState.SourceBlend = Blend.One;
			graphics.GraphicsDevice.RenderState.AlphaTestEnable = true;
			RenderPass((int)ShaderPass.Glare, graphics);
			RenderPass((int)ShaderPass.GlareTexture, graphics);
			RenderPass((int)ShaderPass.Barrier, graphics);
			RenderPass((int)ShaderPass.Map03, graphics);
			m_Effect.Parameters["matTransform"].SetValue(m_ViewProj);
			Particle.RenderGlare(graphics, m_Effect, (int)ShaderPass.PointTex);

			graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
			graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
			graphics.GraphicsDevice.RenderState.AlphaTestEnable = false;

			graphics.GraphicsDevice.SetRenderTarget(0, null);
			Texture2D gtex0 = m_GlareBuffer0.GetTexture();
			// Two blur passes on the 640x360 level; the result is resolved into gtex0.
			Blur(graphics, m_GlareBuffer0, gtex0, out gtex0, (int)ShaderPass.SoftV2);
			Blur(graphics, m_GlareBuffer0, gtex0, out gtex0, (int)ShaderPass.SoftH2);
			graphics.GraphicsDevice.RenderState.DepthBufferEnable = false;
			graphics.GraphicsDevice.VertexDeclaration = Decl;

			//------- 次 ---------.
			graphics.GraphicsDevice.SetRenderTarget(0, m_GlareBuffer1);
			// Merge combines the opaque scene and the blurred glare into the 320x180 target, which
			// starts the next level.
			pass = m_Effect.CurrentTechnique.Passes[(int)ShaderPass.Merge];
			pass.Begin();
			m_Effect.Parameters["texTexture2"].SetValue(m_BackTexture);
			m_Effect.Parameters["texTexture3"].SetValue(gtex0);
			m_Effect.CommitChanges();
			graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip,Vertices,0,2);
			pass.End();

			graphics.GraphicsDevice.SetRenderTarget(0, null);
			Texture2D gtex1 = m_GlareBuffer1.GetTexture();
			Blur(graphics, m_GlareBuffer1, gtex1, out gtex1, (int)ShaderPass.SoftV2);
			Blur(graphics, m_GlareBuffer1, gtex1, out gtex1, (int)ShaderPass.SoftH2);

			Texture2D gtex2;
			//------- 次 ---------.
			Blur(graphics, m_GlareBuffer2, gtex1, out gtex2, (int)ShaderPass.BlurFilter);
			Blur(graphics, m_GlareBuffer2, gtex2, out gtex2, (int)ShaderPass.SoftV2);
			Blur(graphics, m_GlareBuffer2, gtex2, out gtex2, (int)ShaderPass.SoftH2);

			//------- 次 ---------.
			Texture2D gtex3;
			Blur(graphics, m_GlareBuffer3, gtex2, out gtex3, (int)ShaderPass.BlurFilter);
			Blur(graphics, m_GlareBuffer3, gtex3, out gtex3, (int)ShaderPass.SoftV2);
			Blur(graphics, m_GlareBuffer3, gtex3, out gtex3, (int)ShaderPass.SoftH2);

			//------- 合成.
			pass = m_Effect.CurrentTechnique.Passes[(int)ShaderPass.BlurFilter2];
			pass.Begin();
			graphics.GraphicsDevice.SetRenderTarget(0, m_GlareBuffer0);
			m_Effect.Parameters["texTexture2"].SetValue(gtex0);
			m_Effect.Parameters["texTexture3"].SetValue(gtex1);
			m_Effect.Parameters["texTexture4"].SetValue(gtex2);
			m_Effect.Parameters["texTexture5"].SetValue(gtex3);
			m_Effect.CommitChanges();
			graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip,Vertices,0,2);
			graphics.GraphicsDevice.SetRenderTarget(0, null);
			m_GlareTexture = m_GlareBuffer0.GetTexture();
			pass.End();

			//------- 最終処理.
			graphics.GraphicsDevice.RenderState.DepthBufferEnable = true;
			// The effect target is cleared to transparent black and holds only the
			// Particle.RenderQuad output.
			graphics.GraphicsDevice.SetRenderTarget(0, tageff);
			graphics.GraphicsDevice.Clear(ClearOptions.Target, new Vector4(0.0f, 0.0f, 0.0f, 0.0f), 1.0f, 0);
			Particle.RenderQuad(graphics, m_Effect, (int)ShaderPass.Quad);
			graphics.GraphicsDevice.SetRenderTarget(0, null);

			if (m_SplitScreen == true)
			{
				m_SplitEffectTexture[viewidx] = tageff.GetTexture();
			}
			else
			{
				m_EffectTexture = tageff.GetTexture();
			}
			graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
			graphics.GraphicsDevice.RenderState.DepthBufferEnable = false;
			graphics.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
			graphics.GraphicsDevice.VertexDeclaration = Decl;
			// Clears the listed texture slots before the star and final passes, so textures bound
			// by the scene passes do not stay attached.
			m_Effect.Parameters["texTexture0"].SetValue((Texture)null);
			m_Effect.Parameters["texTexture1"].SetValue((Texture)null);
			m_Effect.Parameters["texTexture2"].SetValue((Texture)null);
			m_Effect.Parameters["texTexture3"].SetValue((Texture)null);
			m_Effect.Parameters["texBackBuffer"].SetValue((Texture)null);
			m_Effect.Parameters["texVertexTexture"].SetValue((Texture)null);
			m_Effect.Parameters["texVertexTexture2"].SetValue((Texture)null);
			m_Effect.Parameters["texVertexTexture3"].SetValue((Texture)null);
			m_Effect.CommitChanges();

			//------- 星.
			graphics.GraphicsDevice.SetRenderTarget(0, tagstar);
			// PreStar reads m_BackTexture into the 320x180 star target. The Star pass then runs
			// twice, each time sampling the previous resolve and overwriting the target.
			pass = m_Effect.CurrentTechnique.Passes[(int)ShaderPass.PreStar];
			pass.Begin();
			m_Effect.Parameters["texTexture2"].SetValue(m_BackTexture);
			m_Effect.CommitChanges();
			graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip,Vertices,0,2);
			pass.End();
			graphics.GraphicsDevice.SetRenderTarget(0, null);
			Texture2D st0 = tagstar.GetTexture();
			pass = m_Effect.CurrentTechnique.Passes[(int)ShaderPass.Star];
			pass.Begin();
			for(int ii = 0; ii < 2; ii++)
			{
				graphics.GraphicsDevice.SetRenderTarget(0, tagstar);
				m_Effect.Parameters["texTexture2"].SetValue(st0);
				m_Effect.CommitChanges();
				graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip,Vertices,0,2);
				graphics.GraphicsDevice.SetRenderTarget(0, null);
				st0 = tagstar.GetTexture();
			}
			pass.End();

			// In split mode the star result is stored for Render; otherwise this view composites
			// to the screen right away.
			if (m_SplitScreen == true)
			{
				m_SplitStarTexture[viewidx] = tagstar.GetTexture();
			}
			else
			{
				//------- バックバッファへ転送.
				graphics.GraphicsDevice.SetRenderTarget(0, null);
				if (m_DashEffect == true){
					pass = m_Effect.CurrentTechnique.Passes[(int)ShaderPass.LastDash];
					m_DashEffect = false;
				} else {
					pass = m_Effect.CurrentTechnique.Passes[(int)ShaderPass.Last];
				}
				pass.Begin();
				// The composite combines the resolved scene, quad particles, glare and star
				// textures in one full-screen quad.
				m_Effect.Parameters["v4StarColor"].SetValue(m_StarColor);
				m_Effect.Parameters["texBackBuffer"].SetValue(m_BackTexture);
				m_Effect.Parameters["texTextureEff"].SetValue(m_EffectTexture);
				m_Effect.Parameters["texTexture2"].SetValue(m_GlareTexture);
				m_Effect.Parameters["texTexture3"].SetValue(tagstar.GetTexture());
				m_Effect.CommitChanges();
				graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, Vertices, 0, 2);
				pass.End();
			}
		}


		//! スプライト描画to2D.
		public static void Sprite(int id, Vector2 pos, Color color)
		{
			// Silently dropped once PSPMax (4096) sprites are queued for the frame.
			if (m_SpriteCount < m_SpriteReq.Length)
			{
				m_SpriteReq[m_SpriteCount].ByRect = false;
				m_SpriteReq[m_SpriteCount].TexID = id;
				m_SpriteReq[m_SpriteCount].Pos = pos;
				m_SpriteReq[m_SpriteCount].Color = color;
				m_SpriteCount++;
			}
		}

		//! スプライト描画to2D.
		public static void SpriteRect(int id, Rectangle rect, Color color)
		{
			if (m_SpriteCount < m_SpriteReq.Length)
			{
				// Pos keeps the slot's old value, but Render ignores it because ByRect is true.
				m_SpriteReq[m_SpriteCount].ByRect = true;
				m_SpriteReq[m_SpriteCount].TexID = id;
				m_SpriteReq[m_SpriteCount].Rect = rect;
				m_SpriteReq[m_SpriteCount].Color = color;
				m_SpriteCount++;
			}
		}

		//! 2画面設定.
		public static void SetSplit(bool flag)
		{
			// Read by Render and RenderView on the next frame to choose between the single and
			// split cameras and targets.
			m_SplitScreen = flag;
		}

		//! ラインdraw.
		public static void Line(Vector3 pos0, Vector3 pos1, Color col)
		{
			// Each line takes two consecutive vertices: the fourth line (count 3) writes entries 6
			// and 7. Lines past LineMax (1024) in a frame are dropped.
			if (m_LineCount < (int)ConstantValue.LineMax)
			{
				m_Line[m_LineCount * 2] = new VertexPositionColor(pos0, col);
				m_Line[m_LineCount * 2 + 1] = new VertexPositionColor(pos1, col);
				m_LineCount++;
			}
		}

		/// <summary>
		/// texid must name a loaded texture for the overlay to appear. A value of 0 turns it off,
		/// and 255 covers the screen.
		/// </summary>
		public static void SetFade(int texid, byte val)
		{
			m_FadeTexID = texid;
			m_FadeValue = val;
		}
	}
}
