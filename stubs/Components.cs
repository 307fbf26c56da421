// Stand-in for Unity: the engine's components that src/ and the start use. No renderer, physics
// or audio output: each holds the values that the scripts set. Not the engine's own code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    /// <summary>
    /// Orthographic only, and never rotated: the view is 2 * orthographicSize high, centred on the
    /// camera, and as wide as the screen's aspect makes it.
    /// </summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;

        /// <summary>
        /// The first active camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        private Vector2 ViewSize => new Vector2(2f * orthographicSize * Screen.width / Screen.height, 2f * orthographicSize);

        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (viewport.x - 0.5f) * ViewSize.x, p.y + (viewport.y - 0.5f) * ViewSize.y, p.z + viewport.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 p = transform.position;
            return new Vector3(((world.x - p.x) / ViewSize.x + 0.5f) * Screen.width, ((world.y - p.y) / ViewSize.y + 0.5f) * Screen.height, world.z - p.z);
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    /// <summary>
    /// On a screen-space-overlay canvas a RectTransform's position is in screen pixels.
    /// </summary>
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// For a screen-space-overlay canvas only (cam null): the point relative to the rect's
        /// position, turned back by its rotation.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Quaternion.Inverse(rect.rotation) * ((Vector3)screenPoint - rect.position);
            return true;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public enum ParticleSystemStopAction
    {
        None,
        Disable,
        Destroy,
        Callback
    }

    /// <summary>
    /// Holds its state; the modules are handles that read and write the system itself. A system
    /// that is stopped while its stopAction is Destroy is destroyed at the end of the frame.
    /// </summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        private MinMaxCurve radial;
        private ParticleSystemStopAction stopAction;

        public void Play() => isPlaying = true;
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => isPlaying = false;

        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule { system = this };
        public MainModule main => new MainModule { system = this };

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }
        }

        public struct VelocityOverLifetimeModule
        {
            internal ParticleSystem system;

            public MinMaxCurve radial
            {
                get => system.radial;
                set => system.radial = value;
            }
        }

        public struct MainModule
        {
            internal ParticleSystem system;

            public ParticleSystemStopAction stopAction
            {
                get => system.stopAction;
                set => system.stopAction = value;
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>
    /// Plays nothing aloud: isPlaying is true from Play until Stop or, when it doesn't loop, until
    /// its clip has played through at its pitch.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop;
        private bool playing;
        private float startTime;

        public bool isPlaying => playing && (loop || Time.time - startTime < clip.length / System.Math.Abs(pitch));

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop() => playing = false;
    }

    /// <summary>
    /// Keeps what was drawn, in order, for the host to read after Engine.DrawGizmos.
    /// </summary>
    public static class Gizmos
    {
        public record Drawn(string shape, Color color, Vector3 center, Vector3 size);

        public static Color color;
        public static readonly List<Drawn> drawn = new List<Drawn>();

        public static void DrawCube(Vector3 center, Vector3 size) => drawn.Add(new Drawn("cube", color, center, size));
        public static void DrawWireCube(Vector3 center, Vector3 size) => drawn.Add(new Drawn("wire cube", color, center, size));
    }
}

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : Object
    {
    }

    public class Tile : TileBase
    {
    }

    /// <summary>
    /// Cells one unit square, counted from the tilemap's position.
    /// </summary>
    public class Tilemap : Component
    {
        private readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        public void SetTile(Vector3Int position, TileBase tile) => tiles[position] = tile;
        public bool HasTile(Vector3Int position) => tiles.GetValueOrDefault(position) != null;

        public Vector3Int WorldToCell(Vector3 world)
        {
            Vector3 local = world - transform.position;
            return new Vector3Int(Mathf.FloorToInt(local.x), Mathf.FloorToInt(local.y), Mathf.FloorToInt(local.z));
        }
    }
}
