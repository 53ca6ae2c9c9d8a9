// Stand-in for the Unity engine: Behaviour, a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		/// <summary>
		/// A MonoBehaviour gets OnEnable/OnDisable when this changes while its object is active.
		/// </summary>
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				MonoBehaviour b = this as MonoBehaviour;
				if (b != null)
					b.Refresh();
			}
		}
	}
}
