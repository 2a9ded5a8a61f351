// Stand-in for Unity's audio, particles, renderers, sprites and textures (UnityEngine): their state only, nothing is heard or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    #region Audio

    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }

    public class AudioClip : Object
    {
        // Seconds.
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Only the name and a length of lengthSamples / frequency are kept: channels and
            // stream are ignored and the clip holds no samples, while Unity's created clip
            // allocates its sample data.
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public float spatialBlend;
        public AudioRolloffMode rolloffMode;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public bool playOnAwake = true;

        private bool _playing;
        private float _startTime;
        private float _oneShotsEnd;

        // A clip that does not loop ends after its length (in unscaled time).
        public bool isPlaying
        {
            get
            {
                float now = Time.realtimeSinceStartup;
                return _playing && clip != null && (loop || now - _startTime < clip.length) || now < _oneShotsEnd;
            }
        }

        public void Play()
        {
            _playing = true;
            _startTime = Time.realtimeSinceStartup;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            // volumeScale is ignored and nothing is mixed; the call only pushes back the end time
            // that isPlaying checks, where Unity plays the clip scaled by volumeScale.
            _oneShotsEnd = Mathf.Max(_oneShotsEnd, Time.realtimeSinceStartup + clip.length);
        }

        public void Stop()
        {
            _playing = false;
            _oneShotsEnd = 0f;
        }
    }

    #endregion

    #region Particles

    public class ParticleSystem : Component
    {
        private bool _playing;
        private bool _paused;

        public bool isPlaying { get { return _playing; } }
        public bool isPaused { get { return _paused; } }
        public bool isStopped { get { return !_playing && !_paused; } }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren)) { p._playing = true; p._paused = false; }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren)) { p._playing = false; p._paused = true; }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren)) { p._playing = false; p._paused = false; }
        }

        // Fast-forwards by t seconds, then pauses.
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            // Unity advances the systems by t seconds (from the start when restart is true) before
            // pausing; this stub ignores t and restart and only pauses.
            Pause(withChildren);
        }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }
    }

    #endregion

    #region Rendering

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    #endregion
}
