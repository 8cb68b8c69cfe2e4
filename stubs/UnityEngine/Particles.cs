// Stand-in for the game engine's particle systems (UnityEngine): no drawing. A system plays for its
// duration, carries one particle along its forward for the trigger module, then stops.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }
    public enum ParticleSystemTriggerEventType { Inside, Outside, Enter, Exit }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
        }

        public struct ShapeModule
        {
            internal ParticleSystem system;
            public float radius { get => system.shapeRadius; set => system.shapeRadius = value; }
        }

        public struct TriggerModule
        {
            internal ParticleSystem system;
            public int colliderCount => system.triggerColliders.Count;
            public void SetCollider(int index, Component collider)
            {
                List<Component> list = system.triggerColliders;
                while (list.Count <= index) list.Add(null);
                list[index] = collider;
            }
            public Component GetCollider(int index) => system.triggerColliders[index];
            public void RemoveCollider(int index) => system.triggerColliders.RemoveAt(index);
        }

        public float duration = 1f;
        public float startSpeed;
        public bool playOnAwake = true;
        public ParticleSystemStopAction stopAction;
        internal float shapeRadius = 1f;

        [NonSerialized] readonly List<Component> triggerColliders = new List<Component>();
        [NonSerialized] readonly HashSet<Component> inside = new HashSet<Component>();
        [NonSerialized] readonly List<Particle> entered = new List<Particle>();
        [NonSerialized] float elapsed;
        [NonSerialized] Vector3 origin, direction;
        public bool isPlaying { get; private set; }

        public ShapeModule shape => new ShapeModule { system = this };
        public TriggerModule trigger => new TriggerModule { system = this };

        public void Play()
        {
            isPlaying = true;
            elapsed = 0f;
            origin = transform.position;
            direction = transform.forward;
            inside.Clear();
        }

        public void Stop() => isPlaying = false;

        public int GetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> particles)
        {
            particles.Clear();
            // Only Enter returns particles in this stub; Inside, Outside and Exit always give an
            // empty list, whereas Unity reports particles for those types too.
            if (type == ParticleSystemTriggerEventType.Enter) particles.AddRange(entered);
            return particles.Count;
        }

        internal override void OnEngineEnable()
        {
            if (playOnAwake) Play();
        }

        internal override void OnEngineDisable() => isPlaying = false;

        Vector3 ParticleAt(float t) => origin + direction * startSpeed * Mathf.Min(t, duration);

        internal static void Tick(float dt)
        {
            if (dt <= 0f) return;
            foreach (ParticleSystem ps in Engine.FindAll<ParticleSystem>()) if (ps.isPlaying) ps.Advance(dt);
        }

        void Advance(float dt)
        {
            Vector3 from = ParticleAt(elapsed);
            elapsed += dt;
            Vector3 to = ParticleAt(elapsed);
            int samples = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(from, to) / 0.2f));
            for (int i = 1; i <= samples && isPlaying; i++)
            {
                Vector3 point = Vector3.Lerp(from, to, (float)i / samples);
                bool hit = false;
                foreach (Collider c in triggerColliders.OfType<Collider>().ToList())
                {
                    bool isIn = c && c.enabled && c.bounds.Contains(point);
                    if (isIn) hit |= inside.Add(c);
                    else inside.Remove(c);
                }
                if (!hit) continue;
                entered.Add(new Particle { position = point });
                SendToScripts("OnParticleTrigger");
                entered.Clear();
            }
            if (!isPlaying || elapsed < duration) return;
            isPlaying = false;
            // This message goes out whatever stopAction is, and Disable does nothing. Unity sends
            // OnParticleSystemStopped only when stopAction is Callback, and with Disable it
            // deactivates the GameObject.
            SendToScripts("OnParticleSystemStopped");
            if (stopAction == ParticleSystemStopAction.Destroy) Destroy(gameObject);
        }

        void SendToScripts(string message)
        {
            if (!this || !gameObject.activeInHierarchy) return;
            Engine.SendToScripts(gameObject, message);
        }
    }
}
