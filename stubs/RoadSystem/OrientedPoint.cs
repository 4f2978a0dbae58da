// Stand-in for a point of a route in the road-network package (Barmetler.Bezier), written for this
// project from its one caller: not that package's code.
using UnityEngine;

namespace Barmetler.Bezier
{
    public struct OrientedPoint
    {
        public Vector3 position;

        public OrientedPoint(Vector3 position)
        {
            this.position = position;
        }
    }
}
