/*
 * Finds routes by depth-first search. CalculateOptions extends a route that starts at LocPoint
 * through cells whose solution value is 0. It adds a Path to Paths when the next step reaches
 * Value cells and lands on an end cell holding Value. The caller sets Value first and passes a
 * route holding only the start point, since route[0] is left out of the copied mid points.
 */
using System.Collections.Generic;

/// <summary>
/// A numbered start cell and every route of exactly Value cells from it to the end of its value.
/// </summary>
public class StartPoint
{
    public Point LocPoint;
    public int Value;
    public List<Path> Paths = new List<Path>();

    public StartPoint(Point point)
    {
        LocPoint = point;
    }

    public void CalculateOptions(List<Point> route)
    {
        var last = route[route.Count - 1];
        var near = new[]
        {
            new Point(last.X - 1, last.Y),
            new Point(last.X + 1, last.Y),
            new Point(last.X, last.Y - 1),
            new Point(last.X, last.Y + 1)
        };

        foreach (var p in near)
        {
            // A neighbour is skipped if it lies off the field or is already on the route.
            if (p.X < 0 || p.Y < 0 || p.X >= Game.FieldSize || p.Y >= Game.FieldSize || route.Contains(p))
            {
                continue;
            }

            // Example: with Value 3 and route [start, a], the count plus 1 equals 3. The neighbour
            // must be an end cell holding 3, and the Path's mid points become [a, p].
            if (route.Count + 1 == Value)
            {
                if (Game.GameFieldSolution[p.X, p.Y] == Value && Game.GameField[p.X, p.Y].GetComponent<Cell>().IsEnd)
                {
                    var path = new Path(Value);
                    path.EndValue = Value;
                    path.startPoint = LocPoint;
                    path.midPoints.AddRange(route.GetRange(1, route.Count - 1));
                    path.midPoints.Add(p);
                    Paths.Add(path);
                }
            }
            else if (Game.GameFieldSolution[p.X, p.Y] == 0)
            {
                route.Add(p);
                CalculateOptions(route);
                // Removing the last cell restores the route, so each sibling neighbour is tried
                // from the same prefix.
                route.RemoveAt(route.Count - 1);
            }
        }
    }
}
