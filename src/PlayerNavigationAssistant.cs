/*
 * Each frame, turns an indicator toward the delivery point and places navigation line markers
 * along the navigator's current route. At Start it takes the first DeliveryPoint found in the
 * scene and sets it as the navigator's goal; UpdateDeliveryPoint changes the goal later. When
 * there is no route, the indicator is hidden and the line is not touched.
 */
using System.Collections.Generic;
using UnityEngine;
using Barmetler.Bezier;
using Barmetler.RoadSystem;

[RequireComponent(typeof(RoadSystemNavigator))]
[RequireComponent(typeof(Misc.NavigationLine))]
public class PlayerNavigationAssistant : MonoBehaviour
{
    [SerializeField] private GameObject _indicator;
    [SerializeField, Range(0, 30)] private int _lineStart = 10;
    [SerializeField, Range(1, 20)] private int _linePointInterval = 3;
    private RoadSystemNavigator _navigator;
    private DeliveryPoint _deliveryPoint;
    private Misc.NavigationLine _navigationLine;


    public void UpdateDeliveryPoint(DeliveryPoint deliveryPoint)
    {
        _deliveryPoint = deliveryPoint;
        _navigator.Goal = _deliveryPoint.transform.position;
    }

    // Start is called before the first frame update
    void Start()
    {

        _navigator = GetComponent<RoadSystemNavigator>();
        UpdateDeliveryPoint(FindDeliveryPoint());
        _navigationLine = GetComponent<Misc.NavigationLine>();
    }

    // Update is called once per frame
    void Update()
    {
        List<OrientedPoint> points;
        if (!TryGetWaypoints(out points))
        {
            _indicator.SetActive(false);
            return;
        }
        _indicator.SetActive(true);
        // The look target uses the indicator's own height, so it only turns around the vertical
        // axis.
        _indicator.transform.LookAt(new Vector3(_deliveryPoint.transform.position.x, _indicator.transform.position.y, _deliveryPoint.transform.position.z));

        for (int i = 0; i < _navigationLine.MaxPointCount; i++)
        {
            // Slot i samples the route every interval points, counting back from the end.
            int pointIndex = points.Count - i * _linePointInterval; // from last to first with given interval
            // The rounded index is taken from the count and offset by the start value; with 40
            // points, interval 3 and start 10, slot 0 gives 40-39+10 = 11 and slot 1 gives
            // 40-36+10 = 14.
            int lineIndex = points.Count - FindNextLowestNumberWithDivisor(pointIndex, _linePointInterval) + _lineStart;
            // The last point has no following point to give a direction, so slots that reach it
            // are disabled.
            if (lineIndex < points.Count - 1)
            {
                OrientedPoint start = points[lineIndex];
                OrientedPoint end = points[lineIndex + 1];

                Vector3 direction = Vector3.Normalize(end.position - start.position);
                _navigationLine.SetPoint(i, start.position, direction);
            }
            else
            {
                _navigationLine.DisablePoint(i);
            }
        }
    }

    private int FindNextLowestNumberWithDivisor(int from, int divisor)
    {
        return from - (from % divisor);
    }

    private bool TryGetWaypoints(out List<OrientedPoint> points)
    {
        if (_navigator == null)
        {
            points = null;
            return false;
        }

        points = _navigator.CurrentPoints;

        // A null or empty point list counts as no route.
        return points != null && points.Count != 0;
    }

    private DeliveryPoint FindDeliveryPoint()
    {
        return FindObjectOfType<DeliveryPoint>();
    }


}
