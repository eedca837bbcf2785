using ContentExReader360;
using DrawSystem360;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Xunit;

namespace XboxMechShooter.Tests
{
    public class ContentTests
    {
        static ContentManager GameContent()
        {
            ContentManager content = new ContentManager(null);
            content.RootDirectory = "Content";
            return content;
        }

        [Fact]
        public void BonesAndMotionsAreReadByTheProjectsReaders()
        {
            ContentManager content = GameContent();
            BoneData robo = content.Load<BoneData>("Motion\\robo");
            MotionData run = content.Load<MotionData>("Motion\\run");

            Assert.Equal(20, robo.Length);
            Assert.Equal("Waist", robo.Bones[0].Name);
            Assert.Equal(19, robo.Bones[19].Index);
            // Waist -> Breast -> S_hatch_l; Breast's sibling is the left leg.
            Assert.Equal(1, robo.Bones[0].Child);
            Assert.Equal(-1, robo.Bones[0].Sibling);
            Assert.Equal(12, robo.Bones[1].Sibling);
            Assert.Equal(Quaternion.Identity, robo.Bones[5].Rotation);

            Assert.Equal(20, run.NumBone);
            Assert.True(run.NumKeyframe >= 2);
            Assert.Equal(run.NumKeyframe, run.Keyframes.Length);
            Assert.True(run.Keyframes[1].Frame > run.Keyframes[0].Frame);
            Assert.Equal(20, run.Keyframes[1].Transform.Length);
            // ContentManager caches by asset name, so a second load returns the same instance.
            Assert.Same(run, content.Load<MotionData>("Motion\\run"));
        }

        [Fact]
        public void PostureHoldsTheRobotsSkeletonAndTurnsARotatedBone()
        {
            ContentManager content = GameContent();
            BoneData robo = content.Load<BoneData>("Motion\\robo");
            Posture posture = new Posture();
            posture.Initialize(robo);
            posture.CalcMotion(10.0f, content.Load<MotionData>("Motion\\run"));
            posture.CalcMatrix(0, Matrix.Identity);
            // The breast's Up is the robot's front (+Z), as Player.MotionControl takes it; the right arm
            // (bone 11) sits at the right shoulder and points its Backward to the front, where shots go.
            Assert.Equal(1.0f, posture.GetMatrix(1).Up.Z, 4);
            Assert.Equal(-0.713f, posture.GetMatrix(11).Translation.X, 3);
            Assert.Equal(1.769f, posture.GetMatrix(11).Translation.Y, 3);
            Assert.Equal(1.0f, posture.GetMatrix(11).Backward.Z, 4);
            Matrix waist = posture.GetMatrix(0);
            // Captured before the turn record is applied, for the exact comparisons below.
            Matrix leg = posture.GetMatrix(13);

            // One record whose second keyframe turns the breast (bone 1) a quarter turn about its Z, as
            // MotionControl's body twist does, and pitches the right shoulder (bone 8) up by 0.3 about its Z.
            MotionData turn = new MotionData();
            turn.NumBone = 20;
            turn.NumKeyframe = 2;
            turn.Length = 10;
            turn.Keyframes = new Keyframe[2];
            for (int k = 0; k < 2; k++)
            {
                turn.Keyframes[k] = new Keyframe();
                // Keys at frames 0 and 10, so time 10 lands exactly on the second key and time 5
                // halfway.
                turn.Keyframes[k].Frame = k * 10;
                turn.Keyframes[k].Transform = new KeyTransform[20];
                for (int b = 0; b < 20; b++)
                {
                    turn.Keyframes[k].Transform[b] = new KeyTransform();
                    // Identity everywhere, so only bones 1 and 8 move.
                    turn.Keyframes[k].Transform[b].Rotation = Quaternion.Identity;
                }
            }
            turn.Keyframes[1].Transform[1].Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, MathHelper.PiOver2);
            turn.Keyframes[1].Transform[8].Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitZ, 0.3f);

            posture.CalcMotion(10.0f, turn);
            posture.CalcMatrix(0, Matrix.Identity);
            // The facing, Atan2(-Up.X, -Up.Z), grows by the turn: from Pi to -Pi/2.
            Vector3 up = posture.GetMatrix(1).Up;
            Assert.Equal(-MathHelper.PiOver2, (float)System.Math.Atan2(-up.X, -up.Z), 3);
            // The right arm follows the breast, and the pitch raises its Backward (the barrel).
            Assert.Equal(0.9553f, posture.GetMatrix(11).Backward.X, 3);
            Assert.Equal(0.2955f, posture.GetMatrix(11).Backward.Y, 3);
            // The waist and legs do not move.
            Assert.Equal(waist, posture.GetMatrix(0));
            Assert.Equal(leg, posture.GetMatrix(13));

            posture.CalcMotion(5.0f, turn);
            posture.CalcMatrix(0, Matrix.Identity);
            // Halfway through the record the breast has turned Pi/4, and sin(Pi/4) = 0.7071.
            Assert.Equal(0.7071f, posture.GetMatrix(1).Up.X, 3);

            // The shot's blend down the right arm, from a record that holds only the first 9 bones.
            foreach (Keyframe key in turn.Keyframes)
                System.Array.Resize(ref key.Transform, 9);
            posture.CalcMotionBlendHierarchy(8, 10.0f, turn, 1.0f);
            // With weight 1 the shoulder takes the full 0.3 turn about Z, and M12 = sin 0.3 =
            // 0.2955.
            Assert.Equal(0.2955f, posture.GetMotMatrix(8).M12, 3);
        }
    }
}
