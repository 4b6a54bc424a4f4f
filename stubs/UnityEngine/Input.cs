// Stand-in for the Unity engine: touch input. The start program and the tests put fingers down, move and lift
// them with EngineDriver.Finger; a touch is Began on its first frame, Moved or Stationary while held and Ended on
// the frame it is lifted.
using System.Collections.Generic;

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
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly List<Touch> m_Touches = new List<Touch>();

        public static int touchCount
        {
            get { return m_Touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return m_Touches[index];
        }
    }
}
