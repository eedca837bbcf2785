/*
 * Keeps a perspective camera as a projection matrix plus a view matrix that is rebuilt whenever
 * the position or look direction changes. Initialize must run first: it builds the projection from
 * the back-buffer aspect ratio and places the camera at the origin with a yaw of 180 degrees.
 * FreeControl reads gamepad two once per call, updates the yaw, pitch and position, and then goes
 * through Set so that Target and View stay consistent. Project uses the current View and
 * Projection to map a world point into normalized device space.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DrawSystem360
{
    public class Camera
    {
        public Matrix Projection;
        public Matrix View;

        /// <summary>
        /// Angles in radians. Only Set(pos, yaw, pitch) and FreeControl write them, so after
        /// Set(pos, tag) they keep older values and FreeControl resumes from those.
        /// </summary>
        float Pitch;
        float Yaw;
        public Vector3 Position;
        public Vector3 Target;

        public void Initialize(GraphicsDeviceManager graphics)
        {
            // The casts force float division; for a 1280x720 back buffer this gives 1.777 rather
            // than the integer 1.
            float aspectRatio = (float)graphics.GraphicsDevice.PresentationParameters.BackBufferWidth / (float)graphics.GraphicsDevice.PresentationParameters.BackBufferHeight;

            Projection = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(45.0f),// 視野角
                aspectRatio,// アスペクト比
                0.1f,       // クリップ始点
                10000.0f      // クリップ終点
            );

            // Matrix.Forward points along -Z for zero angles, so a yaw of 180 degrees starts the
            // camera looking along +Z.
            Set(new Vector3(0.0f, 0.0f, 0.0f), MathHelper.ToRadians(180.0f), MathHelper.ToRadians(0.0f));
        }

        public void Update()
        {
        }

        public void Render()
        {
        }

        public void Quit()
        {
        }

        public void FreeControl()
        {
            float rotateSpeed = 0.03f;
            float moveSpeed = 0.5f;

            PlayerIndex playerIndex = PlayerIndex.Two;
            GamePadState padState = GamePad.GetState(playerIndex);

            // Stick axes range from -1 to 1, so each call turns at most 0.03 radians; pushing the
            // stick right lowers the yaw.
            Yaw -= padState.ThumbSticks.Right.X * rotateSpeed;
            Pitch -= padState.ThumbSticks.Right.Y * rotateSpeed;

            // The pitch stays inside a bound below π/2, so the forward vector never lines up with
            // the fixed up vector that CreateLookAt needs.
            if (Pitch > 1.5079645f)
            {
                Pitch = 1.5079645f;
            }
            if (Pitch < -1.5079645f)
            {
                Pitch = -1.5079645f;
            }
            Matrix m = Matrix.CreateFromYawPitchRoll(Yaw, Pitch, 0);
            // Movement uses the camera's own axes, pitch included, so moving forward while looking
            // up also climbs.
            Position += m.Forward * padState.ThumbSticks.Left.Y * moveSpeed;
            Position -= m.Left * padState.ThumbSticks.Left.X * moveSpeed;
            // Up on the D-pad takes priority when both Up and Down are held.
            if (padState.DPad.Up == ButtonState.Pressed)
            {
                Position += m.Up * moveSpeed;
            }
            else if (padState.DPad.Down == ButtonState.Pressed)
            {
                Position -= m.Up * moveSpeed;
            }

            Set(Position, Yaw, Pitch);
        }

        public void Set(Vector3 pos, float yaw, float pitch)
        {
            Position = pos;
            Yaw = yaw;
            Pitch = pitch;

            Matrix m = Matrix.CreateFromYawPitchRoll(Yaw, Pitch, 0);

            // The target sits one unit ahead; CreateLookAt uses only the direction, so the
            // distance does not matter.
            Target = Position + m.Forward;

            View = Matrix.CreateLookAt(Position, Target, new Vector3(0.0f, 1.0f, 0.0f));// 視点行列を作成
        }

        /// <summary>
        /// Target must differ from Position and must not lie straight above or below it, or the
        /// look direction is parallel to the up vector.
        /// </summary>
        public void Set(Vector3 pos, Vector3 tag)
        {
            Position = pos;
            Target = tag;

            View = Matrix.CreateLookAt(Position, Target, new Vector3(0.0f, 1.0f, 0.0f));// 視点行列を作成
        }

        public Vector4 Project(Vector3 pos)
        {
            // XNA uses row vectors, so View is applied before Projection.
            Matrix m = View * Projection;
            Vector4 pos4 = Vector4.Transform(pos, m);
            // After this division W is 1 and, for visible points, X and Y lie in -1..1 and Z in
            // 0..1.
            pos4 /= pos4.W;
            return pos4;
        }
    }
}
