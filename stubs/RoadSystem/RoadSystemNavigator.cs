// Stand-in for the navigator of the road-network package (Barmetler.RoadSystem), written for this
// project from its one caller, PlayerNavigationAssistant: not that package's code. There is no road
// network here, so the route is the straight line from this object to the goal, one point a metre.
using System.Collections.Generic;
using Barmetler.Bezier;
using UnityEngine;

namespace Barmetler.RoadSystem
{
    public class RoadSystemNavigator : MonoBehaviour
    {
        public Vector3 Goal;

        public List<OrientedPoint> CurrentPoints { get; } = new List<OrientedPoint>();

        private void Update()
        {
            Vector3 start = transform.position;
            int steps = System.Math.Max(1, (int)Vector3.Distance(start, Goal));
            CurrentPoints.Clear();
            for (int i = 0; i <= steps; i++)
            {
                CurrentPoints.Add(new OrientedPoint(Vector3.Lerp(start, Goal, (float)i / steps)));
            }
        }
    }
}
