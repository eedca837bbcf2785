/*
 * Checks the GameMath hit tests on hand-placed shapes, Enemy.Target's damage floor, the player's
 * hit line and down state after a real run into stage 1, one RigidBody bone constraint, and how
 * Battle takes clear and game over. The player and battle tests read static state that
 * Program.Main leaves behind after GameRun.Run returns.
 */
using Microsoft.Xna.Framework;
using Xunit;

namespace XboxMechShooter.Tests
{
    // The rules the battles rest on: hit tests, damage and life, clear versus game over.
    public class RuleTests
    {
        /// <summary>
        /// Title, A, main menu, A on the first entry, A on the first level; callers add idle frames
        /// to reach the wanted battle phase.
        /// </summary>
        const string ToStage1 = "45:\nA\n30:\nA\n30:\nA\n";

        [Fact]
        public void LineHitsTriangleAndConeWhereItCrossesThem()
        {
            // The triangle lies in the z 0 plane and, taken t0, t1, t2, faces +Z: (t1 - t0) x (t2
            // - t0) = (0,0,100).
            Vector3 t0 = new Vector3(-5, -5, 0), t1 = new Vector3(5, -5, 0), t2 = new Vector3(0, 5, 0);
            Vector3 hit;
            // From z 8 to z -2 at x 1 the segment crosses z 0 at (1,0,0), 0.8 of the way along.
            Assert.True(GameMath.CheckLineVsTriangle(new Vector3(1, 0, 8), new Vector3(1, 0, -2), t0, t1, t2, out hit));
            Assert.Equal(1.0f, hit.X, 4);
            Assert.Equal(0.0f, hit.Z, 4);
            // From behind, beside the triangle, or short of its plane: no hit.
            Assert.False(GameMath.CheckLineVsTriangle(new Vector3(1, 0, -2), new Vector3(1, 0, 8), t0, t1, t2, out hit));
            Assert.False(GameMath.CheckLineVsTriangle(new Vector3(20, 0, 8), new Vector3(20, 0, -2), t0, t1, t2, out hit));
            // This segment stops at z 1, still in front of the plane.
            Assert.False(GameMath.CheckLineVsTriangle(new Vector3(1, 0, 8), new Vector3(1, 0, 1), t0, t1, t2, out hit));

            // A boss body cone of radius 4 and height 6: a shot from afar stops on its surface.
            Assert.True(GameMath.CheckLineVsCorn(new Vector3(20, 1, 0), new Vector3(-20, 1, 0), Matrix.Identity, 4.0f, 6.0f, out hit));
            // The hit must lie between x 2.5 and the base radius 4.
            Assert.InRange(hit.X, 2.5f, 4.0f);
            // Moved to z 10, the line passes outside radius 4.
            Assert.False(GameMath.CheckLineVsCorn(new Vector3(20, 1, 10), new Vector3(-20, 1, 10), Matrix.Identity, 4.0f, 6.0f, out hit));

            Assert.True(GameMath.CheckLineVsSphere(new Vector3(10, 0, 0), new Vector3(-10, 0, 0), Vector3.Zero, 2.0f, out hit));
            // Coming from x 10 through the centre, the first surface point of a radius-2 sphere is
            // x 2.
            Assert.Equal(2.0f, hit.X, 3);
            // At y 3 the line passes 1 beyond radius 2.
            Assert.False(GameMath.CheckLineVsSphere(new Vector3(10, 3, 0), new Vector3(-10, 3, 0), Vector3.Zero, 2.0f, out hit));

            // A sphere of radius 1 beside a cylinder of radius 2 reaching 5 either side of its centre is pushed out
            // sideways; one past the bottom end, clear of the rim, is not touched.
            Assert.True(GameMath.CheckSphereVsCylinder(new Vector3(2.5f, 0, 0), 1.0f, Vector3.Zero, new Vector3(0, 5, 0), 2.0f, out hit));
            // Centre x 2.5 is within 2 + 1 of the axis, so the sphere is pushed out to x 3,
            // cylinder radius plus sphere radius.
            Assert.Equal(3.0f, hit.X, 3);
            // The rim corner (2,-5) is sqrt(0.5² + 0.9²) ≈ 1.03 from the centre, just over radius
            // 1.
            Assert.False(GameMath.CheckSphereVsCylinder(new Vector3(2.5f, -5.9f, 0), 1.0f, Vector3.Zero, new Vector3(0, 5, 0), 2.0f, out hit));
        }

