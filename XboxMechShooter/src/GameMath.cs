/*
 * Plain static helpers for the game's yaw angles and its vector and collision math. Angle helpers
 * take radians; the ones that wrap results keep them in [0, 2π) and use DiffAngle for the signed
 * shortest turn. GetAngle and GetDirVector convert between a yaw about Y and a horizontal
 * direction. The collision tests take positions and radii and report either a hit point or a
 * corrected position through an out parameter, returning true only on contact. CheckLineVsCorn
 * builds its cone from CheckLineVsTriangle.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace XboxMechShooter
{
    public class GameMath
    {
        public static float PI = 3.141592653589793f;

        public static void Initialize()
        {
        }

        /// <summary>
        /// Returns the signed turn from now to tag, folded into [-π, π] with one correction; for
        /// example now 0.1, tag 6.2 gives 6.1 - 2π ≈ -0.183, a short clockwise turn instead of a
        /// long one. Inputs more than 3π apart stay outside that range.
        /// </summary>
        public static float DiffAngle(float now, float tag)
        {
            float result = tag - now;

            if (result > PI)
            {
                result -= PI * 2;
            }
            else if (result < -PI)
            {
                result += PI * 2;
            }

            return result;
        }

        /// <summary>
        /// Moves now by the fraction ratio of the shortest turn toward tag and wraps once into [0,
        /// 2π); with now 6.2, tag 0.1, ratio 0.5 the diff is about 0.183, now becomes about 6.292
        /// and wraps to about 0.008.
        /// </summary>
        public static float CloseAngle(float now, float tag, float ratio)
        {
            float diff = DiffAngle(now, tag);

            now += diff * ratio;

            if (now < 0)
            {
                now += PI * 2;
            }
            if (now >= PI * 2)
            {
                now -= PI * 2;
            }

            return now;
        }
        /// <summary>
        /// Turns now toward tag by a fixed step add, snapping to tag once the remaining turn is no
        /// larger than add. In that case tag is returned as given, without wrapping.
        /// </summary>
        public static float CloseAngleAdd(float now, float tag, float add)
        {
            float diff = DiffAngle(now, tag);

            if (Math.Abs(diff) <= add)
            {
                return tag;
            }

            if (diff > 0)
            {
                now += add;
            }
            else
            {
                now -= add;
            }

            if (now < 0)
            {
                now += PI * 2;
            }
            if (now >= PI * 2)
            {
                now -= PI * 2;
            }

            return now;
        }
        /// <summary>
        /// Applies a single wrap into [0, 2π), so input must lie within one turn of that range.
        /// </summary>
        public static float RoundAngle(float now)
        {
            if (now < 0)
            {
                now += PI * 2;
            }
            if (now >= PI * 2)
            {
                now -= PI * 2;
            }

            return now;
        }

        public static float CloseAngle2(float now, float tag, float ratio)
        {
            float diff = DiffAngle(now, tag);

            now += diff * ratio;

            if (now < PI)
            {
                now += PI * 2;
            }
            if (now > PI)
            {
                now -= PI * 2;
            }

            return now;
        }
        public static float RoundAngle2(float now)
        {
            if (now < PI)
            {
                now += PI * 2;
            }
            if (now > PI)
            {
                now -= PI * 2;
            }

            return now;
        }

        /// <summary>
        /// Yaw about Y from pos to tag, measured from +Z toward +X, in (-π, π]. The Y difference is
        /// ignored.
        /// </summary>
        public static float GetAngle(Vector3 pos, Vector3 tag)
        {
            Vector3 vec = tag - pos;

            return (float)Math.Atan2(vec.X, vec.Z);
        }

        /// <summary>
        /// Inverse of GetAngle: the Backward row of a Y rotation is (sin dir, 0, cos dir), so dir
        /// π/2 gives (1, 0, 0), and GetAngle from the origin to that point returns π/2 again.
        /// </summary>
        public static Vector3 GetDirVector(float dir)
        {
            Matrix mat = Matrix.CreateRotationY(dir);
            return mat.Backward;
        }

        /// <summary>
        /// Turns vec toward tagvec by at most angle radians about their common perpendicular; both
        /// are expected to be unit length, since the dot product is fed to Acos as a cosine.
        /// </summary>
        public static Vector3 RotateVector(Vector3 vec, Vector3 tagvec, float angle)
        {
            float Dot;
            Dot = Vector3.Dot(vec, tagvec);

            // Testing Dot >= 1 first keeps Acos from receiving a value above one; when the
            // remaining gap is within angle, the target is reached this step.
            if ((Dot >= 1.0f) || ((float)Math.Acos(Dot) <= angle))
            {
                return tagvec;
            }
            Vector3 Right;
            Matrix RotMat;

            Right = Vector3.Cross(vec, tagvec);
            
            Right.Normalize();

            RotMat = Matrix.CreateFromAxisAngle(Right, angle);

            // Opposite or degenerate vectors give a zero cross product, and normalizing it fills
            // the axis and the rotation matrix with NaN; these checks turn that case into a zero
            // vector.
            if (float.IsNaN(vec.X) == true)
            {
                return Vector3.Zero;
            }
            if (float.IsNaN(RotMat.M11) == true)
            {
                return Vector3.Zero;
            }

            return Vector3.TransformNormal(vec, RotMat);
        }

        /// <summary>
        /// Two-segment IK: places the joint pos0 so that segments of length leng0 and leng1 join
        /// root to tagpos, with the bend on the side of basey.
        /// </summary>
        public static void CalcIK(Vector3 root, float leng0, float leng1, Vector3 tagpos, Vector3 basey, out Vector3 pos0, out Vector3 pos1)
        {
            float rootLeng;

            Vector3 vec = tagpos - root;

            rootLeng = vec.Length();

            // l is how far along root→tagpos the joint's foot lies and h is the joint's squared
            // height off that line, from intersecting two circles. With both lengths 1 and the
            // target √2 away, l ≈ 0.707 and h = 0.5, so the joint sits about 0.707 along and 0.707
            // aside.
            float l = (leng0 * leng0 - leng1 * leng1 + rootLeng * rootLeng) / (2.0f * rootLeng);
            float h = leng0 * leng0 - l * l;

            // No intersection: the chain is laid out straight toward the target at full length, so
            // pos1 lies on that line at leng0 + leng1 and not at tagpos.
            if (h < 0.0f)
            {
                vec.Normalize();
                vec *= leng0;
                pos0 = root + vec;

                vec.Normalize();
                vec *= leng1 + leng0;
                pos1 = root + vec;
            }
            else
            {
                h = (float)Math.Sqrt(h);

                Vector3 Y;
                Vector3 X;
                Vector3 Z;
                Vector3 Work;

                Z = vec;

                Work = basey;

                // The two cross products reduce basey to its part perpendicular to the root→target
                // line. That part is the direction in which the joint is pushed out.
                X = Vector3.Cross(Work, Z);
                Y = Vector3.Cross(Z, X);

                Y.Normalize();
                Z.Normalize();

                Y *= h;
                Z *= l;

                pos0 = root + Z + Y;
                pos1 = tagpos;
            }
        }

        /// <summary>
        /// Builds a world matrix at pos whose Backward axis points at tag and whose Right axis is
        /// the right hint made perpendicular to that direction. The variable named up ends up in
        /// the Right row.
        /// </summary>
        public static Matrix MakeMatrixX(Vector3 pos, Vector3 tag, Vector3 right)
        {
            Matrix mat = new Matrix();

            Vector3 tagpos = tag - pos;

            // Expanded, up = right·|t|² − t·(right·t): the right hint minus its part along t. For
            // t = +Z and right = +X, side is +Y and up is +X, giving a right-handed frame.
            Vector3 side = Vector3.Cross(tagpos, right);
            Vector3 up = Vector3.Cross(side, tagpos);
            tagpos.Normalize();
            up.Normalize();
            side.Normalize();
            mat.M11 = up.X;
            mat.M12 = up.Y;
            mat.M13 = up.Z;
            mat.M14 = 0.0f;
            mat.M21 = side.X;
            mat.M22 = side.Y;
            mat.M23 = side.Z;
            mat.M24 = 0.0f;
            mat.M31 = tagpos.X;
            mat.M32 = tagpos.Y;
            mat.M33 = tagpos.Z;
            mat.M34 = 0.0f;
            mat.M41 = pos.X;
            mat.M42 = pos.Y;
            mat.M43 = pos.Z;
            mat.M44 = 1.0f;

            return mat;
        }

        /// <summary>
        /// Pushes a sphere (spos, srad) out of a capped cylinder whose axis runs from center to
        /// upos and on to the same distance past center on the opposite side, with radius rad. It
        /// returns the pushed centre in newpos.
        /// </summary>
        public static bool CheckSphereVsCylinder(Vector3 spos, float srad, Vector3 center, Vector3 upos, float rad, out Vector3 newpos)
        {
            float leng;

            Vector3 ssub = spos - center;
            Vector3 usub = upos - center;

            leng = usub.Length();

            Vector3 svec = ssub;
            Vector3 uvec = usub;

            svec.Normalize();
            uvec.Normalize();

            // hitleng is the sphere centre's signed position along the axis. The cylinder spans
            // -leng..leng, so beyond leng + srad either way no contact is possible.
            float hitleng = Vector3.Dot(uvec, ssub);

            if ((hitleng < -leng - srad) || (hitleng > leng + srad))
            {
                newpos = spos;
                return false;
            }

            float dot = Vector3.Dot(svec, uvec);

            float msgleng;

            if (dot >= 1.0f)
            {
                msgleng = 0.0f;
            }
            else
            {
                //角度がある場合
                msgleng = (float)Math.Sqrt(1.0f - dot * dot) * ssub.Length();

                if (msgleng > rad + srad)
                {
                    newpos = spos;
                    return false;
                }
                Vector3 msg;
                msg = Vector3.Cross(ssub, usub);
                // usub × (ssub × usub) is the part of ssub perpendicular to the axis, so svec
                // becomes the outward radial direction toward the sphere. When the sphere is on
                // the axis, svec is left as is, but its factor spos2 is then zero.
                svec = Vector3.Cross(usub, msg);
                svec.Normalize();
            }
            float upos2;
            float spos2;

            // Centre within the cylinder's radius: push out through the nearer cap along the axis.
            // With leng 2, srad 0.5 and hitleng 1.8, upos2 is 0.7, so the centre ends at 2.5 and
            // touches the cap.
            if (msgleng <= rad)
            {
                if (hitleng < 0.0f)
                {
                    upos2 = -leng - srad - hitleng;
                    spos2 = 0.0f;
                }
                else
                {
                    upos2 = leng + srad - hitleng;
                    spos2 = 0.0f;
                }
            }
            else if (Math.Abs(hitleng) <= leng)
            {
                // Beside the side wall: push radially until the centre is rad + srad from the
                // axis.
                upos2 = 0.0f;
                spos2 = rad + srad - msgleng;
            }
            else
            {
                // Near a rim edge: sub2 is the (radial, axial) vector from the centre to the
                // nearest rim point. The sphere is pushed directly away from that point by the
                // overlap srad - |sub2|.
                Vector2 sub2;

                sub2 = new Vector2();

                sub2.X = rad - msgleng;

                if (hitleng < 0.0f)
                {
                    sub2.Y = -leng - hitleng;
                }
                else
                {
                    sub2.Y = leng - hitleng;
                }

                float sub2len = sub2.Length();

                if (sub2len < srad)
                {
                    sub2.Normalize();
                    sub2 *= srad - sub2len;
                    spos2 = -sub2.X;
                    upos2 = -sub2.Y;
                }
                else
                {
                    newpos = spos;
                    return false;
                }
            }

            newpos = spos + svec * spos2 + uvec * upos2;

            return true;
        }

        /// <summary>
        /// Tests a segment against the sides of a cone with apex height along mat.Up and a base
        /// ring of radius rad. The ring is approximated by 8 triangles, 45° apart, about mat's
        /// local Y, and the first triangle hit is returned.
        /// </summary>
        public static bool CheckLineVsCorn(Vector3 lpos0, Vector3 lpos1, Matrix mat, float rad, float height, out Vector3 newpos)
        {
            Vector3 Pos2 = mat.Translation + mat.Up * height;

            for (int Id = 0;Id < 8;Id++)
            {
                // Rotating about Y before applying mat spins each ring point inside the cone's own
                // frame. Its Right axis then gives the point on the base circle.
                Matrix Mat0 = Matrix.CreateRotationY(2.0f * GameMath.PI * (float)Id / 8.0f);
                Matrix Mat1 = Matrix.CreateRotationY(2.0f * GameMath.PI * (float)(Id + 1) / 8.0f);
                Mat0 *= mat;
                Mat1 *= mat;

                Vector3 Pos0 = mat.Translation + Mat0.Right * rad;
                Vector3 Pos1 = mat.Translation + Mat1.Right * rad;

                Vector3 Pos;

                if (CheckLineVsTriangle(lpos0, lpos1, Pos2, Pos0, Pos1,  out Pos))
                {
                    newpos = Pos;
                    return true;
                }
            }

            newpos = lpos0;

            return false;
        }
        
        /// <summary>
        /// Pushes a sphere off a segment: the closest point is lpos0, lpos1 or the perpendicular
        /// foot, depending on where the projection falls. A sphere closer than radius is moved away
        /// from it until the gap equals radius; with radius 1 and a gap of 0.6 it moves 0.4
        /// farther.
        /// </summary>
        public static bool CheckSphereVsLine(Vector3 spos, float radius, Vector3 lpos0, Vector3 lpos1, out Vector3 newpos)
        {
            float diff;
            Vector3 vec = spos - lpos0;
            Vector3 vec2 = lpos1 - lpos0;

            float vec2leng = vec2.Length();

            vec2.Normalize();

            float hitleng = Vector3.Dot(vec, vec2);

            if (hitleng <= 0.0f)
            {
                diff = vec.Length();
                if (diff < radius)
                {
                    vec.Normalize();
                    newpos = spos + vec * (radius - diff);
                    return true;
                }
                else
                {
                    newpos = spos;
                    return false;
                }
            }

            if (hitleng >= vec2leng)
            {
                vec = spos - lpos1;
                diff = vec.Length();
                if (diff < radius)
                {
                    vec.Normalize();
                    newpos = spos + vec * (radius - diff);
                    return true;
                }
                else
                {
                    newpos = spos;
                    return false;
                }
            }

            // Foot of the perpendicular; vec now points from the sphere to the line, which is why
            // the push subtracts it.
            Vector3 Pos = lpos0 + vec2 * hitleng;

            vec = Pos - spos;
            diff = vec.Length();

            if (diff < radius)
            {
                vec.Normalize();
                newpos = spos - vec * (radius - diff);
                return true;
            }
            else
            {
                newpos = spos;
                return false;
            }
        }

        /// <summary>
        /// Returns where the segment first enters the sphere. A start inside the sphere counts as a
        /// hit, and hitpos is then the sphere's centre.
        /// </summary>
        public static bool CheckLineVsSphere(Vector3 lpos0, Vector3 lpos1, Vector3 spos, float radius, out Vector3 hitpos)
        {
            Vector3 vec;
            
            vec = spos - lpos0;

            if (vec.LengthSquared() <= radius * radius)
            {
                //長さがいいので当たっている
                hitpos = spos;
                return true;
            }

            Vector3 lineVec = lpos1 - lpos0;

            float lineLeng = lineVec.Length();

            lineVec.Normalize();

            float hitleng = Vector3.Dot(vec, lineVec);

            if (hitleng < 0.0f)
            {
                hitpos = spos;
                return false;
            }


            Vector3 Pos = lpos0 + lineVec * hitleng;

            Vector3 tmp = Pos - spos;

            float len   = tmp.Length();

            if (len > radius)
            {
                hitpos = spos;
                return false;
            }

            // ofst is half the chord, so entry is at hitleng - ofst. For a segment from the origin
            // to (10,0,0) and a sphere of radius 1 at (5,0.6,0), hitleng 5, len 0.6 and ofst 0.8
            // give a hit at (4.2,0,0).
            float ofst = (float)Math.Sqrt(radius * radius - len * len);

            if (hitleng - ofst > lineLeng)
            {
                hitpos = spos;
                return false;
            }

            hitpos = lpos0 + lineVec * (hitleng - ofst);

            return true;
        }
        
        /// <summary>
        /// Segment vs triangle, with one-sided faces: a hit needs the segment to run from the front
        /// of the plane, on the side of (tpos1−tpos0)×(tpos2−tpos0), to or through it.
        /// </summary>
        public static bool CheckLineVsTriangle(Vector3 lpos0, Vector3 lpos1, Vector3 tpos0, Vector3 tpos1, Vector3 tpos2, out Vector3 hitpos)
        {
            Vector3 s0 = tpos1 - tpos0;
            Vector3 s1 = tpos2 - tpos0;

            Vector3 normal = Vector3.Cross(s0, s1);

            Vector3 vec = lpos1 - lpos0;

            // Rejecting dot >= 0 also guarantees leng0 - leng1 > 0 further down, since that
            // difference equals the negative of the segment's dot product with the unit normal.
            if (Vector3.Dot(vec, normal) >= 0)
            {
                //裏
                hitpos = lpos0;
                return false;
            }

            float normalLeng = normal.Length();

            normal.Normalize();

            //（１）と平面の距離
            Vector3 fv0 = lpos0 - tpos0;
            Vector3 fv1 = lpos1 - tpos0;

            float leng0 = Vector3.Dot(normal, fv0);
            float leng1 = Vector3.Dot(normal, fv1);

            // The endpoints' signed plane distances must straddle the plane. The crossing lies at
            // fraction leng0/(leng0-leng1) along the segment, so 3 and -1 give three quarters of
            // the way.
            if ((leng0 >= 0.0f) && (leng1 <= 0.0f))
            {
                //交点が見つかった
                Vector3 point = lpos0 + vec * leng0 / (leng0 - leng1);

                Vector3 vec0 = point - tpos0;

                // A positive dot means the point lies on the same side of both edges that leave
                // tpos0, i.e. outside the angle at tpos0.
                Vector3 msg0 = Vector3.Cross(vec0, s0);
                Vector3 msg1 = Vector3.Cross(vec0, s1);

                float dot = Vector3.Dot(msg0, msg1);

                if (dot > 0.0f)
                {
                    //中じゃねーよ
                    hitpos = lpos0;
                    return false;
                }

                // Each cross length is twice the area of a sub-triangle at tpos0. Inside the
                // angle, their sum exceeds twice the full area (normalLeng) only when the point is
                // past edge tpos1–tpos2; then the plane point is returned but the result is false.
                float len = msg0.Length() + msg1.Length();

                if (normalLeng >= len)
                {
                    hitpos = point;
                    return true;
                }
                else
                {
                    hitpos = point;
                    return false;
                }
            }
            else
            {
                hitpos = lpos0;
                return false;
            }

        }

        /// <summary>
        /// Pushes pos0 off pos1 when they are closer than radius in 3D. The push is scaled to the
        /// 3D overlap and then made horizontal, so its length shrinks with any vertical offset.
        /// </summary>
        public static bool CheckSphereVsSphereXZ(Vector3 pos0, Vector3 pos1, float radius, out Vector3 newpos)
        {
            Vector3 vec = pos0 - pos1;

            float diff = vec.Length();

            if (diff < 0.0001f)
            {
                vec = new Vector3(1.0f, 0.0f, 0.0f);
            }

            if (diff < radius)
            {
                vec.Normalize();
                vec *= radius - diff;
                // Coinciding points use +X as the push direction; for example a gap of 0.6 with
                // radius 1 moves pos0 0.4 along the flattened direction.
                vec.Y = 0.0f;
                newpos = pos0 + vec;
                return true;
            }
            else
            {
                newpos = pos0;
                return false;
            }


        }
    }
}
