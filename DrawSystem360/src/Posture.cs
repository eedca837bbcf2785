/*
 * Computes the pose of a skeleton whose bones are linked by first-child and next-sibling indices
 * in BoneData. Per-bone motion matrices are sampled from keyframes through GetKeyframe, and the
 * CalcMotion methods overwrite or blend them. CalcMatrix then walks the tree, combining each
 * bone's bind rotation and translation with its parent's result and its motion matrix into the
 * final matrices. StoreMatrix and BlendOldMatrix snapshot those final matrices and cross-fade
 * toward the snapshot. Initialize must come first: it sizes the arrays, resets the motion and
 * computes the bind pose from bone 0.
 */
using Microsoft.Xna.Framework;
using ContentExReader360;


namespace DrawSystem360
{
    public class Posture
    {
        BoneData m_BoneData;

        Matrix[] m_Matrix;
        Matrix[] m_MotMatrix;
        Matrix[] m_OldMatrix;

        public void Initialize(BoneData data)
        {
            m_BoneData = data;

            m_Matrix = new Matrix[m_BoneData.Length];
            m_MotMatrix = new Matrix[m_BoneData.Length];
            m_OldMatrix = new Matrix[m_BoneData.Length];

            ResetMotion();

            CalcMatrix(0, Matrix.Identity);
        }

        public void ResetMotion()
        {
            for (int i = 0; i < m_BoneData.Length; ++i)
            {
                m_MotMatrix[i] = Matrix.Identity;
            }
        }

        /// <summary>
        /// Assumes the keyframes are in ascending Frame order. With frames 0, 10 and 20, frame 15
        /// gives keys 1 and 2 with ratio 0.5. Frame 10 gives 1 and 1 with ratio 0, frame 25 gives 2
        /// and 2, and frame -5 gives 0 and 0.
        /// </summary>
        public void GetKeyframe(float frame, MotionData mot, out int prekey, out int nextkey, out float ratio)
        {
            prekey = -1;
            nextkey = -1;
            for (int i = 0; i < mot.NumKeyframe; ++i)
            {
                float f = mot.Keyframes[i].Frame;
                if (frame == f)
                {
                    prekey = i;
                    nextkey = i;
                    break;
                }
                else if (frame > f)
                {
                    prekey = i;
                }
                else if (frame < f)
                {
                    nextkey = i;
                    break;
                }
            }
            if ((prekey == -1) || (nextkey == -1))
            {
                // before the first keyframe, or past the last: hold it
                prekey = (prekey == -1) ? 0 : prekey;
                nextkey = prekey;
                ratio = 0.0f;
            }
            else if (prekey == nextkey)
            {
                ratio = 0.0f;
            }
            else
            {
                // With strictly increasing frames the denominator is never zero, because this
                // branch runs only when the two keys differ.
                ratio = (frame - (float)mot.Keyframes[prekey].Frame) / ((float)mot.Keyframes[nextkey].Frame - (float)mot.Keyframes[prekey].Frame);
            }
        }

        public void CalcMotion(float frame, MotionData mot)
        {
            int prekey, nextkey;
            float ratio;
            GetKeyframe(frame, mot, out prekey, out nextkey, out ratio);
            // 現在のフレームに対応したモーションを取得
            for (int i = 0; i < m_BoneData.Length; ++i)
            {
                // Bones beyond the motion's transform count keep whatever motion matrix they
                // already had.
                if (i < mot.Keyframes[0].Transform.Length)
                {
                    // Rotation and translation are interpolated separately, rotation as a
                    // quaternion and translation as a vector.
                    Quaternion q = Quaternion.Lerp(mot.Keyframes[prekey].Transform[i].Rotation, mot.Keyframes[nextkey].Transform[i].Rotation, ratio);
                    m_MotMatrix[i] = Matrix.CreateFromQuaternion(q);
                    m_MotMatrix[i].Translation = Vector3.Lerp(mot.Keyframes[prekey].Transform[i].Translation, mot.Keyframes[nextkey].Transform[i].Translation, ratio);
                }
            }
        }

        public void CalcMotionBlend(float frame, MotionData mot, float weight)
        {
            int prekey, nextkey;
            float ratio;
            GetKeyframe(frame, mot, out prekey, out nextkey, out ratio);
            // 現在のフレームに対応したモーションを取得
            for (int i = 0; i < m_BoneData.Length; ++i)
            {
                if (i < mot.Keyframes[0].Transform.Length)
                {
                    Quaternion q = Quaternion.Lerp(mot.Keyframes[prekey].Transform[i].Rotation, mot.Keyframes[nextkey].Transform[i].Rotation, ratio);
                    Matrix mot_mat = Matrix.CreateFromQuaternion(q);
                    mot_mat.Translation = Vector3.Lerp(mot.Keyframes[prekey].Transform[i].Translation, mot.Keyframes[nextkey].Transform[i].Translation, ratio);
                    // A weight of 0 keeps the current motion and 1 replaces it with the sampled
                    // one; 0.5 gives a halfway blend.
                    m_MotMatrix[i] = Lerp(m_MotMatrix[i], mot_mat, weight);
                }
            }
        }

