// Stand-in for UnityEngine's enums (SystemLanguage, KeyCode, RuntimePlatform, ...) with Unity's numeric values.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        ChineseSimplified = 40,
        ChineseTraditional = 41
    }

    public enum KeyCode
    {
        Escape = 27,
        Space = 32
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3
    }

    public enum LightShadows
    {
        None = 0,
        Hard = 1
    }

    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    /// <summary>
    /// Only some of Unity's constraint flags are here: FreezeRotationY (32) and the combined masks
    /// are absent.
    /// </summary>
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationZ = 64
    }

    public enum CollisionDetectionMode
    {
        ContinuousDynamic = 2
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }
}
