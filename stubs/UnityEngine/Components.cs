// Stand-in for the Unity engine: renderers, materials, animators, audio, particles, cameras, canvases, inspector attributes and Social.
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

	public class SkinnedMeshRenderer : Renderer { }

	public class Animator : Behaviour
	{
		Dictionary<string, object> values;
		object owner;
		Dictionary<string, object> Values { get { if (!ReferenceEquals(owner, this)) { values = new Dictionary<string, object>(); owner = this; } return values; } }
		public void SetTrigger(string name) => Values[name] = true;
		public void SetBool(string name, bool value) => Values[name] = value;
		public void SetInteger(string name, int value) => Values[name] = value;
		public void Play(string stateName) { }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public AudioClip clip;
		public void Play() { }
	}

	public class ParticleSystem : Component
	{
		Color color = new Color(1, 1, 1);
		MinMaxCurve rate = new MinMaxCurve { constantMax = 10 };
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
		}

		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public MinMaxCurve rate { get => ps.rate; set => ps.rate = value; }
		}

		public struct MinMaxCurve
		{
			public float constantMax { get; set; }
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
	}

	public class Canvas : Behaviour
	{
		public string sortingLayerName = "Default";
	}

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
