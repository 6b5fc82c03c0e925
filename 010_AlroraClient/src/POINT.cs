/*
 * Plain serializable pair of integer X and Y coordinates, set together by its constructor.
 */
namespace Alrora.Client
{
    using System;

    [Serializable]
    public struct POINT
    {
        #region Public Properties
        public int X;
        public int Y;
        #endregion
        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
