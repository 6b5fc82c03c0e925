/*
 * Serializable rectangle given by four integer edges, Left, Top, Right and Bottom, all set
 * together by its constructor.
 */
namespace Alrora.Client
{
    using System;
    [Serializable]
    public struct RECT
    {
        #region Public Properties
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        #endregion
        public RECT(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}
