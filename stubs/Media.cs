// Stand-in for UnityEngine's Animator, AnimationClip, AudioSource/AudioClip/AudioListener and ParticleSystem: they keep triggers, clips and play state; nothing is animated, heard or emitted.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Motion : Object
    {
    }

    public sealed class AnimationClip : Motion
    {
        private float m_Length;

        internal AnimationClip()
        {
        }

        internal AnimationClip(string name, float length)
        {
            this.name = name;
            m_Length = length;
        }

        public float length
        {
            get { return m_Length; }
        }
    }

    public struct AnimatorClipInfo
    {
        private readonly AnimationClip m_Clip;

        internal AnimatorClipInfo(AnimationClip clip)
        {
            m_Clip = clip;
        }

        public AnimationClip clip
        {
            get { return m_Clip; }
        }
    }

    public sealed class Animator : Behaviour
    {
        private readonly List<string> m_Triggers = new List<string>();
        private float m_Speed = 1f;

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public void SetTrigger(string name)
        {
            m_Triggers.Add(name);
        }

        // The current state is the one the last trigger led to: a clip of that name, 1 second long.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (layerIndex != 0 || m_Triggers.Count == 0)
            {
                return new AnimatorClipInfo[0];
            }
            AnimationClip clip = new AnimationClip(m_Triggers[m_Triggers.Count - 1], 1f);
            return new AnimatorClipInfo[] { new AnimatorClipInfo(clip) };
        }

        public void Rebind()
        {
            m_Triggers.Clear();
        }
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class AudioSource : Behaviour
    {
        private AudioClip m_Clip;
        private bool m_Loop;
        private bool m_PlayOnAwake = true;
        private float m_Pitch = 1f;
        private int m_Priority = 128;
        private bool m_Started;
        private bool m_Paused;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = value; }
        }

        public int priority
        {
            get { return m_Priority; }
            set { m_Priority = Mathf.Clamp(value, 0, 256); }
        }

        // Playing and not paused. Clips have no length here, so a sound plays until stopped.
        public bool isPlaying
        {
            get { return m_Started && !m_Paused; }
        }

        // The engine's part when the source starts or stops running (enabled on an active object):
        // a play-on-awake source with a clip starts playing, a source that stops running stops.
        internal void Running(bool running)
        {
            if (!running)
            {
                Stop();
            }
            else if (m_PlayOnAwake && m_Clip != null)
            {
                Play();
            }
        }

        public void Play()
        {
            m_Started = true;
            m_Paused = false;
        }

        public void Stop()
        {
            m_Started = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (m_Started)
            {
                m_Paused = true;
            }
        }

        public void UnPause()
        {
            m_Paused = false;
        }

        // A one-shot plays over the source's own clip and leaves its state alone.
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }

    public sealed class ParticleSystem : Component
    {
        private bool m_Playing;
        private float m_Time;

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_Playing = true;
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem system in Systems(true))
            {
                system.m_Playing = false;
            }
        }

        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.m_Time = 0f;
            }
        }

        // Advances by t seconds (from the start when restart), then leaves the system paused, as Unity does.
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (restart)
                {
                    system.m_Time = 0f;
                }
                system.m_Time += t;
                system.m_Playing = false;
            }
        }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren || gameObject == null)
            {
                return new ParticleSystem[] { this };
            }
            List<ParticleSystem> systems = new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>());
            if (!systems.Contains(this))
            {
                systems.Insert(0, this);
            }
            return systems;
        }
    }
}
