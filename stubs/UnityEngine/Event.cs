// Stand-in for the Unity engine: Event, the GUI event of the frame (a key press, else a repaint).
namespace UnityEngine
{
	public class Event
	{
		static Event s_Current = new Event();

		/// <summary>
		/// KeyDown with its keyCode in a frame where a key was pressed (Host.PressKey), else Repaint.
		/// </summary>
		public static Event current { get { return s_Current; } }

		public EventType type { get; private set; }
		public KeyCode keyCode { get; private set; }

		Event()
		{
			type = EventType.Repaint;
		}

		internal static void SetFrame(KeyCode key)
		{
			Event e = new Event();
			if (key != KeyCode.None)
			{
				e.type = EventType.KeyDown;
				e.keyCode = key;
			}
			s_Current = e;
		}
	}
}
