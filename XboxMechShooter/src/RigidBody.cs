/*
 * Simulates a body as a set of control points held together by distance constraints, advanced one
 * step per Update call. Each step moves the points by their stored speed and by gravity, then
 * lifts them out of the terrain with friction and bounce. Five relaxation passes follow, restoring
 * link lengths and, when bones were given, bone lengths and angle limits measured in a frame built
 * from six control points. Each point's new speed is then its net displacement over the step,
 * clamped to SpeedLim. Initialize must be called before Update or any other method.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace XboxMechShooter
{
    public class RigidBody
    {
        // 物理定数
        private const float Gravity = 1.0f / 50.0f;	// 重力
        /// <summary>
        /// The fraction of the into-ground speed component returned outward on contact.
        /// </summary>
        private const float Rebound = 0.99f;       	// 反発率
        /// <summary>
        /// The fraction of tangential speed kept on a ground contact; 0.15 means 85% of sliding
        /// speed is lost per contact step.
        /// </summary>
        private const float Mu = 0.15f;            	// 摩擦係数
        /// <summary>
        /// The cap on speed length, applied at the end of Update and in AddVector.
        /// </summary>
        private const float SpeedLim = 1.0f;      	// 速度制限

        // 制御点
        public struct ControlPoint
        {
            public bool IsBone;     // ボーンに属するか否か
            public Vector3 Pos;     // 現在座標
            /// <summary>
            /// Set at the start of each step, and moved on ground contact, so that speed can be
            /// rederived from it afterwards.
            /// </summary>
            public Vector3 OldPos;  // １ステップ前の座標
            public Vector3 Speed;   // 速度
        }
        // リンク
        public struct Link
        {
            public int Index0;
            public int Index1;
            /// <summary>
            /// The rest length; Initialize ignores the value passed in and measures it from the
            /// start positions.
            /// </summary>
            public float Dist;
            public Link(int idx0, int idx1, float dist)
            {
                Index0 = idx0;
                Index1 = idx1;
                Dist = dist;
            }
        }
        // ボーン
        public struct Bone
        {
            public int Index0;
            public int Index1;
            public float Dist;
            public float Angle;      // 回転可能角(pi)
            /// <summary>
            /// The bone's rest direction from Index0 to Index1 in the untransformed vertex table,
            /// later rotated into the current body frame.
            /// </summary>
            public Vector3 BaseVector;
            public Bone(int idx0, int idx1, float dist, float ang)
            {
                Index0 = idx0;
                Index1 = idx1;
                Dist = dist;
                Angle = ang;
                BaseVector = new Vector3(0, 0, 0);
            }
        }
        // 変数
        private ControlPoint[] m_Point;     // 制御点
        private Link[] m_Link;              // リンク情報（自動）
        private Bone[] m_Bone;              // ボーン情報（手動）
        /// <summary>
        /// Needs at least six entries; pairs 0-1, 2-3 and 4-5 are averaged into the left, right and
        /// centre points of the body frame.
        /// </summary>
        private int[] m_MakeMatrix;         // ボーン作成に使う制御点
        private float m_Radius;             // 半径
        /// <summary>
        /// True if any point not on a bone touched the ground in the last Update.
        /// </summary>
        private bool m_Bound;               // 接地判定
        // 初期設定
        public void Initialize(Vector3[] vtbl, Link[] ltbl, Matrix mat, Vector3 speed, float radius, Bone[] bone, int[] makemat)
        {
            int i;
            // Points keep the order of vtbl; the indices in links, bones and makemat all refer to
            // it.
            m_Point = new ControlPoint[vtbl.Length];
            m_Link = new Link[ltbl.Length];
            m_Radius = radius;
            for (i = 0; i < vtbl.Length; i++)
            {
                m_Point[i] = new ControlPoint();
                m_Point[i].IsBone = false;
                // Start positions are vtbl transformed by mat, and every point gets the same
                // starting speed.
                m_Point[i].Pos = Vector3.Transform(vtbl[i], mat);
                m_Point[i].OldPos = m_Point[i].Pos;
                m_Point[i].Speed = speed;
            }
            for (i = 0; i < ltbl.Length; i++)
            {
                Vector3 vec;
                m_Link[i] = new Link();
                m_Link[i].Index0 = ltbl[i].Index0;
                m_Link[i].Index1 = ltbl[i].Index1;
                // Link rest lengths are measured from the transformed positions, so any scale in
                // mat scales the links too.
                vec = m_Point[m_Link[i].Index0].Pos - m_Point[m_Link[i].Index1].Pos;
                m_Link[i].Dist = vec.Length();
            }
            if (bone != null)
            {
                m_Bone = new Bone[bone.Length];
                for (i = 0; i < bone.Length; i++)
                {
                    Vector3 vec;
                    m_Bone[i] = new Bone();
                    m_Bone[i].Index0 = bone[i].Index0;
                    m_Bone[i].Index1 = bone[i].Index1;
                    // Bone length and base vector come from the untransformed vtbl, unlike links,
                    // so scale in mat does not apply to bones.
                    vec = vtbl[m_Bone[i].Index1] - vtbl[m_Bone[i].Index0];
                    m_Bone[i].Dist = vec.Length();
                    m_Bone[i].Angle = bone[i].Angle;
                    m_Bone[i].BaseVector = vec;
                    // Points at either end of a bone are flagged, which keeps them from setting
                    // m_Bound on contact.
                    m_Point[m_Bone[i].Index0].IsBone = true;
                    m_Point[m_Bone[i].Index1].IsBone = true;
                }
                // makemat is read only when bone is not null.
                m_MakeMatrix = new int[makemat.Length];
                for (i = 0; i < makemat.Length; i++)
                {
                    m_MakeMatrix[i] = makemat[i];
                }
            }
            else
            {
                m_Bone = null;
                m_MakeMatrix = null;
            }
            m_Bound = false;
        }
        // 更新
        public void Update()
        {
            float height;
            int i, j;
            m_Bound = false;
            for (j = 0; j < m_Point.Length; j++)
            {
                m_Point[j].OldPos = m_Point[j].Pos;
                m_Point[j].Pos += m_Point[j].Speed;
                m_Point[j].Pos.Y -= Gravity;
                // A point counts as penetrating when the terrain height at its X,Z is above its
                // lowest extent, Pos.Y minus m_Radius.
                height = Map.GetHeight(m_Point[j].Pos.X, m_Point[j].Pos.Z);
                if (height > m_Point[j].Pos.Y - m_Radius)
                {
                    m_Point[j].Pos.Y = height + m_Radius;
                    Vector3 nrm = Map.GetNormal(m_Point[j].Pos.X, m_Point[j].Pos.Z);
                    float tmp = Vector3.Dot(m_Point[j].Speed, nrm);
                    // Speed is reflected only when it points into the surface; a point already
                    // moving away keeps its speed.
                    if (tmp < 0.0f)
                    {
                        // 接線方向に摩擦を加える
                        Vector3 vec = m_Point[j].Speed - nrm * tmp;
                        vec *= Mu;
                        // 法線方向に反発する
                        vec -= nrm * tmp * Rebound;
                        // For example, with normal (0,1,0) and speed (0.4,-0.2,0), tmp is -0.2,
                        // the tangential part becomes (0.06,0,0), and the result is
                        // (0.06,0.198,0).
                        m_Point[j].Speed = vec;

                        // Resetting OldPos to one new-speed step behind means the
                        // displacement-based speed at the end reflects the bounce, not the snap up
                        // onto the surface.
                        m_Point[j].OldPos = m_Point[j].Pos - m_Point[j].Speed;
                    }
                    if (m_Point[j].IsBone == false)
                    {
                        m_Bound = true;
                    }
                }
            }
            // Five sequential passes; each constraint corrects positions already moved by earlier
            // ones, so more passes bring lengths closer to rest.
            for (int loop = 0; loop < 5; loop++)
            {
                for (i = 0; i < m_Link.Length; i++)
                {
                    Vector3 vec;
                    float dist;
                    // Each link moves both ends by half the error along their line; for example,
                    // rest 1 and current 1.2 moves each end 0.1 toward the other.
                    vec = m_Point[m_Link[i].Index1].Pos - m_Point[m_Link[i].Index0].Pos;
                    dist = vec.Length();
                    vec.Normalize();
                    vec *= (m_Link[i].Dist - dist);
                    m_Point[m_Link[i].Index0].Pos -= vec * 0.5f;
                    m_Point[m_Link[i].Index1].Pos += vec * 0.5f;
                }
                if (m_Bone != null)
                {
                    // Builds the body frame: CreateWorld receives lf - cn as forward and ri - lf
                    // as up.
                    Vector3 lf = (m_Point[m_MakeMatrix[0]].Pos + m_Point[m_MakeMatrix[1]].Pos) * 0.5f;
                    Vector3 ri = (m_Point[m_MakeMatrix[2]].Pos + m_Point[m_MakeMatrix[3]].Pos) * 0.5f;
                    Vector3 cn = (m_Point[m_MakeMatrix[4]].Pos + m_Point[m_MakeMatrix[5]].Pos) * 0.5f;
                    Vector3 axisX = (ri - lf);
                    Vector3 axisZ = (lf - cn);
                    Matrix matWorld = Matrix.CreateWorld(new Vector3(0, 0, 0), axisZ, axisX);
                    for (i = 0; i < m_Bone.Length; i++)
                    {
                        // Rotating BaseVector by the body frame gives the bone's rest direction in
                        // the current pose (vn0), which is compared against its actual direction
                        // (vn1).
                        Vector3 vtbl = Vector3.TransformNormal(m_Bone[i].BaseVector, matWorld);
                        Vector3 vn0 = Vector3.Normalize(vtbl);
                        Vector3 vec = m_Point[m_Bone[i].Index1].Pos - m_Point[m_Bone[i].Index0].Pos;
                        Vector3 vn1 = Vector3.Normalize(vec);
                        float dist = vec.Length();
                        // The bone length is corrected with the same half-and-half split used for
                        // links.
                        Vector3 t0 = vn1 * (m_Bone[i].Dist - dist);
                        m_Point[m_Bone[i].Index0].Pos -= t0 * 0.5f;
                        m_Point[m_Bone[i].Index1].Pos += t0 * 0.5f;
                        float t1 = Vector3.Dot(vn0, vn1);
                        // A dot product below cos(Angle) means the bone has turned more than Angle
                        // radians from its rest direction.
                        if (t1 < (float)Math.Cos(m_Bone[i].Angle))
                        {
                            Vector3 axis = Vector3.Cross(vn0, vn1);
                            Vector3 nrm = Vector3.Cross(axis, vn0);
                            nrm.Normalize();
                            // nrm is the part of vn1 perpendicular to vn0, so vn0 +
                            // nrm*tan(Angle), normalised, lies exactly Angle from vn0 toward vn1;
                            // for example, Angle π/4 gives the 45° direction.
                            Vector3 n2 = vn0 + nrm * (float)Math.Tan(m_Bone[i].Angle);
                            n2.Normalize();
                            // The bone is rebuilt around its current midpoint at exactly its rest
                            // length along the clamped direction.
                            Vector3 ce = (m_Point[m_Bone[i].Index1].Pos + m_Point[m_Bone[i].Index0].Pos) * 0.5f;
                            m_Point[m_Bone[i].Index0].Pos = ce - n2 * m_Bone[i].Dist * 0.5f;
                            m_Point[m_Bone[i].Index1].Pos = ce + n2 * m_Bone[i].Dist * 0.5f;
                        }
                    }
                    // 地形よりめり込んだら復元する
                    for (i = 0; i < m_Point.Length; i++)
                    {
                        height = Map.GetHeight(m_Point[i].Pos.X, m_Point[i].Pos.Z);
                        if (height > m_Point[i].Pos.Y - m_Radius)
                        {
                            m_Point[i].Pos.Y = height + m_Radius;
                        }
                    }
                }
            }
            for (i = 0; i < m_Point.Length; i++)
            {
                // The new speed includes collision and constraint corrections, since it is the net
                // displacement from OldPos.
                m_Point[i].Speed = m_Point[i].Pos - m_Point[i].OldPos;
                // For example, speed (1.2,0,1.6) has length 2 and is scaled down to (0.6,0,0.8).
                if (m_Point[i].Speed.Length() > SpeedLim)
                {
                    m_Point[i].Speed.Normalize();
                    m_Point[i].Speed *= SpeedLim;
                }
            }
        }
        // 制御点を返す
        public ControlPoint[] GetControlPoint()
        {
            // Returns the internal array itself, so element writes made through the returned
            // reference change the body.
            return m_Point;
        }
        // 指定制御点に力を加える
        public void AddVector(int start, int num, Vector3 vec)
        {
            // Translates points start through start+num-1 in both Pos and OldPos and adds vec to
            // their speed, clamped to SpeedLim.
            for (int i = start; i < start + num; i++)
            {
                m_Point[i].Pos += vec;
                m_Point[i].OldPos += vec;
                m_Point[i].Speed += vec;
                if (m_Point[i].Speed.Length() > SpeedLim)
                {
                    m_Point[i].Speed.Normalize();
                    m_Point[i].Speed *= SpeedLim;
                }
            }
        }
        // 指定制御点に速度を加える
        public void AddSpeed(int idx, Vector3 vec)
        {
            // The added speed is not clamped here; the clamp happens at the end of the next
            // Update.
            m_Point[idx].Speed += vec;
        }
        // 指定制御点に位置移動する
        public void AddPos(int idx, Vector3 vec)
        {
            // Moves Pos only; the next Update copies Pos into OldPos before moving, so this shift
            // is not turned into speed.
            m_Point[idx].Pos += vec;
        }
        // 着床しているかを返す
        public bool IsBound()
        {
            // Reports the result of the most recent Update only.
            return m_Bound;
        }
    } // class RigidBody
}
