using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One route per start point that together do not cross; FitPaths ranks it against the placed routes.
/// </summary>
public class Solution
{
    public List<Path> Paths = new List<Path>();
    public int FitPaths;

    public static bool FitSolution(List<Path> paths, Path candidate)
    {
        return !paths.Any(p => Path.IsCrossed(p, candidate));
    }
}
