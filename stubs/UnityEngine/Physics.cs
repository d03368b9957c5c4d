// Stand-in for Unity's engine (UnityEngine): 2D physics over boxes. Bodies move each fixed step and are
// stopped by other objects' solid colliders; a body that starts to overlap a trigger sends OnTriggerEnter2D.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public struct RaycastHit2D {
		public Collider2D collider;
		public Vector2 point;
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
		internal virtual void Box (out Vector2 min, out Vector2 max) { min = max = transform.position; }
		internal bool live { get { return alive && enabled && gameObject.running; } }
	}

	public sealed class BoxCollider2D : Collider2D {
		public Vector2 size = Vector2.one;
		public Vector2 offset;

		// the box's bounds in the world; a turned box keeps its bounds, so a square body turns freely
		internal override void Box (out Vector2 min, out Vector2 max) {
			Vector2 c = transform.TransformPoint(offset);
			Vector3 s = transform.lossyScale;
			Vector2 e = new Vector2(Math.Abs(size.x * s.x * 0.5f), Math.Abs(size.y * s.y * 0.5f));
			min = c - e;
			max = c + e;
		}
	}

	public sealed class Rigidbody2D : Component {
		internal float mass = 1;
		public float drag;
		internal Vector2 velocity;
		public bool isKinematic;
		internal Vector2 force;
		internal float? turn;

		public void AddForce (Vector2 f) { force += f; }
		public void MoveRotation (float angle) { turn = angle; }
		public void Sleep () { velocity = force = Vector2.zero; }
	}

	public static class Physics2D {
		internal static HashSet<Tuple<Collider2D, Collider2D>> contacts = new HashSet<Tuple<Collider2D, Collider2D>>();

		// with a zero direction: the collider under the point, the one nearest the camera first
		public static RaycastHit2D Raycast (Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = ~4) {
			return Cast(origin, Vector2.zero, direction, distance, layerMask);
		}

		public static RaycastHit2D BoxCast (Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask) {
			return Cast(origin, size * 0.5f, direction, distance, layerMask);
		}

		// the first collider that a box of half size 'half' meets moving from origin along the direction
		static RaycastHit2D Cast (Vector2 origin, Vector2 half, Vector2 direction, float distance, int mask) {
			RaycastHit2D hit = new RaycastHit2D();
			Vector2 d = direction.normalized;
			float best = float.MaxValue;
			foreach (Collider2D c in Host.colliders) {
				if (!c.live || (mask & 1 << c.gameObject.layer) == 0) continue;
				Vector2 min, max;
				c.Box(out min, out max);
				float t = 0, tMax = float.MaxValue;
				for (int i = 0; i < 2; i++) {
					float o = i == 0 ? origin.x : origin.y, v = i == 0 ? d.x : d.y;
					float lo = (i == 0 ? min.x - half.x : min.y - half.y), hi = (i == 0 ? max.x + half.x : max.y + half.y);
					if (Math.Abs(v) < 1e-6f) {
						if (o < lo || o > hi) tMax = -1;
					} else {
						float t1 = (lo - o) / v, t2 = (hi - o) / v;
						t = Math.Max(t, Math.Min(t1, t2));
						tMax = Math.Min(tMax, Math.Max(t1, t2));
					}
				}
				if (tMax < t || t > distance) continue;
				// a point query ranks by depth, the camera looking along z
				float rank = d == Vector2.zero ? c.transform.position.z : t;
				if (rank < best) {
					best = rank;
					Vector2 p = origin + d * t;
					hit.collider = c;
					hit.point = new Vector2(Math.Min(Math.Max(p.x, min.x), max.x), Math.Min(Math.Max(p.y, min.y), max.y));
				}
			}
			return hit;
		}

		internal static void Step () {
			float dt = Time.deltaTime;
			HashSet<Tuple<Collider2D, Collider2D>> now = new HashSet<Tuple<Collider2D, Collider2D>>();
			Collider2D[] all = Host.colliders.ToArray();
			foreach (Rigidbody2D b in Host.bodies.ToArray()) {
				if (!b.alive || !b.gameObject.running) continue;
				if (b.turn.HasValue) b.transform.rotation = Quaternion.Euler(0, 0, b.turn.Value);
				b.turn = null;
				Collider2D[] own = Array.FindAll(b.GetComponentsInChildren<Collider2D>(), c => c.live);
				if (!b.isKinematic) {
					b.velocity = (b.velocity + b.force * (dt / b.mass)) * (1 / (1 + dt * b.drag));
					b.force = Vector2.zero;
					b.velocity.x = Move(b, own, 0, b.velocity.x * dt) / dt;
					b.velocity.y = Move(b, own, 1, b.velocity.y * dt) / dt;
				}
				foreach (Collider2D a in own)
					foreach (Collider2D o in all)
						if ((a.isTrigger || o.isTrigger) && o.live && Array.IndexOf(own, o) < 0 && Overlap(a, o, Vector2.zero)) {
							Tuple<Collider2D, Collider2D> pair = Tuple.Create(a, o);
							now.Add(pair);
							if (!contacts.Contains(pair)) {
								Host.Send(a.gameObject, "OnTriggerEnter2D", o);
								Host.Send(o.gameObject, "OnTriggerEnter2D", a);
							}
						}
			}
			contacts = now;
		}

		// moves the body along one axis as far as solid colliders let it; one it already overlaps lets it out
		static float Move (Rigidbody2D b, Collider2D[] own, int axis, float delta) {
			Vector2 step = axis == 0 ? new Vector2(delta, 0) : new Vector2(0, delta);
			foreach (Collider2D a in own) {
				if (a.isTrigger) continue;
				Vector2 amin, amax;
				a.Box(out amin, out amax);
				foreach (Collider2D o in Host.colliders) {
					if (o.isTrigger || !o.live || Array.IndexOf(own, o) >= 0 || Overlap(a, o, Vector2.zero) || !Overlap(a, o, step)) continue;
					Vector2 omin, omax;
					o.Box(out omin, out omax);
					float free = axis == 0 ? (delta > 0 ? omin.x - amax.x : omax.x - amin.x) : (delta > 0 ? omin.y - amax.y : omax.y - amin.y);
					delta = delta > 0 ? Math.Max(0, Math.Min(delta, free)) : Math.Min(0, Math.Max(delta, free));
					step = axis == 0 ? new Vector2(delta, 0) : new Vector2(0, delta);
				}
			}
			b.transform.position += (Vector3)step;
			return delta;
		}

		static bool Overlap (Collider2D a, Collider2D o, Vector2 shift) {
			Vector2 amin, amax, omin, omax;
			a.Box(out amin, out amax);
			o.Box(out omin, out omax);
			const float slop = 1e-3f;
			return amin.x + shift.x < omax.x - slop && amax.x + shift.x > omin.x + slop && amin.y + shift.y < omax.y - slop && amax.y + shift.y > omin.y + slop;
		}
	}
}
