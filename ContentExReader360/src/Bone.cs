/*
 * Plain data classes that hold a skeleton's bones: each bone's index, name, translation, rotation,
 * sibling and child values.
 */
using System;
using Microsoft.Xna.Framework;

namespace ContentExReader360
{
    public class Bone
    {
        public int Index;
        public string Name;
        public Vector3 Translation;
        public Quaternion Rotation;
        public int Sibling;
        public int Child;
    }
    public class BoneData
    {
        public int Length;
        public Bone[] Bones;
    }
}
