// Part of the stand-in for the Unity engine: the particle system (pre-5.5 properties). Nothing is
// drawn; it keeps its settings and runs a clock: after Play it is playing for `duration` seconds of
// game time (scaled by playbackSpeed, held by Pause) unless it loops, and alive that long plus
// startLifetime.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		private bool playing_;
		private bool paused_;
		private float elapsed_;
		private float lastTime_;

		public float duration { get; set; } = 1f;
		public bool loop { get; set; }
		public bool enableEmission { get; set; } = true;
		public float playbackSpeed { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public float startLifetime { get; set; } = 1f;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 1f;
		public float emissionRate { get; set; } = 10f;
		public int particleCount { get; private set; }

		public bool isPaused { get { return paused_; } }
		public bool isStopped { get { return !playing_ && !paused_; } }
		public float time { get { Advance(); return elapsed_; } }

		public bool isPlaying
		{
			get
			{
				Advance();
				return playing_ && !paused_ && (loop || elapsed_ < duration);
			}
		}

		private void Advance()
		{
			float now = Time.time;
			if (playing_ && !paused_)
				elapsed_ += (now - lastTime_) * playbackSpeed;
			lastTime_ = now;
		}

		private ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.Advance();
				// A paused system goes on from where it was; a stopped or finished one starts over.
				if (!ps.playing_ || !(ps.loop || ps.elapsed_ < ps.duration))
					ps.elapsed_ = 0f;
				ps.playing_ = true;
				ps.paused_ = false;
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.Advance();
				ps.playing_ = false;
				ps.paused_ = false;
				ps.particleCount = 0;
			}
		}

		public void Pause()
		{
			Pause(true);
		}

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.Advance();
				ps.paused_ = ps.playing_;
			}
		}

		public void Clear()
		{
			particleCount = 0;
		}

		public void Emit(int count)
		{
			particleCount += count;
		}

		// Moves the clock to t seconds after the start and holds it there (paused), as the engine does.
		public void Simulate(float t, bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.Advance();
				ps.elapsed_ = t;
				ps.playing_ = true;
				ps.paused_ = true;
			}
		}

		public bool IsAlive()
		{
			return IsAlive(true);
		}

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.Advance();
				if (ps.playing_ && (ps.loop || ps.paused_ || ps.elapsed_ < ps.duration + ps.startLifetime))
					return true;
			}
			return false;
		}
	}
}
