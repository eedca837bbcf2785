/*
 * Rebuilds a BoneData from compiled XNA content by reading a 32-bit count and then that many
 * bones, each as six fields in a fixed order that the stream must match.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace ContentExReader360
{
    public class ContentTypeReaderBone : ContentTypeReader<BoneData>
    {
        protected override BoneData Read(ContentReader input, BoneData existingInstance)
        {
            BoneData data;
            // A caller-supplied instance is reused, but its Bones array is replaced, not appended
            // to.
            if (existingInstance == null)
            {
                data = new BoneData();
            }
            else
            {
                data = existingInstance;
            }
            // The count is read raw, and a negative value makes the array allocation throw.
            data.Length = input.ReadInt32();
            data.Bones = new Bone[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                data.Bones[i] = new Bone();
                data.Bones[i].Index = input.ReadObject<int>();
                data.Bones[i].Name = input.ReadObject<string>();
                data.Bones[i].Translation = input.ReadObject<Vector3>();
                data.Bones[i].Rotation = input.ReadObject<Quaternion>();
                data.Bones[i].Sibling = input.ReadObject<int>();
                data.Bones[i].Child = input.ReadObject<int>();
            }
            return data;
        }
    }
}
