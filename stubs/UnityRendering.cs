// Stand-in for what only draws in Unity (renderers, sprites, materials, lights, particles,
// animators, cameras, canvases, rect transforms and the immediate-mode GUI): each keeps the values
// that scripts set and read, and GUI calls are recorded as what the screen shows this frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object { internal int texWidth, texHeight; public int width => texWidth; public int height => texHeight; }
	public class Texture2D : Texture { }
	public sealed class RenderTexture : Texture { public RenderTexture(int width, int height, int depth) { texWidth = width; texHeight = height; } }
	public sealed class MovieTexture : Texture
	{
		[NonSerialized] internal bool playing;
		public void Play() { playing = true; Engine.Log("Movie: play " + name); }
	}
	public sealed class Sprite : Object { internal Texture2D texture; }
	public sealed class RuntimeAnimatorController : Object { }

	public sealed class Material : Object
	{
		internal Dictionary<string, float> floats = new Dictionary<string, float>();
		public Texture mainTexture;
		public Material() { }
		internal Material(Material source) { name = source.name + " (Instance)"; mainTexture = source.mainTexture; floats = new Dictionary<string, float>(source.floats); }
		public void SetFloat(string property, float value) => floats[property] = value;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder, sortingLayerID;
		public string sortingLayerName = "Default";
		internal Material sharedMaterial;
		[NonSerialized] Material instance;
		// Reading gives this renderer's own copy of its material, as in Unity.
		public Material material
		{
			get => instance ??= sharedMaterial == null ? new Material() : new Material(sharedMaterial);
			set { sharedMaterial = value; instance = null; }
		}
	}
	public sealed class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; }
	public sealed class TrailRenderer : Renderer { }
	public sealed class LineRenderer : Renderer
	{
		internal Vector3[] positions = new Vector3[2];
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
	}

	public sealed class Light : Behaviour { public Color color = Color.white; public float intensity = 1, range = 10; }

	public sealed class ParticleSystem : Component
	{
		internal bool loop = true, playing;
		internal float duration = 5, playStart;
		public float emissionRate = 10;
		public Color startColor = Color.white;
		// A system that does not loop stops once its duration has passed.
		public bool isPlaying => playing && (loop || Time.time - playStart < duration);
		public bool isStopped => !isPlaying;
		public void Play() { playing = true; playStart = Time.time; }
		public void Stop() => playing = false;
		public EmissionModule emission => new EmissionModule { system = this };

		public struct EmissionModule
		{
			internal ParticleSystem system;
			public MinMaxCurve rate { get => new MinMaxCurve(system.emissionRate); set => system.emissionRate = value.constant; }
		}
		public struct MinMaxCurve { public float constant; public MinMaxCurve(float constant) { this.constant = constant; } }
	}

	public sealed class Animator : Behaviour
	{
		public float speed = 1;
		public RuntimeAnimatorController runtimeAnimatorController;
		[NonSerialized] internal Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] internal Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		public void SetBool(string name, bool value) => bools[name] = value;
		public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;
	}

	public sealed class Canvas : Behaviour { public int sortingOrder; }

	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public Rect rect = new Rect(0, 0, 1, 1);
		public RenderTexture targetTexture;
		public float aspect => Screen.width * rect.width / (Screen.height * rect.height);
		public static Camera main
		{
			get
			{
				foreach (var g in Host.Objects)
					if (g.tag == "MainCamera" && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
				return null;
			}
		}
		// Orthographic projection onto this camera's part of the screen, in pixels.
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			// Only the camera's position enters the projection, while Unity projects through the
			// camera's whole transform, so the result matches Unity only for a camera that is
			// neither rotated nor scaled.
			Vector3 c = transform.position;
			float halfH = orthographicSize, halfW = orthographicSize * aspect;
			return new Vector3((rect.x + ((p.x - c.x) / (2 * halfW) + 0.5f) * rect.width) * Screen.width,
				(rect.y + ((p.y - c.y) / (2 * halfH) + 0.5f) * rect.height) * Screen.height, p.z - c.z);
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100, 100), anchoredPosition;
		// Pivot in the centre: the rect's corners sit half its size either side of the position.
		public Vector2 offsetMax
		{
			get => anchoredPosition + sizeDelta * 0.5f;
			set { Vector2 min = anchoredPosition - sizeDelta * 0.5f; sizeDelta = value - min; anchoredPosition = min + sizeDelta * 0.5f; }
		}
		public Rect rect
		{
			get
			{
				Vector2 size = sizeDelta;
				if (parent is RectTransform p) size += Vector2.Scale(p.rect.size, anchorMax - anchorMin);
				return new Rect(size * -0.5f, size);
			}
		}
		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
		}
	}

	public static class RectTransformUtility
	{
		// Without a camera the canvas is in screen space, so world units are pixels.
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
	}

	public enum TextAnchor { UpperLeft }
	public enum ScaleMode { ScaleToFit }
	public sealed class GUIStyleState { public Color textColor; }
	public sealed class GUIStyle { public TextAnchor alignment; public int fontSize; public GUIStyleState normal = new GUIStyleState(); }

	public static class GUI
	{
		internal static List<string> shown = new List<string>();
		public static int depth;
		public static Color color = Color.white;
		public static void DrawTexture(Rect position, Texture image) => shown.Add($"texture {image?.name} at {position} alpha {color.a:0.##} depth {depth}");
		/// <summary>
		/// The scale mode is dropped and the image is logged at the full rect, as with the
		/// two-argument call; Unity's ScaleToFit keeps the image's aspect inside the rect.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) => DrawTexture(position, image);
		public static void Label(Rect position, string text, GUIStyle style) => shown.Add($"label '{text}' at {position} size {style.fontSize}");
	}
}
