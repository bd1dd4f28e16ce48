// Stand-in for spine-unity (SkeletonRenderer, SkeletonAnimation, SkeletonDataAsset) and spine-csharp (Spine.SkeletonData, Spine.Animation): keeps the animation name and each animation's duration.
using System.Collections.Generic;
using UnityEngine;

public class SkeletonRenderer : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset;

    public virtual void Reset()
    {
    }
}

public class SkeletonAnimation : SkeletonRenderer
{
    // Nothing here sets an animation: the name stays unset.
    public string AnimationName { get; }

    // Restarts the current animation; nothing plays here.
    public override void Reset()
    {
        base.Reset();
    }
}

// Durations per animation name; a name not listed lasts 1 s.
public class SkeletonDataAsset : Object
{
    internal Dictionary<string, float> animationDurations = new Dictionary<string, float>();

    private Spine.SkeletonData data;

    public Spine.SkeletonData GetSkeletonData(bool quiet)
    {
        if (data == null)
        {
            data = new Spine.SkeletonData(this);
        }
        return data;
    }
}

namespace Spine
{
    public class SkeletonData
    {
        private readonly SkeletonDataAsset asset;
        private readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

        internal SkeletonData(SkeletonDataAsset asset)
        {
            this.asset = asset;
        }

        public Animation FindAnimation(string animationName)
        {
            string key = animationName ?? "";
            float duration;
            if (!asset.animationDurations.TryGetValue(key, out duration))
            {
                duration = 1f;
            }
            Animation anim;
            if (!animations.TryGetValue(key, out anim) || anim.duration != duration)
            {
                anim = new Animation(duration);
                animations[key] = anim;
            }
            return anim;
        }
    }

    public class Animation
    {
        public float duration;

        internal Animation(float duration)
        {
            this.duration = duration;
        }
    }
}
