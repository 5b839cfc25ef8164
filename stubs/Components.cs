// Engine stand-in: a plain replacement for the Unity engine's rendering, sound, tilemap and UI
// components. It keeps their state and draws or plays nothing. It is not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public bool flipX;
        public bool enabled = true;
        public string sortingLayerName = "Default";
    }

    public class Animator : Component
    {
        private readonly Dictionary<string, object> parameters = new();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
    }

    public class AudioSource : Component
    {
        /// <summary>
        /// The clips PlayOneShot was given, for the host to count.
        /// </summary>
        public readonly List<AudioClip> OneShots = new();

        /// <summary>
        /// Kept within 0 to 1, as the engine keeps it.
        /// </summary>
        public float volume { get; set => field = Mathf.Clamp01(value); } = 1;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => OneShots.Add(clip);

        /// <summary>
        /// Plays the clip once, at full volume, from a new object at the position.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            var source = new GameObject("One shot audio").AddComponent<AudioSource>();
            source.transform.position = position;
            source.PlayOneShot(clip);
        }
    }

    public class RuleTile : Tilemaps.TileBase
    {
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : ScriptableObject
    {
    }

    /// <summary>
    /// Cell (x, y) is centred on the point (x, y).
    /// </summary>
    public class Tilemap : Component
    {
        private readonly Dictionary<Vector3Int, TileBase> tiles = new();
        private readonly Dictionary<Vector3Int, Color> colors = new();

        public bool HasTile(Vector3Int position) => tiles.ContainsKey(position);
        public TileBase GetTile(Vector3Int position) => tiles.GetValueOrDefault(position);
        public void SetColor(Vector3Int position, Color color) => colors[position] = color;

        /// <summary>
        /// A null tile clears the cell.
        /// </summary>
        public void SetTile(Vector3Int position, TileBase tile)
        {
            if (tile is null)
            {
                tiles.Remove(position);
            }
            else
            {
                tiles[position] = tile;
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1;
    }

    public class Slider : Behaviour
    {
        private float current;

        public event Action<float> onValueChanged;

        /// <summary>
        /// A change fires onValueChanged.
        /// </summary>
        public float value
        {
            get => current;
            set
            {
                if (current != value)
                {
                    current = value;
                    onValueChanged?.Invoke(value);
                }
            }
        }

        public void SetValueWithoutNotify(float input) => current = input;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text;
    }
}
