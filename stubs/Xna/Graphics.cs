// Stand-in for XNA Framework 3.1 graphics (no registry serves XNA 3.1): no pixels are drawn.
// Effects, targets, buffers and render states accept what the game sets; SpriteBatch keeps
// each frame's 2D picture for the screen trace (see ScreenTrace in Game.cs).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Microsoft.Xna.Framework.Graphics
{
	public struct Color
	{
		public byte R, G, B;
		public byte A;
		public Color(byte r, byte g, byte b) { R = r; G = g; B = b; A = 255; }
		public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
		public static Color Black { get { return new Color(0, 0, 0); } }
		public static Color Gray { get { return new Color(128, 128, 128); } }
		public static Color LightGray { get { return new Color(211, 211, 211); } }
		public static Color Red { get { return new Color(255, 0, 0); } }
		public static Color White { get { return new Color(255, 255, 255); } }
		public static Color Yellow { get { return new Color(255, 255, 0); } }
	}

	public enum Blend { Zero, One, SourceAlpha, InverseSourceAlpha }
	[Flags] public enum ClearOptions { Target = 1, DepthBuffer = 2, Stencil = 4 }
	public enum CompareFunction { Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
	public enum CullMode { None, CullClockwiseFace, CullCounterClockwiseFace }
	public enum DepthFormat { Depth24 }
	public enum FillMode { Solid, WireFrame }
	public enum PresentInterval { Default, One, Two, Immediate }
	public enum PrimitiveType { PointList, LineList, TriangleList, TriangleStrip }
	public enum RenderTargetUsage { DiscardContents, PreserveContents }
	public enum SpriteBlendMode { None, AlphaBlend, Additive }
	public enum SpriteEffects { None }
	public enum SurfaceFormat { Rgba32, Bgr32, Bgra1010102, Rgba1010102, Vector2 }
	public enum VertexElementFormat { Single, Vector2, Vector3, Vector4, Color }
	public enum VertexElementMethod { Default }
	public enum VertexElementUsage { Position, Color, PointSize, TextureCoordinate, Normal }

	public class GraphicsResource : IDisposable
	{
		public string Name;
		/// <summary>
		/// Dispose does nothing here, while in XNA it frees the device resource and sets
		/// IsDisposed.
		/// </summary>
		public void Dispose() { }
	}

	public class Texture : GraphicsResource { }
	public class Texture2D : Texture { }
	public class SpriteFont { public string Name; }

	public class RenderTarget : GraphicsResource { }
	public class RenderTarget2D : RenderTarget
	{
		Texture2D m_Texture = new Texture2D();
		public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format) { }
		public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format, RenderTargetUsage usage) { }
		/// <summary>
		/// Each call returns the same unnamed Texture2D, so sprites drawn from a render target
		/// reach the screen trace as an empty name before the @. In XNA, GetTexture gives the
		/// target's rendered contents.
		/// </summary>
		public Texture2D GetTexture() { return m_Texture; }
	}

	public class DepthStencilBuffer : GraphicsResource
	{
		public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format) { }
	}

	public class PresentationParameters
	{
		public SurfaceFormat BackBufferFormat { get; set; }
		public int BackBufferWidth { get; set; }
		public int BackBufferHeight { get; set; }
		public int FullScreenRefreshRateInHz { get; set; }
		public bool IsFullScreen { get; set; }
		public PresentInterval PresentationInterval { get; set; }
	}

	public class RenderState
	{
		public bool AlphaBlendEnable { get; set; }
		public bool AlphaTestEnable { get; set; }
		public CompareFunction AlphaFunction { get; set; }
		public bool DepthBufferEnable { get; set; }
		public bool DepthBufferWriteEnable { get; set; }
		public CompareFunction DepthBufferFunction { get; set; }
		public CullMode CullMode { get; set; }
		public FillMode FillMode { get; set; }
		public Blend SourceBlend { get; set; }
		public Blend DestinationBlend { get; set; }
		public bool PointSpriteEnable { get; set; }
		public float PointSize { get; set; }
	}

	public class SamplerState { public float MipMapLevelOfDetailBias { get; set; } }
	public class SamplerStateCollection
	{
		SamplerState[] m_States = { new SamplerState(), new SamplerState(), new SamplerState(), new SamplerState() };
		public SamplerState this[int index] { get { return m_States[index]; } }
	}

	public class VertexStream { public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride) { } }
	public class VertexStreamCollection
	{
		VertexStream[] m_Streams = { new VertexStream(), new VertexStream() };
		public VertexStream this[int index] { get { return m_Streams[index]; } }
	}

	public class GraphicsDevice
	{
		public GraphicsDevice(PresentationParameters parameters) { PresentationParameters = parameters; }
		public PresentationParameters PresentationParameters { get; private set; }
		public RenderState RenderState { get; } = new RenderState();
		public SamplerStateCollection SamplerStates { get; } = new SamplerStateCollection();
		public VertexStreamCollection Vertices { get; } = new VertexStreamCollection();
		public VertexDeclaration VertexDeclaration { get; set; }
		public IndexBuffer Indices { get; set; }
		public DepthStencilBuffer DepthStencilBuffer { get; set; }
		public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget) { }
		public void Clear(Color color) { }
		public void Clear(ClearOptions options, Vector4 color, float depth, int stencil) { }
		public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct { }
		public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) { }
	}

	public class EffectParameter
	{
		public void SetValue(Vector3 value) { }
		public void SetValue(Vector4 value) { }
		public void SetValue(Matrix value) { }
		public void SetValue(Matrix[] value) { }
		public void SetValue(Texture value) { }
	}
	public class EffectParameterCollection
	{
		Dictionary<string, EffectParameter> m_Params = new Dictionary<string, EffectParameter>();
		public EffectParameter this[string name]
		{
			get
			{
				EffectParameter p;
				// XNA gives null for a parameter name the effect lacks, while here any name makes
				// and keeps a new parameter that ignores its values, so a misspelled name never
				// fails.
				if (!m_Params.TryGetValue(name, out p)) m_Params[name] = p = new EffectParameter();
				return p;
			}
		}
	}
	public class EffectPass { public void Begin() { } public void End() { } }
	public class EffectPassCollection
	{
		List<EffectPass> m_Passes = new List<EffectPass>();
		public EffectPass this[int index]
		{
			get
			{
				while (m_Passes.Count <= index) m_Passes.Add(new EffectPass());
				return m_Passes[index];
			}
		}
	}
	public class EffectTechnique { public EffectPassCollection Passes { get; } = new EffectPassCollection(); }

	public class Effect : GraphicsResource
	{
		public EffectTechnique CurrentTechnique { get; } = new EffectTechnique();
		public EffectParameterCollection Parameters { get; } = new EffectParameterCollection();
		public void Begin() { }
		public void End() { }
		public void CommitChanges() { }
	}

	public class BasicEffect : Effect
	{
		public Vector3 DiffuseColor { get; set; } = new Vector3(1.0f, 1.0f, 1.0f);
		public float SpecularPower { get; set; } = 16.0f;
	}

	public class IndexBuffer : GraphicsResource { }
	public class VertexBuffer : GraphicsResource
	{
		// A blank placeholder holds no vertices: elementCount is always 0 for it.
		public void GetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride) where T : struct { }
	}

	public struct VertexElement
	{
		public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex) { }
	}
	public class VertexDeclaration : GraphicsResource
	{
		public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { }
	}

	public struct VertexPositionColor
	{
		public Vector3 Position;
		public Color Color;
		public VertexPositionColor(Vector3 position, Color color) { Position = position; Color = color; }
	}
	public struct VertexPositionTexture
	{
		public Vector3 Position;
		public Vector2 TextureCoordinate;
		public static readonly VertexElement[] VertexElements =
		{
			new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
			new VertexElement(0, 12, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
		};
	}
	public struct VertexPositionNormalTexture
	{
		public Vector3 Position;
		public Vector3 Normal;
		public Vector2 TextureCoordinate;
	}

	// A blank model: one mesh with one part, no vertices and a white BasicEffect.
	public class ModelMeshPart
	{
		public Effect Effect { get; } = new BasicEffect();
		public int VertexStride { get { return 12; } }
		public VertexDeclaration VertexDeclaration { get { return null; } }
		public int BaseVertex { get { return 0; } }
		public int NumVertices { get { return 0; } }
		public int StartIndex { get { return 0; } }
		public int PrimitiveCount { get { return 0; } }
	}
	public class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
	{
		public ModelMeshPartCollection(IList<ModelMeshPart> list) : base(list) { }
	}
	public class ModelMesh
	{
		public IndexBuffer IndexBuffer { get; } = new IndexBuffer();
		public VertexBuffer VertexBuffer { get; } = new VertexBuffer();
		public ModelMeshPartCollection MeshParts { get; } = new ModelMeshPartCollection(new[] { new ModelMeshPart() });
	}
	public class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
	{
		public ModelMeshCollection(IList<ModelMesh> list) : base(list) { }
	}
	public class Model
	{
		public string Name;
		public ModelMeshCollection Meshes { get; } = new ModelMeshCollection(new[] { new ModelMesh() });
	}

	public class SpriteBatch : GraphicsResource
	{
		public SpriteBatch(GraphicsDevice graphicsDevice) { }
		public void Begin() { }
		public void Begin(SpriteBlendMode blendMode) { }
		public void End() { }
		public void Draw(Texture2D texture, Vector2 position, Color color)
		{
			// XNA throws InvalidOperationException for Draw or DrawString outside Begin and End,
			// while this stub records at any time and drops the color. Num rounds halves to even,
			// so 2.5 prints as 2 and 3.5 as 4.
			ScreenTrace.Add(texture.Name + "@" + Num(position.X) + "," + Num(position.Y));
		}
		public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
		{
			Rectangle r = destinationRectangle;
			ScreenTrace.Add(texture.Name + "@" + r.X + "," + r.Y + "," + r.Width + "," + r.Height);
		}
		public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
		{
			ScreenTrace.Add("\"" + text + "\"@" + Num(position.X) + "," + Num(position.Y));
		}
		static string Num(float v) { return ((int)Math.Round(v)).ToString(CultureInfo.InvariantCulture); }
	}
}
