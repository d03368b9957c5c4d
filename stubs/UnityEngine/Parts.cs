// Stand-in for Unity's engine (UnityEngine): the components and assets whose state the game sets and reads.
// Nothing is drawn or heard: a renderer, a sound or a particle system is its state alone.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public class Camera : Behaviour {
		public float orthographicSize = 5;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public static Camera main {
			get {
				// a disabled camera can be returned here, while Unity's Camera.main takes only an
				// enabled one
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c.tag == "MainCamera") return c;
				return null;
			}
		}
		// an orthographic camera looking along z
		public Vector3 ScreenToWorldPoint (Vector3 p) {
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect, c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint (Vector3 p) {
			Vector3 c = transform.position;
			return new Vector3(((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width, ((p.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, p.z - c.z);
		}
	}

	public sealed class AnimationEvent {
		public string functionName;
	}

	public sealed class AnimationClip : Object {
		public float length;
		// the stand-in's curve: where the clip leaves the object's localPosition at its end, if anywhere
		public Vector3? localPosition;
		internal List<AnimationEvent> events = new List<AnimationEvent>();
		// the event fires at the clip's end
		public void AddEvent (AnimationEvent e) { events.Add(e); }
	}

	public sealed class Animation : Behaviour {
		public bool playAutomatically = true;
		List<AnimationClip> clips = new List<AnimationClip>();
		AnimationClip current;
		float time;
		bool begun;
		List<string> queue = new List<string>();

		internal override Component Copy () {
			Animation a = new Animation();
			a.clips = clips;
			a.enabled = enabled;
			a.playAutomatically = playAutomatically;
			return a;
		}

		public void AddClip (AnimationClip clip, string newName) {
			clip.name = newName;
			clips.Add(clip);
		}

		// the first clip
		public bool Play () { return clips.Count > 0 && Play(clips[0].name); }
		public bool Play (string name) {
			AnimationClip clip = clips.Find(c => c.name == name);
			if (clip == null) return false;
			queue.Clear();
			if (current != clip) time = 0;
			current = clip;
			return true;
		}
		public void PlayQueued (string name) {
			if (current == null) Play(name);
			else queue.Add(name);
		}
		public bool IsPlaying (string name) { return current != null && current.name == name; }
		public void Stop (string name) { if (IsPlaying(name)) current = null; }

		internal void Step () {
			if (!begun && playAutomatically) Play();
			begun = true;
			if (current == null) return;
			time += Time.deltaTime;
			if (time < current.length - 1e-4f) return;
			AnimationClip done = current;
			current = null;
			if (done.localPosition.HasValue) transform.localPosition = done.localPosition.Value;
			foreach (AnimationEvent e in done.events) Host.Send(gameObject, e.functionName);
			if (current == null && queue.Count > 0) {
				current = clips.Find(c => c.name == queue[0]);
				queue.RemoveAt(0);
				time = 0;
			}
		}
	}

	public sealed class AudioClip : Object {
		public float length = 1;
	}

	public sealed class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		/// <summary>
		/// isPlaying ignores the pitch, while in Unity a pitch of 2 ends the clip in half its
		/// length
		/// </summary>
		public float pitch = 1;
		float start = float.MaxValue;

		// playing from its start until its clip ends, or for ever when it loops
		public bool isPlaying { get { return Time.time >= start && (loop || clip == null || Time.time < start + clip.length); } }
		public void Play () { start = Time.time; }
		// the delay counts samples at 44.1 kHz
		public void Play (ulong delay) { start = Time.time + delay / 44100f; }
		public void Stop () { start = float.MaxValue; }
		// a one-shot sound leaves no state
		public void PlayOneShot (AudioClip clip) { }
	}

	public static class AudioListener {
		public static float volume = 1;
	}

	public enum AudioReverbPreset { Livingroom, StoneCorridor, Dizzy }

	public sealed class AudioReverbZone : Behaviour {
		public AudioReverbPreset reverbPreset;
	}

	public sealed class ParticleSystem : Component {
		public bool isPlaying { get; private set; }
		/// <summary>
		/// it stays playing until Stop, while Unity's system that does not loop stops playing once
		/// its duration and particles run out
		/// </summary>
		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
		public void Clear () { }
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material;
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer {
		public Sprite sprite;
	}

	public sealed class Sprite : Object { }

	public sealed class Material : Object { }

	public sealed class MeshFilter : Component {
		public Mesh mesh;
	}

	public struct CombineInstance {
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public sealed class Mesh : Object {
		/// <summary>
		/// the arrays are handed out as they are, so changing an element changes the mesh, while
		/// Unity's getter returns a copy, and triangle indices are not checked against the vertex
		/// count as Unity checks them
		/// </summary>
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];

		// joins the meshes into this one, each moved by its matrix
		public void CombineMeshes (CombineInstance[] combine) {
			List<Vector3> v = new List<Vector3>();
			List<int> t = new List<int>();
			foreach (CombineInstance c in combine) {
				foreach (int i in c.mesh.triangles) t.Add(v.Count + i);
				foreach (Vector3 p in c.mesh.vertices) v.Add(c.transform.MultiplyPoint3x4(p));
			}
			vertices = v.ToArray();
			triangles = t.ToArray();
		}
	}

	public sealed class TextMesh : Component {
		public string text;
		public Color color = Color.white;
	}

	public sealed class GUIText : Behaviour {
		public string text;
	}

	public sealed class TextAsset : Object {
		public TextAsset (string text) { this.text = text; }
		public string text { get; private set; }
	}
}
