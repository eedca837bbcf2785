/*
 * Reads keyframed skeletal motion from compiled XNA content: three 32-bit counts, then for each
 * keyframe a frame number followed by one translation and rotation per bone. KeyTransform holds
 * one bone's pose, Keyframe groups those poses for one frame, and MotionData carries the counts
 * and the keyframe array that the reader fills.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace ContentExReader360
{
    //骨の動き情報（座標と回転）
    public class KeyTransform
    {
        public Vector3 Translation;
        public Quaternion Rotation;
    }

    //ボーンの動き情報
    public class Keyframe
    {
        public int Frame; //フレーム
        public KeyTransform[] Transform;
    }


    public class MotionData
    {
        public int Length;
        public int NumKeyframe; //キーフレームの数
        public int NumBone; //ボーンの数
        public Keyframe[] Keyframes; //キーフレーム配列
    }

    public class ContentTypeReaderMotion : ContentTypeReader<MotionData>
    {
        protected override MotionData Read(ContentReader input, MotionData existingInstance)
        {
            MotionData data;
            if (existingInstance == null)
            {
                data = new MotionData();
            }
            else
            {
                data = existingInstance;
            }
            // Length is only stored; NumKeyframe and NumBone alone set the array sizes and loop
            // bounds.
            data.Length = input.ReadInt32();
            data.NumKeyframe = input.ReadInt32();
            data.NumBone = input.ReadInt32();
            data.Keyframes = new Keyframe[data.NumKeyframe];
            for (int i = 0; i < data.NumKeyframe; i++)
            {
                data.Keyframes[i] = new Keyframe();
                data.Keyframes[i].Frame = input.ReadInt32();
                // Every keyframe gets exactly NumBone transforms, so 30 keyframes with 20 bones
                // reads 600 translation and rotation pairs.
                data.Keyframes[i].Transform = new KeyTransform[data.NumBone];
                for (int j = 0; j < data.NumBone; j++)
                {
                    data.Keyframes[i].Transform[j] = new KeyTransform();
                    data.Keyframes[i].Transform[j].Translation = input.ReadObject<Vector3>();
                    data.Keyframes[i].Transform[j].Rotation = input.ReadObject<Quaternion>();
                }
            }
            return data;
        }
    }   
    
}
