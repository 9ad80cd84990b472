using Microsoft.Xna.Framework.Input.Touch;

namespace DrareVik.Sudoku.Shared
{
    /// <summary>
    /// reads the touch panel once a frame and hands the same state to every reader
    /// </summary>
    public static class TouchPanel2
    {
        private static TouchCollection _state = new TouchCollection(new TouchLocation[0]);

        /// <summary>
        /// call once a frame before any reader; until the first call GetState returns an empty
        /// collection
        /// </summary>
        public static void Update()
        {
            _state = TouchPanel.GetState();
        }

        public static TouchCollection GetState()
        {
            return _state;
        }
    }
}