        [Fact]
        public void TargetLifeStopsAtZeroAndThenTakesNoDamage()
        {
            // Damage 500 against life 70 leaves 0, not -430, and at 0 damage is refused; a target
            // built with false as its second argument refuses damage from the start.
            Enemy.Target target = new Enemy.Target(100, true, true, Vector3.Zero, 1.0f);
            target.Damage(30);
            Assert.Equal(70, target.m_Life);
            Assert.True(target.IsDamageEnable());
            target.Damage(500);
            Assert.Equal(0, target.m_Life);
            Assert.False(target.IsDamageEnable());
            Assert.False(new Enemy.Target(100, false, true, Vector3.Zero, 1.0f).IsDamageEnable());
        }

        [Fact]
        public void PlayerIsHitOnlyOnItsLineAndGoesDownAtZeroLife()
        {
            // 400 frames into stage 1 so the player exists and GetCurrentPlayer still returns it
            // after the run.
            GameRun.Run(ToStage1 + "400:\n");
            Player player = Battle.GetCurrentPlayer();
            Vector3 pos = player.GetPos();
            int life = player.GetLife();
            Vector3 hit;

            Assert.False(player.CheckDamage(pos + new Vector3(10, 20, 0), pos + new Vector3(-10, 20, 0), 0.1f, 10, 0.0f, out hit));
            Assert.Equal(life, player.GetLife());

            Assert.True(player.CheckDamage(pos + new Vector3(10, 1, 0), pos + new Vector3(-10, 1, 0), 0.1f, 10, 0.0f, out hit));
            Assert.Equal(life - 10, player.GetLife());

            // Damage twice the remaining life stops life at 0 and sets a nonzero dead time.
            Assert.True(player.CheckDamage(pos + new Vector3(10, 1, 0), pos + new Vector3(-10, 1, 0), 0.1f, life * 2, 0.0f, out hit));
            Assert.Equal(0, player.GetLife());
            Assert.NotEqual(0, player.GetDeadTime());
            // Down: no more damage.
            Assert.False(player.CheckDamage(pos + new Vector3(10, 1, 0), pos + new Vector3(-10, 1, 0), 0.1f, 10, 0.0f, out hit));

            // The ragdoll pulls a stretched bone of length 2 back to its length in one update.
            RigidBody body = new RigidBody();
            // Bone 0-1 joins points 2 apart; the start matrix scales by 1.2 and places the body 20
            // above the player.
            Vector3[] points = { new Vector3(0, 0, 0), new Vector3(0, 2, 0), new Vector3(1, 0, 0), new Vector3(1, 2, 0), new Vector3(0.5f, 0, 1), new Vector3(0.5f, 2, 1) };
            body.Initialize(points, new RigidBody.Link[0], Matrix.CreateScale(1.2f) * Matrix.CreateTranslation(pos + new Vector3(0, 20, 0)), Vector3.Zero, 0.1f,
                new[] { new RigidBody.Bone(0, 1, 0.0f, MathHelper.Pi) }, new[] { 0, 1, 2, 3, 4, 5 });
            // One update must leave points 0 and 1 at distance 2 again.
            body.Update();
            Assert.Equal(2.0f, Vector3.Distance(body.GetControlPoint()[0].Pos, body.GetControlPoint()[1].Pos), 3);
        }

        [Fact]
        public void ClearAndGameOverAreTakenOnlyInTheMainPhaseAndTheFirstWins()
        {
            GameRun.Run(ToStage1 + "60:\n");
            // After 60 frames the stage is still in its intro, where both calls must leave the
            // mode as it is.
            Assert.Equal(Battle.Mode.Intro, Battle.m_Mode);
            Battle.SetClear();
            Battle.SetGameOver();
            Assert.Equal(Battle.Mode.Intro, Battle.m_Mode);

            GameRun.Run(ToStage1 + "400:\n");
            Assert.Equal(Battle.Mode.Main, Battle.m_Mode);
            // In the main phase game over comes first, so the later SetClear must not change the
            // outcome.
            Battle.SetGameOver();
            Battle.SetClear();
            // Battle is stepped by hand, at most 400 times, until it reports its end.
            for (int i = 0; i < 400 && !Battle.IsEnd(); i++)
                Battle.Update();
            Assert.True(Battle.IsEnd());
            // The end is not a clear: the first call decided the outcome.
            Assert.False(Battle.IsCleared());
        }
    }
}
