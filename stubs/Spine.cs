// Stand-in for spine-unity (SkeletonRenderer, SkeletonAnimation, SkeletonDataAsset) and spine-csharp (Spine.SkeletonData, Spine.Animation): no animation name is set; each animation lasts 1 s (no skeleton data ships).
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

// No skeleton data ships with the game (blank art), so every animation lasts 1 s.
public class SkeletonDataAsset : Object
{
    public Spine.SkeletonData GetSkeletonData(bool quiet)
    {
        return new Spine.SkeletonData();
    }
}

namespace Spine
{
    public class SkeletonData
    {
        internal SkeletonData()
        {
        }

        public Animation FindAnimation(string animationName)
        {
            return new Animation(1f);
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
