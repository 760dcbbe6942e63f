// Stand-in for the game engine's sprites, sound, camera, animator and UI image: they keep their
// state and do no rendering or sound output.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }

    public enum SpriteMaskInteraction { None, VisibleInsideMask }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        public int sortingOrder;
        public SpriteMaskInteraction maskInteraction;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float vol = 1;
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause is called. In Unity it turns false by itself
        /// when a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        internal override void Reset() => isPlaying = false;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        /// <summary>Cameras draw from the lowest depth up; each sees the layers of its cullingMask.</summary>
        public float depth;
        public int cullingMask = -1;
        /// <summary>
        /// Unity returns the first enabled camera tagged MainCamera; this stub returns the last.
        /// </summary>
        public static Camera main => allCameras.Where(c => c.tag == "MainCamera").LastOrDefault();
        public static Camera[] allCameras => Engine.LiveComponents<Camera>().Where(c => c.enabled).ToArray();

        /// <summary>
        /// p.z is ignored and the point keeps the camera's z. Unity takes p.z as the distance in
        /// front of the camera, and its WorldToScreenPoint returns that distance as z, where this
        /// stub returns 0.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float k = 2 * orthographicSize / Screen.height;
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            float k = 2 * orthographicSize / Screen.height;
            var c = transform.position;
            return new Vector3((w.x - c.x) / k + Screen.width / 2f, (w.y - c.y) / k + Screen.height / 2f);
        }
    }

    public class AnimationClip : Object
    {
        public float length = 1;
        public bool isLooping = true;
        /// <summary>Children of the animated object that are active only while this clip plays.</summary>
        public string[] shows = new string[0];
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        AnimationClip current;
        string trigger;
        float played;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set { controller = value; trigger = null; Play(value?.animationClips.FirstOrDefault()); }
        }

        AnimationClip Current => current ?? controller?.animationClips.FirstOrDefault();

        public void SetTrigger(string name) => trigger = name;
        public void ResetTrigger(string name) { if (trigger == name) trigger = null; }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            Current == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = Current } };

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = Current?.name };

        internal void Tick(float dt)
        {
            if (controller == null) return;
            if (trigger != null)
            {
                var next = controller.animationClips.FirstOrDefault(c => c.name == trigger);
                trigger = null;
                if (next != null) { Play(next); return; }
            }
            played += dt;
            var clip = Current;
            if (clip != null && !clip.isLooping && played >= clip.length) Play(controller.animationClips[0]);
        }

        void Play(AnimationClip clip)
        {
            current = clip;
            played = 0;
            if (controller == null) return;
            foreach (var c in controller.animationClips)
                foreach (var n in c.shows)
                    foreach (Transform child in transform)
                        if (child.gameObject.name == n) child.gameObject.SetActive(false);
            foreach (var n in clip?.shows ?? new string[0])
                foreach (Transform child in transform)
                    if (child.gameObject.name == n) child.gameObject.SetActive(true);
        }

        internal override void Reset() { current = null; trigger = null; played = 0; }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>A UI button: its click (Press, sent by the player) calls what onClick holds.</summary>
    public class Button : MonoBehaviour
    {
        public System.Action onClick;
        void Press() => onClick?.Invoke();
    }
}
