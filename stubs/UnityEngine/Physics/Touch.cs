// Stand-in for the Unity engine: Touch and TouchPhase.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		private int m_fingerId;
		private Vector2 m_position;
		private Vector2 m_deltaPosition;
		private TouchPhase m_phase;

		internal Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
		{
			m_fingerId = fingerId;
			m_position = position;
			m_deltaPosition = deltaPosition;
			m_phase = phase;
		}

		/// <summary>
		/// Properties are read-only here; Unity's Touch also lets code set them.
		/// </summary>
		public int fingerId
		{
			get { return m_fingerId; }
		}

		public Vector2 position
		{
			get { return m_position; }
		}

		public Vector2 deltaPosition
		{
			get { return m_deltaPosition; }
		}

		public TouchPhase phase
		{
			get { return m_phase; }
		}
	}
}
