// Stand-in for the Unity engine (UnityEngine.ParticleSystem): a clock for emission and particle lifetime, no particles.
namespace UnityEngine {
	public sealed class ParticleSystem : Component {
		// Emission runs for duration seconds; each particle lives startLifetime seconds.
		public float duration = 5f;
		public float startLifetime = 5f;

		bool playing;
		bool paused;
		float startTime;
		float pausedAt;
		float particlesUntil = -1f;

		float elapsed { get { return paused ? pausedAt : Time.time - startTime; } }
		bool running { get { return (playing || paused) && elapsed < duration + startLifetime; } }

		public bool isPlaying { get { return playing && !paused && running; } }

		public void Play() {
			if (paused) {
				startTime = Time.time - pausedAt;
				paused = false;
			}
			else if (!isPlaying) {
				startTime = Time.time;
			}
			playing = true;
		}

		// Emission stops; the particles already out live on until their lifetime ends.
		public void Stop() {
			if (running) {
				float e = elapsed;
				float emittedUntil = Mathf.Min(e, duration);
				particlesUntil = Time.time + emittedUntil + startLifetime - e;
			}
			playing = false;
			paused = false;
		}

		public void Clear() {
			particlesUntil = -1f;
		}

		// Restarts, runs t seconds ahead and stays paused there, as Unity's Simulate(t) does.
		public void Simulate(float t) {
			playing = true;
			paused = true;
			pausedAt = t;
			particlesUntil = -1f;
		}

		public bool IsAlive() {
			return running || Time.time < particlesUntil;
		}
	}
}
