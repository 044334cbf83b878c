// Stand-in for Spine runtime (Spine, Spine.Unity): skeleton data as plain objects the scene fills, and
// SkeletonAnimation's current animation name.
using System;
using UnityEngine;

namespace Spine
{
    public class ExposedList<T>
    {
        public T[] Items = new T[0];

        public void Add(T item)
        {
            Array.Resize(ref Items, Items.Length + 1);
            Items[Items.Length - 1] = item;
        }
    }

    public class Animation
    {
        public string name;
        public float duration;

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }
    }

    public class SkeletonData
    {
        public ExposedList<Animation> animations = new ExposedList<Animation>();
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset
    {
        public SkeletonData skeletonData = new SkeletonData();

        public SkeletonData GetSkeletonData(bool quiet)
        {
            return skeletonData;
        }
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        // The animation playing (null: none).
        public string AnimationName { get; set; }
    }
}
