// Stand-in for the Unity engine: renderers, materials, animators, audio, particles, cameras, canvases, colliders, inspector attributes and Social.
// Nothing is drawn or played; the components keep the values the code sets. A copy made by Instantiate gets
// its own material, animator parameters and listeners, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;
using UnityStandIn;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = new Color(1, 1, 1);
		public Material(Material source) { name = source.name; color = source.color; }
		public Material(Shader shader) { }
		public void SetTextureScale(string name, Vector2 scale) { }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Renderer : Component
	{
		Material shared;
		object owner;
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		public Material sharedMaterial { get => shared; set { shared = value; owner = null; } }
		// Reading or assigning .material gives this renderer its own copy.
		public Material material
		{
			get { if (!ReferenceEquals(owner, this) && shared != null) { shared = new Material(shared); owner = this; } return shared; }
			set { shared = value == null ? null : new Material(value); owner = this; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1);
		public Vector2 size;
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public void SetPosition(int index, Vector3 position) { }
	}

	public class Animator : Behaviour
	{
		Dictionary<string, object> values;
		object owner;
		Dictionary<string, object> Values { get { if (!ReferenceEquals(owner, this)) { values = new Dictionary<string, object>(); owner = this; } return values; } }
		public void SetTrigger(string name) => Values[name] = true;
		public void SetBool(string name, bool value) => Values[name] = value;
		public bool GetBool(string name) => Values.TryGetValue(name, out var v) && v is bool b && b;
		public void SetInteger(string name, int value) => Values[name] = value;
		public void SetFloat(string name, float value) => Values[name] = value;
		public void SetLayerWeight(int layerIndex, float weight) => Values["layer " + layerIndex] = weight;
		public float speed = 1f;
		public void Play(string stateName) { }
	}

	// A clip's length in seconds, as its asset says (a blank placeholder is silent: 0).
	public class AudioClip : Object
	{
		public float length;
	}

	// Nothing is heard; a clip counts as playing from Play until its length has passed (a loop until stopped).
	public class AudioSource : Behaviour
	{
		float startedAt = float.NegativeInfinity;
		public float volume = 1f;
		public AudioClip clip;
		public bool loop;
		public bool isPlaying => clip != null && (loop ? startedAt > float.NegativeInfinity : Time.time < startedAt + clip.length);
		public void Play() => startedAt = Time.time;
	}

	public class ParticleSystem : Component
	{
		Color color = new Color(1, 1, 1);
		MinMaxCurve rate = new MinMaxCurve { constantMax = 10 };
		float simulationSpeed = 1f;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public Color startColor { get => color; set => color = value; }
		public float duration => 5f;
		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);

		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public MinMaxGradient startColor { get => new MinMaxGradient(ps.color); set => ps.color = value.color; }
			public float simulationSpeed { get => ps.simulationSpeed; set => ps.simulationSpeed = value; }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public MinMaxCurve rate { get => ps.rate; set => ps.rate = value; }
			public MinMaxCurve rateOverTime { get => ps.rate; set => ps.rate = value; }
		}

		public struct MinMaxCurve
		{
			public float constantMax { get; set; }
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constantMax = constant };
		}

		public struct MinMaxGradient
		{
			public Color color { get; set; }
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
		}
	}

	public class Camera : Behaviour
	{
		// The camera tagged "MainCamera"; where there is none, the scenes' main camera at the path both
		// scenes name for it ("SceneManager/CameraAnchor/MenuCamera"), found or created by the lookup rule.
		public static Camera main
		{
			get
			{
				var cam = EngineLoop.all.Where(g => g.activeInHierarchy && g.tag == "MainCamera").SelectMany(g => g.components).OfType<Camera>().FirstOrDefault(c => c.enabled);
				if (cam != null) return cam;
				var go = GameObject.Find("SceneManager/CameraAnchor/MenuCamera");
				if (go == null) return null;
				go.tag = "MainCamera";
				return go.GetComponent<Camera>();
			}
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
		public Vector3 WorldToScreenPoint(Vector3 position) => position;
	}

	public class Canvas : Behaviour
	{
		public string sortingLayerName = "Default";
		public Camera worldCamera;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float height = 2f;
	}

	public class Collider2D : Behaviour { }
	public class BoxCollider2D : Collider2D { }

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
	}

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	public class HideInInspector : Attribute { }

	// The platform sign-in; without a store platform (the default) a guest who is not signed in.
	public static class Social
	{
		public static ISocialPlatform Active { get; set; } = new GuestPlatform();
		public static ILocalUser localUser => Active.localUser;
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}

	sealed class GuestPlatform : ISocialPlatform, ILocalUser
	{
		public ILocalUser localUser => this;
		public bool authenticated => false;
		public string userName => "";
		public string id => "";
	}
}
