// Stand-in for the Unity engine: AudioClip, AudioSource and AudioListener as plain data holders.
// Nothing is heard; a playing source reports isPlaying for the clip's length in real time.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float m_length;

		/// <summary>
		/// Seconds; clips are made by Host.CreateClip.
		/// </summary>
		public float length { get { return m_length; } }
	}

	public class AudioSource : Behaviour
	{
		float volumeValue = 1f;
		float startedAt;
		bool playing;

		public AudioSource()
		{
			pitch = 1f;
			dopplerLevel = 1f;
			minDistance = 1f;
			maxDistance = 500f;
			playOnAwake = true;
		}

		/// <summary>
		/// Clamped to 0..1.
		/// </summary>
		public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
		public float pitch { get; set; }
		public AudioClip clip { get; set; }
		public float dopplerLevel { get; set; }
		public bool loop { get; set; }
		public float minDistance { get; set; }
		public float maxDistance { get; set; }
		public bool playOnAwake { get; set; }

		/// <summary>
		/// True from Play for the clip's length of real time, or until Pause when looping.
		/// </summary>
		public bool isPlaying
		{
			get
			{
				if (!playing || clip == null)
					return false;
				return loop || Time.realtimeSinceStartup - startedAt < clip.length;
			}
		}

		/// <summary>
		/// Plays the clip from its start; without a clip nothing plays.
		/// </summary>
		public void Play()
		{
			playing = clip != null;
			startedAt = Time.realtimeSinceStartup;
		}

		public void Pause()
		{
			playing = false;
		}
	}

	public class AudioListener : Behaviour
	{
	}
}
