// Stand-in for the Unity engine: the legacy Animation component and its AnimationStates as
// plain data holders; a playing state's time runs with Time.time.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class AnimationState
	{
		internal float length;
		float speedValue = 1f;
		float timeAtStart;
		float startedAt;
		bool playing;

		public float speed
		{
			get { return speedValue; }
			set
			{
				// The time so far is kept, so a new speed counts from now on.
				timeAtStart = time;
				startedAt = Time.time;
				speedValue = value;
			}
		}

		/// <summary>
		/// Time in clip lengths: 1 when the clip has played once.
		/// </summary>
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } }

		float time { get { return playing ? timeAtStart + (Time.time - startedAt) * speedValue : timeAtStart; } }

		/// <summary>
		/// Starts from the beginning unless already playing.
		/// </summary>
		internal void Play()
		{
			if (playing)
				return;
			playing = true;
			timeAtStart = 0f;
			startedAt = Time.time;
		}
	}

	public class Animation : Behaviour
	{
		/// <summary>
		/// State names and clip lengths, set through Host.AddAnimationState.
		/// </summary>
		internal Dictionary<string, float> clips = new Dictionary<string, float>();
		/// <summary>
		/// The states of each component, kept outside its fields so an Instantiate copy gets its own.
		/// </summary>
		static readonly ConditionalWeakTable<Animation, Dictionary<string, AnimationState>> states =
			new ConditionalWeakTable<Animation, Dictionary<string, AnimationState>>();

		/// <summary>
		/// The state of that name, or null.
		/// </summary>
		public AnimationState this[string name]
		{
			get
			{
				float length;
				if (name == null || !clips.TryGetValue(name, out length))
					return null;
				Dictionary<string, AnimationState> own = states.GetOrCreateValue(this);
				AnimationState state;
				if (!own.TryGetValue(name, out state))
				{
					state = new AnimationState();
					state.length = length;
					own[name] = state;
				}
				return state;
			}
		}

		/// <summary>
		/// False when there is no state of that name.
		/// </summary>
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			state.Play();
			return true;
		}
	}
}
