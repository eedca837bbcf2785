/*
 * Runs a minimal Game that loads the title and white textures as Game1.LoadContent does, queues a
 * sprite, a rectangle, a text string and a fade in Update, renders in Draw, and compares the
 * console trace with one expected line. Standard output and input are swapped for a buffer and a
 * reader around Run and restored in finally, so later tests get the real console back even if Run
 * throws.
 */
using System;
using System.IO;
using System.Linq;
using DrawSystem360;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace XboxMechShooter.Tests
{
    public class DrawSystemTests
    {
        // Sets the renderer up as Game1.LoadContent does and asks for one frame's 2D picture.
        class RenderGame : Game
        {
            GraphicsDeviceManager m_Graphics;

            public RenderGame()
            {
                m_Graphics = new GraphicsDeviceManager(this);
                Content.RootDirectory = "Content";
            }

            protected override void LoadContent()
            {
                DrawSystem.Initialize(m_Graphics, Content);
                // Slots 53 and 21 are the ids that Sprite, SpriteRect and SetFade use in Update;
                // the trace names each texture by its content path instead of its slot.
                DrawSystem.LoadTexture(53, Content.Load<Texture2D>("UI\\title"));
                DrawSystem.LoadTexture(21, Content.Load<Texture2D>("UI\\white16"));
                Particle.Initialize(m_Graphics, Content.Load<Texture2D>("Texture\\maru"));
                DrawText.Initialize(m_Graphics, Content);
            }

            protected override void Update(GameTime gameTime)
            {
                DrawSystem.Update();
                DrawSystem.Sprite(53, new Vector2(128.0f, 96.0f), Color.White);
                DrawSystem.SpriteRect(21, new Rectangle(10, 20, 300, 40), Color.Gray);
                DrawText.Draw("Stage1", new Vector2(256.0f, 96.0f), Color.White, 1.0f);
                // In the trace the fade shows up as slot 21's texture, UI\white16, stretched over
                // 0,0,1280,720.
                DrawSystem.SetFade(21, 128);
            }

            protected override void Draw(GameTime gameTime)
            {
                DrawSystem.Render(m_Graphics, false);
            }
        }

        [Fact]
        public void RenderDrawsSpritesThenTextThenFade()
        {
            TextWriter oldOut = Console.Out;
            TextReader oldIn = Console.In;
            StringWriter trace = new StringWriter();
            Console.SetOut(trace);
            // One empty line is the whole pad script; the expected trace holds only frame 1.
            Console.SetIn(new StringReader("\n"));
            try
            {
                new RenderGame().Run();
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
            }
            // The expected order is title sprite, gray rectangle, quoted text, fade, each followed
            // by @ and its position or rectangle.
            Assert.Equal("frame 1: UI\\title@128,96 UI\\white16@10,20,300,40 \"Stage1\"@256,96 UI\\white16@0,0,1280,720",
                trace.ToString().Trim());
        }
    }
}
