// Stand-in for the Unity engine's services and built-in components: Debug, Time, Input, Screen, Camera,
// Application, Handheld, Renderer, colliders, ParticleSystem, Texture2D, SceneManager.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// All three print the same line here; Unity tags warnings and errors with their own log
		/// type.
		/// </summary>
		public static void Log(object message) => EngineHost.Print(message?.ToString() ?? "Null");
		public static void LogWarning(object message) => EngineHost.Print(message?.ToString() ?? "Null");
		public static void LogError(object message) => EngineHost.Print(message?.ToString() ?? "Null");
		public static void LogException(Exception e) => EngineHost.Print(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
	}

	public static class Time
	{
		/// <summary>
		/// Fixed here, where Unity reports the measured length of the last frame.
		/// </summary>
		public static float deltaTime => 1f / 30f;
		public static float time => (float)Engine.time;
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		internal static readonly System.Collections.Generic.HashSet<KeyCode> pending = new System.Collections.Generic.HashSet<KeyCode>();
		internal static readonly System.Collections.Generic.HashSet<KeyCode> current = new System.Collections.Generic.HashSet<KeyCode>();
		public static bool GetKeyUp(KeyCode key) => current.Contains(key);
	}

	public static class Screen
	{
		// phone shaped, portrait; the host may change it (e.g. 4:3)
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}

	public class Camera : Behaviour
	{
		// screen and world map one to one
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>
		/// Fixed here; Unity reports the device's real connection.
		/// </summary>
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// Only sets a flag for the host; Unity closes the running player.
		/// </summary>
		public static void Quit() { EngineHost.QuitRequested = true; }
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	public static class Handheld
	{
		/// <summary>
		/// These three do nothing here; Unity drives the device's activity indicator.
		/// </summary>
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] int m_SortingOrder;
		[SerializeField] Bounds m_Bounds;
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
		// world-space bounds; the stand-ins that draw (tk2d) keep them up to date
		public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }
	}

	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Size = Vector3.one;
		[SerializeField] Vector3 m_Center;
		public Vector3 size { get => m_Size; set => m_Size = value; }
		public Vector3 center { get => m_Center; set => m_Center = value; }
	}

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		[SerializeField] Color m_StartColor = Color.white;
		[SerializeField] uint m_RandomSeed;
		[SerializeField] Vector3 m_ShapeBox = Vector3.one;
		[SerializeField] bool m_Playing = true;

		public Color startColor { get => m_StartColor; set => m_StartColor = value; }
		public uint randomSeed { get => m_RandomSeed; set => m_RandomSeed = value; }
		public bool isPlaying => m_Playing;
		public void Play() { m_Playing = true; }
		public void Stop() { m_Playing = false; }
		/// <summary>
		/// Empty here; Unity removes the particles already emitted.
		/// </summary>
		public void Clear() { }
		public ShapeModule shape => new ShapeModule(this);

		public struct ShapeModule
		{
			readonly ParticleSystem system;
			internal ShapeModule(ParticleSystem ps) { system = ps; }
			public Vector3 box { get => system.m_ShapeBox; set => system.m_ShapeBox = value; }
		}
	}

	public class Texture2D : Object
	{
		public int width { get; }
		public int height { get; }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		internal static string activeName = "";
		public static Scene GetActiveScene() => new Scene { name = activeName };
		public static void LoadScene(string sceneName)
		{
			// An unknown scene throws here; Unity only logs an error.
			if (!Engine.builders.ContainsKey(sceneName))
				throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded: no builder registered (EngineHost.RegisterScene).");
			Engine.pendingScene = sceneName;
		}
	}
}
