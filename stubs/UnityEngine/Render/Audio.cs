// Part of the stand-in for the Unity engine: sound. Nothing is heard; the source keeps its clip,
// volume and loop, and reads as playing from Play until Stop.
namespace UnityEngine
{
	public enum AudioType
	{
		UNKNOWN = 0,
		ACC = 1,
		AIFF = 2,
		MPEG = 13,
		OGGVORBIS = 14,
		WAV = 20
	}

	public class AudioClip : Object
	{
		public AudioClip()
		{
		}

		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = clip != null;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}
}
