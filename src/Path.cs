/*
 * Holds a route as its start cell plus later cells in order; IsCrossed finds a shared cell, and
 * equality and hashing use only those cells.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A route from a start point through its cells in order, the end cell last.
/// </summary>
public class Path
{
    public int StartValue;
    public int EndValue;
    public Point startPoint;
    public List<Point> midPoints = new List<Point>();

    public Path(int startValue)
    {
        StartValue = startValue;
    }

    public static bool IsCrossed(Path a, Path b)
    {
        var cells = new List<Point>(a.midPoints);
        cells.Add(a.startPoint);
        // Start 0:1 through 0:2 and start 1:1 through 0:2 cross at 0:2.
        return cells.Contains(b.startPoint) || b.midPoints.Any(cells.Contains);
    }

    public override bool Equals(object obj)
    {
        var p = obj as Path;
        // StartValue and EndValue are ignored here.
        return p != null && Equals(startPoint, p.startPoint) && midPoints.SequenceEqual(p.midPoints);
    }

    public override int GetHashCode()
    {
        return startPoint == null ? midPoints.Count : startPoint.GetHashCode() * 31 + midPoints.Count;
    }
}
