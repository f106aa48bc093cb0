/*
 * Turns a world position into board coordinates by rounding x and y to the nearest whole number.
 */
using UnityEngine;

namespace Helpers
{
    public static class Coordinates
    {
        public static Vector2 PosToBoardCoord(Vector3 position)
        {
            double cX = System.Math.Round(position.x);
            double cY = System.Math.Round(position.y);

            return new Vector2((float)cX, (float)cY);
        }
    }
}