        // カレントメモリしか参照しない
        public void CalcMotionBlendHierarchy(int startidx, float frame, MotionData mot, float weight)
        {
            int prekey, nextkey;
            float ratio;
            GetKeyframe(frame, mot, out prekey, out nextkey, out ratio);
            CalcMotionBlendSub(startidx, mot, prekey, nextkey, ratio, weight);
        }

        /// <summary>
        /// The recursion visits idx, every later sibling in its chain and all their descendants.
        /// Starting from startidx therefore also blends startidx's following siblings, not only its
        /// own subtree.
        /// </summary>
        public void CalcMotionBlendSub(int idx, MotionData mot, int prekey, int nextkey, float ratio, float weight)
        {
            if (idx < mot.Keyframes[0].Transform.Length)
            {
                Quaternion q = Quaternion.Lerp(mot.Keyframes[prekey].Transform[idx].Rotation, mot.Keyframes[nextkey].Transform[idx].Rotation, ratio);
                Matrix mot_mat = Matrix.CreateFromQuaternion(q);
                mot_mat.Translation = Vector3.Lerp(mot.Keyframes[prekey].Transform[idx].Translation, mot.Keyframes[nextkey].Transform[idx].Translation, ratio);
                m_MotMatrix[idx] = Lerp(m_MotMatrix[idx], mot_mat, weight);
            }

            if (m_BoneData.Bones[idx].Sibling >= 0)
            {
                CalcMotionBlendSub(m_BoneData.Bones[idx].Sibling, mot, prekey, nextkey, ratio, weight);
            }
            if (m_BoneData.Bones[idx].Child >= 0)
            {
                CalcMotionBlendSub(m_BoneData.Bones[idx].Child, mot, prekey, nextkey, ratio, weight);
            }
        }

        /// <summary>
        /// Row-vector order: the bind transform is placed in the parent's space, and the motion
        /// matrix is applied first, in the bone's local frame. Siblings receive the same parent
        /// matrix, while children receive this bone's result. Calling it with bone 0 and Identity
        /// fills every bone reachable from 0.
        /// </summary>
        public void CalcMatrix(int idx, Matrix current)
        {
            Matrix newmat = Matrix.CreateFromQuaternion(m_BoneData.Bones[idx].Rotation);
            newmat.Translation = m_BoneData.Bones[idx].Translation;
            newmat = newmat * current;
            newmat = m_MotMatrix[idx] * newmat;
            m_Matrix[idx] = newmat;
            if (m_BoneData.Bones[idx].Sibling >= 0)
            {
                CalcMatrix(m_BoneData.Bones[idx].Sibling, current);
            }
            if (m_BoneData.Bones[idx].Child >= 0)
            {
                CalcMatrix(m_BoneData.Bones[idx].Child, newmat);
            }
        }

        /// <summary>
        /// Same arithmetic as CalcMatrix for one bone, with no recursion and no store; the caller
        /// must pass the parent's final matrix.
        /// </summary>
        public Matrix CalcMatrixSingle(int idx, Matrix current)
        {
            Matrix newmat = Matrix.CreateFromQuaternion(m_BoneData.Bones[idx].Rotation);
            newmat.Translation = m_BoneData.Bones[idx].Translation;
            newmat = newmat * current;
            newmat = m_MotMatrix[idx] * newmat;

            return newmat;
        }

        /// <summary>
        /// Returns the internal array itself, so callers see later updates, and their writes change
        /// the pose.
        /// </summary>
        public Matrix[] GetMatrixList()
        {
            return m_Matrix;
        }

        public Matrix GetMatrix(int idx)
        {
            return m_Matrix[idx];
        }

        public void SetMatrix(int idx, Matrix mat)
        {
            m_Matrix[idx] = mat;
        }

        public Matrix GetMotMatrix(int idx)
        {
            return m_MotMatrix[idx];
        }

        public void SetMotMatrix(int idx, Matrix mat)
        {
            m_MotMatrix[idx] = mat;
        }

        /// <summary>
        /// Snapshot consumed by BlendOldMatrix, usually taken before a new pose is computed.
        /// </summary>
        public void StoreMatrix()
        {
            for (int i = 0; i < m_Matrix.Length; ++i)
            {
                m_OldMatrix[i] = m_Matrix[i];
            }
        }

        public void BlendOldMatrix(float ratio)
        {
            for (int i = 0; i < m_Matrix.Length; ++i)
            {
                // A ratio of 0 keeps the new pose and 1 restores the snapshot.
                m_Matrix[i] = Lerp(m_Matrix[i], m_OldMatrix[i], ratio);
            }
        }

        /// <summary>
        /// The result is rebuilt from a quaternion and a translation, so any scale or shear in the
        /// inputs is not carried over.
        /// </summary>
        private Matrix Lerp(Matrix mat0, Matrix mat1, float ratio)
        {
            Quaternion q0, q1;
            q0 = Quaternion.CreateFromRotationMatrix(mat0);
            q1 = Quaternion.CreateFromRotationMatrix(mat1);
            Matrix retMat = Matrix.CreateFromQuaternion(Quaternion.Lerp(q0, q1, ratio));
            retMat.Translation = Vector3.Lerp(mat0.Translation, mat1.Translation, ratio);
            return retMat;
        }
    }
}
