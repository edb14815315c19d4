// Stand-in for Unity's rendering, audio and animation components (UnityEngine): Camera, Sprite,
// SpriteRenderer, AudioClip, AudioSource and Animator. Nothing is drawn or heard; sizes, clips and
// animation states are kept, and animation events call their methods as Unity's do.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;

        // The first active camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in Host.ActiveComponents<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera"))
                        return c;
                return null;
            }
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Rect rect) => new Sprite { rect = rect };
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Vector2 size = Vector2.one;
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name) => new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }

        // No sound device: the clip is not heard.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName = "";
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public List<AnimationEvent> events = new List<AnimationEvent>();

        public void AddEvent(AnimationEvent evt) { events.Add(evt); }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; private set; }

        public RuntimeAnimatorController(params AnimationClip[] clips) { animationClips = clips; }
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        private RuntimeAnimatorController controller;
        private AnimationClip current;
        private float time;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                current = value != null && value.animationClips.Length > 0 ? value.animationClips[0] : null;
                time = 0f;
            }
        }

        // Starts the clip named state unless it is already playing; unknown states are ignored.
        public void Play(string stateName)
        {
            if (controller == null || (current != null && current.name == stateName))
                return;
            foreach (AnimationClip clip in controller.animationClips)
                if (clip.name == stateName)
                {
                    current = clip;
                    time = 0f;
                    return;
                }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = current != null ? current.name : "" };

        // Events fire once as time passes them; a finished clip returns to the first clip.
        internal void Advance(float dt)
        {
            if (!enabled || current == null)
                return;
            AnimationClip clip = current;
            float from = time;
            time += dt;
            foreach (AnimationEvent evt in clip.events.ToArray())
                if (evt.time >= from && evt.time < time && !destroyed)
                    gameObject.SendMessageInternal(evt.functionName, null);
            if (current == clip && time >= clip.length)
            {
                current = controller.animationClips[0];
                time = 0f;
            }
        }
    }
}
