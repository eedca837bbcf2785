/*
 * Holds all state for the one active arena as static data. Initialize sets the lighting and model
 * for the chosen map, samples a 33×33 height grid from the terrain vertices, and sets up the
 * props: eight monoliths on Map01, water plus a 512-slot splash pool on Map02, and water only on
 * Map03. It also sets up the octagonal boundary wall and the three item slots. Update and Render
 * run once per frame after Initialize. GetHeight, CheckObjectColi and the wave methods answer
 * gameplay queries, and the item slots cycle through Delete, Wait and Exist, with network peers
 * kept in step through Battle. Quit releases the state, and Initialize must run again before any
 * other call.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XboxMechShooter
{
	public class Map
	{
		public enum MapID
		{
			Map01,
			Map02,
			Map03
		}

		/// <summary>
		/// One of the three item slots. Mode drives its life cycle, Timer counts frames down, and
		/// UID tags each spawn so that a late DeleteItem for an older spawn in the same slot can be
		/// ignored.
		/// </summary>
		private struct Item
		{
			public Map.ItemMode Mode;

			public int Timer;

			public int UID;

			public Map.ItemID ID;

			public Vector3 Pos;
		}

		/// <summary>
		/// A pooled water droplet. It moves ballistically until it reaches Y = 0 while falling,
		/// then becomes a short ring at the surface. Life of 0 marks the slot as free for
		/// EmitSplash.
		/// </summary>
		private class Splash
		{
			private int m_Life;

			private int m_LifeMax;

			private Vector3 m_Pos;

			private Vector3 m_Speed;

			private Vector3 m_Accel;

			private Vector3 m_Color;

			private float m_Scale0;

			private float m_Scale1;

			/// <summary>
			/// False while the droplet flies; true once it has turned into a surface ring.
			/// </summary>
			private bool m_Wave;

			public void Clear()
			{
				this.m_Life = 0;
			}

			public void Emit(int life, Vector3 pos, Vector3 spd, Vector3 acc, float scl0, float scl1)
			{
				this.m_Life = life;
				this.m_LifeMax = life;
				this.m_Pos = pos;
				this.m_Speed = spd;
				this.m_Accel = acc;
				// The default colour for splashes emitted without an explicit colour.
				this.m_Color = new Vector3(0.878f, 0.878f, 1f);
				this.m_Scale0 = scl0;
				this.m_Scale1 = scl1;
				this.m_Wave = false;
			}

			public void Emit(int life, Vector3 pos, Vector3 spd, Vector3 acc, Vector3 color, float scl0, float scl1)
			{
				this.m_Life = life;
				this.m_LifeMax = life;
				this.m_Pos = pos;
				this.m_Speed = spd;
				this.m_Accel = acc;
				this.m_Color = color;
				this.m_Scale0 = scl0;
				this.m_Scale1 = scl1;
				this.m_Wave = false;
			}

			public void Update()
			{
				// Free slots are skipped, so Update can run over the whole pool each frame.
				if (this.m_Life <= 0)
				{
					return;
				}
				if (!this.m_Wave)
				{
					this.m_Pos += this.m_Speed;
					this.m_Speed += this.m_Accel;
					// Requiring a negative Y speed means a droplet spawned at or just below the
					// surface still rises before it can land. Resetting Life to 10 restarts the
					// fade for the ring phase.
					if (this.m_Pos.Y <= 0f && this.m_Speed.Y < 0f)
					{
						this.m_Pos.Y = 0f;
						this.m_Wave = true;
						this.m_Life = 10;
						this.m_LifeMax = 10;
					}
				}
				// The decrement also runs on the landing frame, so the ring is drawn with Life
				// values 9 down to 1.
				this.m_Life--;
			}

			public void Render()
			{
				if (this.m_Life <= 0)
				{
					return;
				}
				// t starts near 1 and falls toward 0 as the particle ages; for example, Life 15 of
				// 30 gives 0.5.
				float t = (float)this.m_Life / (float)this.m_LifeMax;
				if (!this.m_Wave)
				{
					// Scale blends from scl0 at birth to scl1 at death; with t = 0.5, scl0 = 256
					// and scl1 = 32, the scale is 144.
					float scale = this.m_Scale0 * t + this.m_Scale1 * (1f - t);
					DrawSystem360.Particle.DrawSplash(this.m_Pos, this.m_Color, scale);
					return;
				}
				// The ring grows as t shrinks, from (1.5 − 0.9) = 0.6 up to 1.4 times scl0·0.001,
				// while its brightness fades as t·0.3.
				Matrix matrix = Matrix.CreateScale((1.5f - t) * this.m_Scale0 * 0.001f);
				matrix.Translation = this.m_Pos;
				DrawSystem360.Particle.DrawQuad(matrix, new Vector3(1f, 1f, 1f) * t * 0.3f);
			}

			public bool IsExist()
			{
				return this.m_Life > 0;
			}
		}

		public enum ItemID
		{
			None,
			Tomahawk,
			Phalanx,
			Hornet,
			Bomb,
			PowerUp,
			Mine
		}

		public enum ItemMode
		{
			Wait,
			Exist,
			Delete
		}

		private static Map.MapID m_MapID;

		/// <summary>
		/// Terrain heights sampled every 4 units, covering X and Z from −64 to 64. Index 0 is at
		/// −64 and index 32 is at 64.
		/// </summary>
		private static float[,] m_HeightMap;

		private static Game1.TextureID m_EnvTexID;

		private static float m_WallWidth;

		private static float m_WallPos;

		/// <summary>
		/// The eight corners of the octagonal arena, in order around it. Even-to-odd pairs form the
		/// four diagonal edges.
		/// </summary>
		private static Vector3[] m_WallVtx;

		/// <summary>
		/// A unit direction along each diagonal edge, running from corner 2i to corner 2i+1.
		/// </summary>
		private static Vector3[] m_WallVec;

		private static int m_ItemUID;

		/// <summary>
		/// The item IDs that SetNewItem picks from at random.
		/// </summary>
		private static Map.ItemID[] m_ItemTable;

		private static Map.Item[] m_Item;

		private static bool[] m_MonolithExist;

		private static Matrix[] m_Monolith;

		public static Water m_Water;

		private static Map.Splash[] m_Splash;

		/// <summary>
		/// Per-mover sound throttle used by SetWave, indexed by its idx argument (two slots).
		/// </summary>
		private static float[] m_SplashInterval;

		/// <summary>
		/// The last position SetWave saw for each of its two indices, used to measure horizontal
		/// movement.
		/// </summary>
		private static Vector3[] m_OldPos;

		/// <summary>
		/// The Map03 sky rotation angle, kept within [0, 2π).
		/// </summary>
		private static float m_MapTimer;

		/// <summary>
		/// Steps run in this order: per-map lighting and terrain model, then the height grid taken
		/// from that model, then map-specific props, then walls, then items.
		/// </summary>
		public static void Initialize(Map.MapID mapid)
		{
			Map.m_MapID = mapid;
			Map.m_SplashInterval = new float[2];
			Map.m_SplashInterval[0] = 0f;
			Map.m_SplashInterval[1] = 0f;
			Map.m_OldPos = new Vector3[2];
			Map.m_OldPos[0] = Vector3.Zero;
			Map.m_OldPos[1] = Vector3.Zero;
			Model model;
			switch (Map.m_MapID)
			{
			// Any unrecognised ID is set up as Map01.
			default:
			case Map.MapID.Map01:
			{
				DrawSystem360.DrawSystem.SetColorAdj(1.2f, 0.6f, 1.4f, 1f);
				Vector3 lightdir = new Vector3(-220f, -380f, 609f);
				lightdir.Normalize();
				DrawSystem360.DrawSystem.SetLight(lightdir.X, lightdir.Y, lightdir.Z);
				DrawSystem360.DrawSystem.SetStarColor(1f, 0.8f, 0.6f, 1f);
				DrawSystem360.DrawSystem.SetGlareParam(256f, 0.2f, 1f, 0f);
				Map.m_EnvTexID = Game1.TextureID.Env01;
				model = DrawSystem360.DrawSystem.GetModel((int)Game1.ModelID.Map01);
				break;
			}
			case Map.MapID.Map02:
			{
				DrawSystem360.DrawSystem.SetColorAdj(1.4f, 1f, 1.8f, 1f);
				DrawSystem360.DrawSystem.SetLight(-0.1f, -0.6f, 0.1f);
				DrawSystem360.DrawSystem.SetStarColor(1f, 1f, 1f, 1f);
				DrawSystem360.DrawSystem.SetGlareParam(256f, 2f, 0.75f, 0f);
				Map.m_EnvTexID = Game1.TextureID.Env02;
				model = DrawSystem360.DrawSystem.GetModel((int)Game1.ModelID.Map02);
				DrawSystem360.Particle.SetQuadTex((int)Game1.TextureID.Circle);
				break;
			}
			case Map.MapID.Map03:
			{
				DrawSystem360.DrawSystem.SetColorAdj(1.2f, 0.3f, 1.2f, 1f);
				DrawSystem360.DrawSystem.SetLight(0f, 1f, 0f);
				DrawSystem360.DrawSystem.SetStarColor(1f, 1f, 1f, 1f);
				DrawSystem360.DrawSystem.SetGlareParam(256f, 1f, 0.5f, 0f);
				Map.m_EnvTexID = Game1.TextureID.Env03;
				model = DrawSystem360.DrawSystem.GetModel((int)Game1.ModelID.Map03);
				break;
			}
			}
			DrawSystem360.Particle.SetEnvTex((int)Map.m_EnvTexID);
			// Grid cells that no vertex lands in keep height 0.
			Map.m_HeightMap = new float[33, 33];
			for (int i = 0; i < 33; i++)
			{
				for (int j = 0; j < 33; j++)
				{
					Map.m_HeightMap[i, j] = 0f;
				}
			}
			// Reads the first Vector3 of each vertex, stepping by the vertex stride, from the
			// first part of the first mesh. The terrain height therefore comes from each vertex's
			// leading position data.
			Vector3[] vtx = new Vector3[model.Meshes[0].MeshParts[0].NumVertices];
			model.Meshes[0].VertexBuffer.GetData<Vector3>(0, vtx, 0, model.Meshes[0].MeshParts[0].NumVertices, model.Meshes[0].MeshParts[0].VertexStride);
			for (int k = 0; k < vtx.Length; k++)
			{
				// World to grid mapping: X = −64 gives index 0, X = 10 gives 74/4 = 18.5,
				// truncated to 18. When several vertices fall in one cell, the last one written
				// wins.
				int ix = (int)((vtx[k].X + 64f) / 4f);
				int iz = (int)((vtx[k].Z + 64f) / 4f);
				Map.m_HeightMap[ix, iz] = vtx[k].Y;
			}
			switch (Map.m_MapID)
			{
			default:
			case Map.MapID.Map01:
			{
				// Six floats per monolith: yaw, pitch and roll, then X, Y and Z position. The 48
				// values give the 8 monoliths below.
				float[] monolith = new float[]
				{
					2.839908f,
					0.2969158f,
					-0.01059192f,
					-14.34402f,
					0.5483701f,
					-10.01156f,
					1.016347f,
					0.2023545f,
					0.0548684f,
					-43.42226f,
					1.302269f,
					-43.76981f,
					6.963773f,
					0.2138985f,
					0.0690579f,
					46.96821f,
					2.230374f,
					-26.99129f,
					6.854489f,
					0.1709263f,
					0.09713781f,
					22.68052f,
					2.285825f,
					-29.67011f,
					6.028752f,
					0.007041294f,
					-0.07361142f,
					28.04963f,
					0.447711f,
					12.22267f,
					6.17514f,
					0.257689f,
					0.01005302f,
					7.477331f,
					0.24911f,
					30.78465f,
					2.824277f,
					0.08532456f,
					-0.05604611f,
					-17.44876f,
					1.791419f,
					-32.42655f,
					2.460739f,
					0.2001103f,
					-0.09321145f,
					39.77042f,
					0.5832971f,
					5.249852f
				};
				Map.m_Monolith = new Matrix[8];
				Map.m_MonolithExist = new bool[8];
				for (int l = 0; l < Map.m_Monolith.Length; l++)
				{
					Map.m_MonolithExist[l] = true;
					Map.m_Monolith[l] = Matrix.CreateFromYawPitchRoll(monolith[l * 6], monolith[l * 6 + 1], monolith[l * 6 + 2]);
					Vector3 mpos = new Vector3(monolith[l * 6 + 3], monolith[l * 6 + 4], monolith[l * 6 + 5]);
					// Each monolith is lifted one unit along its own tilted Up axis from the
					// listed position.
					Map.m_Monolith[l].Translation = mpos + Map.m_Monolith[l].Up;
				}
				break;
			}
			case Map.MapID.Map02:
				// The water is primed with a Render call whose flag is true. Update then calls
				// Render with false on every frame.
				Map.m_Water = new Water();
				Map.m_Water.Initialize(Game1.graphics, Program.MyGame.Content);
				Map.m_Water.SetValues(0.25f, 0.25f, 0f, 0f);
				Map.m_Water.Render(Game1.graphics, true);
				// The splash pool exists only here, on Map02. EmitSplash and every method that
				// calls it loop over this array.
				Map.m_Splash = new Map.Splash[512];
				for (int m = 0; m < Map.m_Splash.Length; m++)
				{
					Map.m_Splash[m] = new Map.Splash();
					Map.m_Splash[m].Clear();
				}
				break;
			case Map.MapID.Map03:
				Map.m_Water = new Water();
				Map.m_Water.Initialize(Game1.graphics, Program.MyGame.Content);
				Map.m_Water.SetValues(0.25f, 0.25f, 0f, 0f);
				Map.m_Water.Render(Game1.graphics, true);
				// Map03 restarts its sky rotation. It has water but no splash pool.
				Map.m_MapTimer = 0f;
				break;
			}
			// The arena is a square clipped at ±62.2 on both axes, with its corners cut by
			// diagonal edges from (±25.76, ±62.2) to (±62.2, ±25.76).
			Map.m_WallWidth = 25.7598f;
			Map.m_WallPos = 62.198402f;
			Map.m_WallVtx = new Vector3[8];
			Map.m_WallVtx[0] = new Vector3(Map.m_WallWidth, 0f, Map.m_WallPos);
			Map.m_WallVtx[1] = new Vector3(Map.m_WallPos, 0f, Map.m_WallWidth);
			Map.m_WallVtx[2] = new Vector3(Map.m_WallPos, 0f, -Map.m_WallWidth);
			Map.m_WallVtx[3] = new Vector3(Map.m_WallWidth, 0f, -Map.m_WallPos);
			Map.m_WallVtx[4] = new Vector3(-Map.m_WallWidth, 0f, -Map.m_WallPos);
			Map.m_WallVtx[5] = new Vector3(-Map.m_WallPos, 0f, -Map.m_WallWidth);
			Map.m_WallVtx[6] = new Vector3(-Map.m_WallPos, 0f, Map.m_WallWidth);
			Map.m_WallVtx[7] = new Vector3(-Map.m_WallWidth, 0f, Map.m_WallPos);
			Map.m_WallVec = new Vector3[4];
			// Edge 0 runs from (W, 0, P) to (P, 0, W). Its direction is (P − W, 0, W − P), which
			// normalises to about (0.707, 0, −0.707).
			Map.m_WallVec[0] = Map.m_WallVtx[1] - Map.m_WallVtx[0];
			Map.m_WallVec[0].Normalize();
			Map.m_WallVec[1] = Map.m_WallVtx[3] - Map.m_WallVtx[2];
			Map.m_WallVec[1].Normalize();
			Map.m_WallVec[2] = Map.m_WallVtx[5] - Map.m_WallVtx[4];
			Map.m_WallVec[2].Normalize();
			Map.m_WallVec[3] = Map.m_WallVtx[7] - Map.m_WallVtx[6];
			Map.m_WallVec[3].Normalize();
			// InitItem leaves every slot in Delete, so the first UpdateItem spawns items through
			// SetNewItem, which needs the height grid built above.
			Map.InitItem();
		}

		/// <summary>
		/// Advances the animated parts of the map once per frame. Map01 only updates items.
		/// </summary>
		public static void Update()
		{
			switch (Map.m_MapID)
			{
			case Map.MapID.Map02:
				Map.m_Water.Render(Game1.graphics, false);
				for (int i = 0; i < Map.m_Splash.Length; i++)
				{
					Map.m_Splash[i].Update();
				}
				break;
			case Map.MapID.Map03:
				Map.m_Water.Render(Game1.graphics, false);
				// At 0.003 per frame, one full turn takes about 2094 frames before wrapping.
				Map.m_MapTimer += 0.003f;
				if (Map.m_MapTimer >= GameMath.PI * 2f)
				{
					Map.m_MapTimer -= GameMath.PI * 2f;
				}
				// Adds a random ripple each frame. Positions use the same ×0.48 − 32 mapping that
				// SetWave and SetMap03Wave apply on Map03, so a random X in ±62.2 becomes about
				// −61.9 to −2.1.
				Map.m_Water.SetWave(Game1.GetRandom(-Map.m_WallPos, Map.m_WallPos) * 0.48f - 32f, Game1.GetRandom(-Map.m_WallPos, Map.m_WallPos) * 0.48f - 32f, Game1.GetRandom(0.5f, 5f), Game1.GetRandom(1f, 5f));
				break;
			}
			Map.UpdateItem();
		}

		/// <summary>
		/// Draws the sky, walls, terrain and effects for the active map, then the items on top.
		/// </summary>
		public static void Render()
		{
			switch (Map.m_MapID)
			{
			default:
			case Map.MapID.Map01:
			{
				DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.SkyDome, DrawSystem360.DrawSystem.ShaderPass.SimpleTexture, Matrix.Identity, (int)Game1.TextureID.Sky01, 0, null, null, 100f);
				DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Wall, DrawSystem360.DrawSystem.ShaderPass.Reflect, Matrix.Identity, (int)Map.m_EnvTexID, 0, null, null, 100f, new Vector4(1.5f, 1f, 1f, 0f));
				DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Map01, DrawSystem360.DrawSystem.ShaderPass.Map01, Matrix.Identity, (int)Game1.TextureID.Sand, 0, null, null, 100f);
				DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Map01, DrawSystem360.DrawSystem.ShaderPass.Glare, Matrix.Identity, 0, 0, null, null, -1f);
				// The sun sits 300 units out along a fixed direction whose X and Z are the
				// negatives of Map01's light direction.
				Vector3 sunpos = new Vector3(220f, 137f, -609f);
				sunpos.Normalize();
				sunpos *= 300f;
				DrawSystem360.Particle.DrawGlare(sunpos, new Vector3(4f, 2.6f, 2.4f), 7000f);
				// Only monoliths not yet taken by GetMonolith are drawn, each with both a
				// reflective pass and a shadow pass.
				for (int i = 0; i < Map.m_Monolith.Length; i++)
				{
					if (Map.m_MonolithExist[i])
					{
						DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Monolith, DrawSystem360.DrawSystem.ShaderPass.Reflect, Map.m_Monolith[i], (int)Map.m_EnvTexID, 0, null, null, 2f, new Vector4(1.5f, 1f, 1f, 0f));
						DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Monolith, DrawSystem360.DrawSystem.ShaderPass.Shadow, Map.m_Monolith[i], 0, 0, null, null, 2f);
					}
				}
				break;
			}
			case Map.MapID.Map02:
			{
				DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.SkyDome, DrawSystem360.DrawSystem.ShaderPass.SimpleTexture, Matrix.Identity, (int)Game1.TextureID.Sky02, 0, null, null, 100f, new Vector4(0.8f, 0.5f, 1f, 0f));
				DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.WallWhite, DrawSystem360.DrawSystem.ShaderPass.Reflect, Matrix.Identity, (int)Map.m_EnvTexID, 0, null, null, 100f, new Vector4(0.95f, 1f, 0.5f, 0f));
				// The last Vector4 gets new random values in its first two components every frame.
				DrawSystem360.DrawSystem.DrawModelColor((int)Game1.ModelID.Flat, DrawSystem360.DrawSystem.ShaderPass.Water, Matrix.Identity, (int)Map.m_EnvTexID, (int)Game1.TextureID.WaterMask, Map.m_Water.GetSurfaceTexture(), DrawSystem360.DrawSystem.GetTexture((int)Game1.TextureID.Noise2), 100f, new Vector4(Game1.GetRandom(0f, 1f), Game1.GetRandom(0f, 1f), 0f, 0f), new Vector3(0.85f, 0.92f, 1f));
				DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Map02, DrawSystem360.DrawSystem.ShaderPass.Map02, Matrix.Identity, (int)Game1.TextureID.Grass, (int)Game1.TextureID.Cray, null, null, 100f, new Vector4(0.75f, 1f, 1f, 0f));
				DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Map02, DrawSystem360.DrawSystem.ShaderPass.Glare, Matrix.Identity, 0, 0, null, null, -1f);
				for (int j = 0; j < Map.m_Splash.Length; j++)
				{
					Map.m_Splash[j].Render();
				}
				break;
			}
			case Map.MapID.Map03:
			{
				DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Map03, DrawSystem360.DrawSystem.ShaderPass.Map03, Matrix.Identity, 0, 0, null, null, 100f, new Vector4(1f, 1f, 1f, 0f));
				Matrix world = Matrix.Identity;
				// M42 is the Y translation, so the water copy of the terrain model sits 0.1 units
				// above the solid copy.
				world.M42 = 0.1f;
				DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Map03, DrawSystem360.DrawSystem.ShaderPass.Water, world, (int)Game1.TextureID.Noise, 0, Map.m_Water.GetSurfaceTexture(), null, 100f, new Vector4(8f, Game1.GetRandom(0f, 1f), Game1.GetRandom(0f, 1f), 0.01f));
				DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.Wall2, DrawSystem360.DrawSystem.ShaderPass.GlareTexture, Matrix.Identity, 0, 0, null, null, 100f);
				// The sky dome yaws with m_MapTimer and rocks in pitch by up to ±0.1 radians,
				// three rocks per full turn.
				float pitch = (float)Math.Sin(Map.m_MapTimer * 3f) * 0.1f;
				Matrix world2 = Matrix.CreateFromYawPitchRoll(Map.m_MapTimer, pitch, 0f);
				DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.SkyDome, DrawSystem360.DrawSystem.ShaderPass.SimpleTexture, world2, (int)Game1.TextureID.Sky03, 0, null, null, 100f, new Vector4(1.2f, 0.75f, 1f, 0f));
				break;
			}
			}
			Map.RenderItem();
		}

		/// <summary>
		/// Releases per-map state and stops the music. Initialize must be called again before
		/// Update, Render or any query.
		/// </summary>
		public static void Quit()
		{
			GameSound.StopBGM();
			Map.m_Monolith = null;
			Map.m_HeightMap = null;
			Map.QuitItem();
			if (Map.m_Water != null)
			{
				Map.m_Water.Quit();
				Map.m_Water = null;
			}
			if (Map.m_Splash != null)
			{
				Map.m_Splash = null;
			}
			Map.m_SplashInterval = null;
			Map.m_OldPos = null;
		}

		/// <summary>
		/// Bilinear interpolation over the height grid: blend along Z at both X columns, then blend
		/// across X. For x = 2, z = −5: gx = 16.5 and gz = 14.75, so ix = 16, iz = 14, dx = 0.5 and
		/// dz = 0.75.
		/// </summary>
		public static float GetHeight(float x, float z)
		{
			float gx = (x + 64f) / 4f;
			float gz = (z + 64f) / 4f;
			int ix = (int)gx;
			int iz = (int)gz;
			float dx = gx - (float)ix;
			float dz = gz - (float)iz;
			// Capping ix and iz at 31 keeps ix + 1 and iz + 1 inside the 33-wide array. Because
			// the int cast truncates toward zero, gx between −1 and 0 still gives ix = 0 with a
			// negative dx.
			if (ix < 0 || ix > 31 || iz < 0 || iz > 31)
			{
				return 0f;
			}
			float h00 = Map.m_HeightMap[ix, iz];
			float h01 = Map.m_HeightMap[ix, iz + 1];
			float h10 = Map.m_HeightMap[ix + 1, iz];
			float h11 = Map.m_HeightMap[ix + 1, iz + 1];
			h00 = h00 * (1f - dz) + h01 * dz;
			h10 = h10 * (1f - dz) + h11 * dz;
			return h00 * (1f - dx) + h10 * dx;
		}

		/// <summary>
		/// Returns one normal per grid cell, taken from the three samples at its low corner, so it
		/// does not blend across the cell.
		/// </summary>
		public static Vector3 GetNormal(float x, float z)
		{
			float gx = (x + 64f) / 4f;
			float gz = (z + 64f) / 4f;
			int ix = (int)gx;
			int iz = (int)gz;
			if (ix < 0 || ix > 31 || iz < 0 || iz > 31)
			{
				return new Vector3(0f, 1f, 0f);
			}
			float h00 = Map.m_HeightMap[ix, iz];
			float h01 = Map.m_HeightMap[ix, iz + 1];
			float h10 = Map.m_HeightMap[ix + 1, iz];
			Vector3 vecx = new Vector3(4f, h10 - h00, 0f);
			Vector3 vecz = new Vector3(0f, h01 - h00, 4f);
			// Z cross X gives an upward normal. On flat ground (0, 0, 4) × (4, 0, 0) = (0, 16, 0),
			// which normalises to (0, 1, 0).
			Vector3 result = Vector3.Cross(vecz, vecx);
			result.Normalize();
			return result;
		}

		public static Game1.TextureID GetEnvTexID()
		{
			return Map.m_EnvTexID;
		}

		/// <summary>
		/// Hands out the first remaining monolith's matrix and marks it gone, so each one is
		/// returned at most once. Returns false and the identity matrix once all are taken or when
		/// no monoliths were set up.
		/// </summary>
		public static bool GetMonolith(out Matrix mat)
		{
			if (Map.m_Monolith != null)
			{
				for (int i = 0; i < Map.m_Monolith.Length; i++)
				{
					if (Map.m_MonolithExist[i])
					{
						mat = Map.m_Monolith[i];
						Map.m_MonolithExist[i] = false;
						return true;
					}
				}
			}
			mat = Matrix.Identity;
			return false;
		}

		/// <summary>
		/// Applies the wall correction first. On Map01 it then pushes the result out of each
		/// remaining monolith by the overlap, horizontally only. For radius 1 at distance 1.2, the
		/// push is 0.3.
		/// </summary>
		public static bool CheckObjectColi(Vector3 pos, float radius, out Vector3 newpos)
		{
			bool result = false;
			newpos = pos;
			result = Map.CheckWall(pos, radius, out newpos);
			switch (Map.m_MapID)
			{
			case Map.MapID.Map02:
			case Map.MapID.Map03:
				break;
			default:
				for (int i = 0; i < Map.m_Monolith.Length; i++)
				{
					if (Map.m_MonolithExist[i])
					{
						// Measures from the wall-corrected position, so both corrections add up.
						Vector3 vec = newpos - Map.m_Monolith[i].Translation;
						float dist = vec.Length();
						if (dist < radius + 0.5f)
						{
							vec.Normalize();
							vec *= radius + 0.5f - dist;
							vec.Y = 0f;
							newpos += vec;
							result = true;
						}
					}
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// First clamps to the square ±(m_WallPos − radius). Then it tests the diagonal edges, each
		/// moved inward by radius along the direction from its corner to the origin.
		/// </summary>
		public static bool CheckWall(Vector3 pos, float radius, out Vector3 newpos)
		{
			bool result = false;
			newpos = pos;
			if (newpos.X < -Map.m_WallPos + radius)
			{
				newpos.X = -Map.m_WallPos + radius;
				result = true;
			}
			if (newpos.X > Map.m_WallPos - radius)
			{
				newpos.X = Map.m_WallPos - radius;
				result = true;
			}
			if (newpos.Z < -Map.m_WallPos + radius)
			{
				newpos.Z = -Map.m_WallPos + radius;
				result = true;
			}
			if (newpos.Z > Map.m_WallPos - radius)
			{
				newpos.Z = Map.m_WallPos - radius;
				result = true;
			}
			for (int i = 0; i < 4; i++)
			{
				Vector3 corner = Map.m_WallVtx[i * 2];
				corner.Normalize();
				corner = Map.m_WallVtx[i * 2] - corner * radius;
				Vector3 rel = new Vector3(newpos.X - corner.X, 0f, newpos.Z - corner.Z);
				Vector3 cross = Vector3.Cross(rel, Map.m_WallVec[i]);
				// A non-negative cross Y means the point is beyond this edge. For example, the
				// origin gives about −0.707·(P + W), which is inside. The point is projected onto
				// the edge line, and only the first edge found outside is corrected.
				if (cross.Y >= 0f)
				{
					float along = Vector3.Dot(rel, Map.m_WallVec[i]);
					newpos = corner + Map.m_WallVec[i] * along;
					newpos.Y = pos.Y;
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Used for a tracked mover, selected by idx (0 or 1). Outside Map02, above water, or below
		/// a height of 0.51, it only resets the tracking, forwarding the ripple when on Map03.
		/// Otherwise it ripples the water and, when moving fast enough, sprays splashes.
		/// </summary>
		public static void SetWave(int idx, Vector3 pos, float height, float radius)
		{
			if (Map.m_MapID != Map.MapID.Map02 || pos.Y > 0f || height < 0.51f)
			{
				Map.m_OldPos[idx] = pos;
				Map.m_SplashInterval[idx] = 0f;
				if (Map.m_MapID == Map.MapID.Map03)
				{
					Map.m_Water.SetWave(pos.X * 0.48f - 32f, pos.Z * 0.48f - 32f, height, radius);
				}
				return;
			}
			Map.m_Water.SetWave(pos.X, pos.Z, height, radius);
			Vector3 move = pos - Map.m_OldPos[idx];
			move.Y = 0f;
			float movelen = move.Length();
			// Spray needs a height above 0.7 and more than 0.15 of horizontal movement. The sound
			// then plays only after 2 units of travel have drained m_SplashInterval.
			if (height > 0.7f && movelen > 0.15f)
			{
				if (Map.m_SplashInterval[idx] > 0f)
				{
					Map.m_SplashInterval[idx] -= movelen;
				}
				else
				{
					GameSound.Play("watermove", pos);
					Map.m_SplashInterval[idx] = 2f;
				}
				// Splash amount grows with height: 0.9 gives 16 + 20 = 36 splash and particle
				// pairs. Speed grows with movement: 0.4 gives 0.3.
				int count = 16 + (int)((height - 0.7f) * 100f);
				float speed = movelen * 0.25f + 0.2f;
				// Orients the spray along the horizontal movement, with each drop yawed randomly
				// within ±1.5 radians.
				Matrix m = Matrix.CreateWorld(new Vector3(0f, 0f, 0f), move, new Vector3(0f, 1f, 0f));
				for (int i = 0; i < count; i++)
				{
					Matrix matrix = Matrix.CreateRotationY(Game1.GetRandom(-1.5f, 1.5f));
					matrix *= m;
					Vector3 spd = matrix.Forward * Game1.GetRandom(0.5f, 1.5f) * speed;
					Vector3 dir = spd;
					spd.Y = Game1.GetRandom(0.25f, 1f) * speed;
					dir.Normalize();
					// Each drop starts between −0.25 and 1 times radius/20 along its own
					// horizontal direction.
					Map.EmitSplash(Game1.GetRandomInt(20, 30), pos + Game1.GetRandom(-0.25f, 1f) * dir * radius / 20f, spd, new Vector3(0f, -0.05f, 0f), Game1.GetRandom(256f, 512f), 32f);
					matrix = Matrix.CreateRotationY(Game1.GetRandom(-1.5f, 1.5f));
					matrix *= m;
					spd = matrix.Forward * Game1.GetRandom(0.5f, 1.5f) * speed;
					dir = spd;
					spd.Y = Game1.GetRandom(0.25f, 1f) * speed;
					dir.Normalize();
					GameEffect.EmitParticle(Game1.GetRandomInt(20, 30), pos + Game1.GetRandom(-0.25f, 1f) * dir * radius / 20f, spd, new Vector3(0f, -0.05f, 0f), new Vector3(2f, 2f, 2f), new Vector3(2f, 2f, 2f), Game1.GetRandom(32f, 128f), 16f, false);
				}
			}
			else
			{
				// Slow or shallow calls drain the throttle by 0.25. Once it reaches 0 or below,
				// the next fast move plays the sound.
				Map.m_SplashInterval[idx] -= 0.25f;
			}
			Map.m_OldPos[idx] = pos;
		}

		/// <summary>
		/// On Map02 at or below the surface only, this sprays 256 splash and particle pairs outward
		/// in every direction from half a unit around pos.
		/// </summary>
		public static void LandingEffect(Vector3 pos)
		{
			if (Map.m_MapID != Map.MapID.Map02 || pos.Y > 0f)
			{
				return;
			}
			float speed = 0.5f;
			for (int i = 0; i < 256; i++)
			{
				Matrix matrix = Matrix.CreateRotationY(Game1.GetRandom(0f, GameMath.PI * 2f));
				Vector3 spd = matrix.Forward * Game1.GetRandom(0.25f, 0.75f) * speed;
				Vector3 dir = spd;
				spd.Y = Game1.GetRandom(0.25f, 1f) * speed;
				dir.Normalize();
				Map.EmitSplash(Game1.GetRandomInt(20, 30), pos + dir * 0.5f, spd, new Vector3(0f, -0.05f, 0f), Game1.GetRandom(256f, 512f), 32f);
				matrix = Matrix.CreateRotationY(Game1.GetRandom(0f, GameMath.PI * 2f));
				spd = matrix.Forward * Game1.GetRandom(0.25f, 0.75f) * speed;
				dir = spd;
				spd.Y = Game1.GetRandom(0.25f, 1f) * speed;
				dir.Normalize();
				GameEffect.EmitParticle(Game1.GetRandomInt(20, 30), pos + dir * 0.5f, spd, new Vector3(0f, -0.05f, 0f), new Vector3(2f, 2f, 2f), new Vector3(2f, 2f, 2f), Game1.GetRandom(32f, 128f), 16f, false);
			}
			GameSound.Play("water", pos);
		}

		/// <summary>
		/// Has no map check, but EmitSplash loops over m_Splash, which only Map02 creates. Emits
		/// 512 larger, longer-lived pairs in a 5-unit ring and plays the sound twice.
		/// </summary>
		public static void BigSplash(Vector3 pos)
		{
			float speed = 1.5f;
			for (int i = 0; i < 512; i++)
			{
				Matrix matrix = Matrix.CreateRotationY(Game1.GetRandom(0f, GameMath.PI * 2f));
				Vector3 spd = matrix.Forward * Game1.GetRandom(0.25f, 0.75f) * speed;
				Vector3 dir = spd;
				spd.Y = Game1.GetRandom(0.25f, 1f) * speed;
				dir.Normalize();
				Map.EmitSplash(Game1.GetRandomInt(40, 60), pos + dir * 5f, spd, new Vector3(0f, -0.05f, 0f), Game1.GetRandom(512f, 1024f), 64f);
				matrix = Matrix.CreateRotationY(Game1.GetRandom(0f, GameMath.PI * 2f));
				spd = matrix.Forward * Game1.GetRandom(0.25f, 0.75f) * speed;
				dir = spd;
				spd.Y = Game1.GetRandom(0.25f, 1f) * speed;
				dir.Normalize();
				GameEffect.EmitParticle(Game1.GetRandomInt(40, 60), pos + dir * 5f, spd, new Vector3(0f, -0.05f, 0f), new Vector3(2f, 2f, 2f), new Vector3(2f, 2f, 2f), Game1.GetRandom(128f, 256f), 32f, false);
			}
			GameSound.Play("water", pos);
			GameSound.Play("water", pos);
		}

		/// <summary>
		/// Takes the first free slot in the pool. If all 512 are busy, the request is dropped.
		/// </summary>
		public static void EmitSplash(int life, Vector3 pos, Vector3 spd, Vector3 acc, float scl0, float scl1)
		{
			for (int i = 0; i < Map.m_Splash.Length; i++)
			{
				if (!Map.m_Splash[i].IsExist())
				{
					Map.m_Splash[i].Emit(life, pos, spd, acc, scl0, scl1);
					return;
				}
			}
		}

		public static void EmitSplash(int life, Vector3 pos, Vector3 spd, Vector3 acc, Vector3 color, float scl0, float scl1)
		{
			for (int i = 0; i < Map.m_Splash.Length; i++)
			{
				if (!Map.m_Splash[i].IsExist())
				{
					Map.m_Splash[i].Emit(life, pos, spd, acc, color, scl0, scl1);
					return;
				}
			}
		}

		/// <summary>
		/// Uses the same gate as SetWave but only ripples the water, with no spray, sound or
		/// tracking.
		/// </summary>
		public static void SetWaveOnly(Vector3 pos, float height, float radius)
		{
			if (Map.m_MapID != Map.MapID.Map02 || pos.Y > 0f || height < 0.51f)
			{
				return;
			}
			Map.m_Water.SetWave(pos.X, pos.Z, height, radius);
		}

		/// <summary>
		/// A fixed 32 pairs at speed 0.6, aimed along oldpos→pos. Unlike SetWave, there is no
		/// height or movement threshold.
		/// </summary>
		public static void SetWaveEnemy(Vector3 oldpos, Vector3 pos, float radius)
		{
			if (Map.m_MapID != Map.MapID.Map02 || pos.Y > 0f)
			{
				return;
			}
			Vector3 move = pos - oldpos;
			move.Y = 0f;
			int count = 32;
			float speed = 0.6f;
			Matrix m = Matrix.CreateWorld(new Vector3(0f, 0f, 0f), move, new Vector3(0f, 1f, 0f));
			for (int i = 0; i < count; i++)
			{
				Matrix matrix = Matrix.CreateRotationY(Game1.GetRandom(-1.5f, 1.5f));
				matrix *= m;
				Vector3 spd = matrix.Forward * Game1.GetRandom(0.5f, 1.5f) * speed;
				Vector3 dir = spd;
				spd.Y = Game1.GetRandom(0.25f, 1f) * speed;
				dir.Normalize();
				Map.EmitSplash(Game1.GetRandomInt(20, 30), pos + Game1.GetRandom(-0.25f, 1f) * dir * radius / 20f, spd, new Vector3(0f, -0.05f, 0f), Game1.GetRandom(512f, 1024f), 128f);
				matrix = Matrix.CreateRotationY(Game1.GetRandom(-1.5f, 1.5f));
				matrix *= m;
				spd = matrix.Forward * Game1.GetRandom(0.5f, 1.5f) * speed;
				dir = spd;
				spd.Y = Game1.GetRandom(0.25f, 1f) * speed;
				dir.Normalize();
				GameEffect.EmitParticle(Game1.GetRandomInt(20, 30), pos + Game1.GetRandom(-0.25f, 1f) * dir * radius / 20f, spd, new Vector3(0f, -0.05f, 0f), new Vector3(2f, 2f, 2f), new Vector3(2f, 2f, 2f), Game1.GetRandom(128f, 256f), 64f, false);
			}
		}

		/// <summary>
		/// Has no map check; it needs m_Water, which only Map02 and Map03 create. For example, X =
		/// 0 maps to −32 and X = 62.2 maps to about −2.1.
		/// </summary>
		public static void SetMap03Wave(Vector3 pos, float height, float radius)
		{
			Map.m_Water.SetWave(pos.X * 0.48f - 32f, pos.Z * 0.48f - 32f, height, radius);
		}

		/// <summary>
		/// Picks up the first visible item within 3 units (full 3D distance) and marks its slot
		/// Delete. Returns None when nothing is in range. In VS mode, player index 1 reports the
		/// pickup with ID −1.
		/// </summary>
		public static Map.ItemID GetItem(Vector3 pos)
		{
			Map.ItemID result = Map.ItemID.None;
			for (int i = 0; i < Map.m_Item.Length; i++)
			{
				if (Map.m_Item[i].Mode == Map.ItemMode.Exist && (pos - Map.m_Item[i].Pos).Length() < 3f)
				{
					result = Map.m_Item[i].ID;
					Map.m_Item[i].Mode = Map.ItemMode.Delete;
					if (Battle.IsVSMode() && Battle.GetCurrentIndex() == 1)
					{
						Battle.SendItemData(i, -1, 0, Map.m_Item[i].UID, Vector3.Zero);
					}
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// VS mode offers four item kinds, and every map outside it offers the same five. All three
		/// slots start in Delete so that UpdateItem spawns them.
		/// </summary>
		private static void InitItem()
		{
			Map.m_ItemUID = 0;
			Map.m_ItemTable = null;
			Map.m_Item = null;
			if (Battle.IsVSMode())
			{
				Map.m_ItemTable = new Map.ItemID[]
				{
					Map.ItemID.Tomahawk,
					Map.ItemID.Mine,
					Map.ItemID.Bomb,
					Map.ItemID.PowerUp
				};
			}
			else
			{
				switch (Map.m_MapID)
				{
				default:
				case Map.MapID.Map01:
					Map.m_ItemTable = new Map.ItemID[]
					{
						Map.ItemID.Tomahawk,
						Map.ItemID.Phalanx,
						Map.ItemID.Hornet,
						Map.ItemID.Bomb,
						Map.ItemID.PowerUp
					};
					break;
				case Map.MapID.Map02:
					Map.m_ItemTable = new Map.ItemID[]
					{
						Map.ItemID.Tomahawk,
						Map.ItemID.Phalanx,
						Map.ItemID.Hornet,
						Map.ItemID.Bomb,
						Map.ItemID.PowerUp
					};
					break;
				case Map.MapID.Map03:
					Map.m_ItemTable = new Map.ItemID[]
					{
						Map.ItemID.Tomahawk,
						Map.ItemID.Phalanx,
						Map.ItemID.Hornet,
						Map.ItemID.Bomb,
						Map.ItemID.PowerUp
					};
					break;
				}
			}
			Map.m_Item = new Map.Item[3];
			for (int i = 0; i < Map.m_Item.Length; i++)
			{
				Map.m_Item[i] = default(Map.Item);
				Map.m_Item[i].Mode = Map.ItemMode.Delete;
			}
		}

		/// <summary>
		/// Slot cycle: Delete respawns into Wait for 200–300 frames, then Exist lasts 600 frames,
		/// then it returns to Delete. In network mode, only index 0 with items enabled respawns;
		/// other peers get items through SetItem.
		/// </summary>
		private static void UpdateItem()
		{
			for (int i = 0; i < Map.m_Item.Length; i++)
			{
				switch (Map.m_Item[i].Mode)
				{
				case Map.ItemMode.Wait:
					if (Map.m_Item[i].Timer <= 0)
					{
						Map.m_Item[i].Timer = 600;
						Map.m_Item[i].Mode = Map.ItemMode.Exist;
					}
					break;
				case Map.ItemMode.Exist:
				{
					Matrix matrix = Matrix.CreateRotationY(Game1.GetRandom(0f, GameMath.PI * 2f));
					// Each frame, a visible item emits one rising sparkle one unit out in a random
					// horizontal direction.
					GameEffect.EmitParticle(30, Map.m_Item[i].Pos + matrix.Backward, new Vector3(0f, 0f, 0f), new Vector3(0f, 0.01f, 0f), new Vector3(3f, 3f, 3f), new Vector3(2f, 2f, 2f), 128f, 16f, false);
					if (Map.m_Item[i].Timer <= 0)
					{
						Map.m_Item[i].Mode = Map.ItemMode.Delete;
					}
					break;
				}
				case Map.ItemMode.Delete:
					if (Battle.IsNetworkMode())
					{
						if (Battle.IsItemEnable() && Battle.GetCurrentIndex() == 0)
						{
							Map.SetNewItem(i);
						}
					}
					else
					{
						Map.SetNewItem(i);
					}
					break;
				}
				// The timer drops in every mode, including the frame it was set, so Exist shows
				// Timer values from 599 down to 0.
				Map.m_Item[i].Timer--;
			}
		}

		private static void RenderItem()
		{
			for (int i = 0; i < Map.m_Item.Length; i++)
			{
				// In the last 90 frames the item blinks, drawn only when bit 1 of Timer is clear:
				// two frames on, two frames off.
				if (Map.m_Item[i].Mode == Map.ItemMode.Exist && (Map.m_Item[i].Timer > 90 || (Map.m_Item[i].Timer & 2) == 0))
				{
					Matrix matrix = Matrix.CreateRotationY((float)Map.m_Item[i].Timer * 0.05f);
					matrix.Translation = Map.m_Item[i].Pos + new Vector3(0f, 1f, 0f);
					// The model index assumes the item models follow ItemID order starting at
					// ItemTomahawk, since Tomahawk (1) maps to ItemTomahawk + 0.
					DrawSystem360.DrawSystem.DrawModel((int)Game1.ModelID.ItemTomahawk + (int)Map.m_Item[i].ID - 1, DrawSystem360.DrawSystem.ShaderPass.MColor, matrix, (int)Map.GetEnvTexID(), 0, null, null, 1f);
				}
			}
		}

		private static void QuitItem()
		{
		}

		/// <summary>
		/// Spawns a random kind from m_ItemTable with a fresh UID. It places the item at a random
		/// bearing 5 to 55 units from the centre, resting on the terrain height, and sends it to
		/// peers in network mode.
		/// </summary>
		private static void SetNewItem(int idx)
		{
			Map.m_Item[idx].ID = Map.m_ItemTable[Game1.GetRandomInt(0, Map.m_ItemTable.Length)];
			Map.m_Item[idx].Mode = Map.ItemMode.Wait;
			Map.m_Item[idx].Timer = Game1.GetRandomInt(200, 300);
			Map.m_Item[idx].UID = Map.m_ItemUID++;
			Matrix matrix = Matrix.CreateRotationY(Game1.GetRandom(0f, GameMath.PI * 2f));
			// Forward of a pure Y rotation is a horizontal unit vector, so Y is 0 until the
			// terrain height is filled in.
			Map.m_Item[idx].Pos = matrix.Forward * Game1.GetRandom(5f, 55f);
			Map.m_Item[idx].Pos.Y = Map.GetHeight(Map.m_Item[idx].Pos.X, Map.m_Item[idx].Pos.Z);
			if (Battle.IsNetworkMode())
			{
				Battle.SendItemData(idx, (int)Map.m_Item[idx].ID, Map.m_Item[idx].Timer, Map.m_Item[idx].UID, Map.m_Item[idx].Pos);
			}
		}

		/// <summary>
		/// Applies a spawn received from the network exactly as given. It leaves m_ItemUID
		/// untouched and starts the slot in Wait.
		/// </summary>
		public static void SetItem(int idx, Map.ItemID id, int time, int uid, Vector3 pos)
		{
			Map.m_Item[idx].ID = id;
			Map.m_Item[idx].Mode = Map.ItemMode.Wait;
			Map.m_Item[idx].Timer = time;
			Map.m_Item[idx].UID = uid;
			Map.m_Item[idx].Pos = pos;
		}

		/// <summary>
		/// Deletes only when the UID matches, so a delete for an earlier spawn in this slot leaves
		/// a newer item alone.
		/// </summary>
		public static void DeleteItem(int idx, int uid)
		{
			if (Map.m_Item[idx].UID != uid)
			{
				return;
			}
			Map.m_Item[idx].Mode = Map.ItemMode.Delete;
		}
	}
}
