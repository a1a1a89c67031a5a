/*
 * Grows points outward from the centre. An active list holds points that may still get neighbours,
 * and a grid of cells, each holding at most one point, lets the distance test look only at nearby
 * cells. Each round picks a random active point and tries up to Attempts candidates around it. A
 * hit becomes a new point, while a point with no hit leaves the active list. The work ends when no
 * active point is left, and the centre is always the first point.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrataVia
{
    /// <summary>
    /// Random points spread evenly over an area: no two are closer than the minimum distance.
    /// </summary>
    public static class UniformPoissonDiskSampler
    {
        private const int Attempts = 30;

        /// <summary>
        /// Points inside the circle, grown from its centre: each new point is tried at a distance between
        /// minimumDistance and twice that from a point already taken.
        /// </summary>
        public static List<Vector2> SampleCircle(Vector2 center, float radius, float minimumDistance)
        {
            // With a side of minimumDistance/√2, a cell's diagonal equals minimumDistance, so two
            // points that pass the test never share a cell and one Vector2 per cell is enough;
            // minimumDistance 2 gives cells of about 1.414.
            var cell = minimumDistance / Mathf.Sqrt(2f);
            var grid = new Dictionary<(int, int), Vector2>();
            var points = new List<Vector2> { center };
            var active = new List<Vector2> { center };
            // With a radius below minimumDistance no candidate can fit, since each one lies at
            // least minimumDistance from the centre, so the result is the centre alone.
            grid[Cell(center, cell)] = center;
            while (active.Count > 0)
            {
                var index = Random.Range(0, active.Count);
                var from = active[index];
                var found = false;
                for (var i = 0; i < Attempts && !found; i++)
                {
                    var angle = Random.Range(0f, 2f * Mathf.PI);
                    var distance = Random.Range(minimumDistance, 2f * minimumDistance);
                    var candidate = from + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * distance;
                    if ((candidate - center).magnitude > radius || Crowded(grid, candidate, cell, minimumDistance))
                    {
                        continue;
                    }
                    points.Add(candidate);
                    active.Add(candidate);
                    grid[Cell(candidate, cell)] = candidate;
                    found = true;
                }
                if (!found)
                {
                    // Each round either adds a point or drops one, and only finitely many points
                    // fit in the circle, so the loop ends.
                    active.RemoveAt(index);
                }
            }
            return points;
        }

        private static (int, int) Cell(Vector2 point, float cell)
        {
            // FloorToInt keeps negative positions in their own cells: x -0.5 with cell 1.414 gives
            // -1, where truncation would give 0 and put it in the same cell as x 0.5.
            return (Mathf.FloorToInt(point.x / cell), Mathf.FloorToInt(point.y / cell));
        }

        private static bool Crowded(Dictionary<(int, int), Vector2> grid, Vector2 point, float cell, float minimumDistance)
        {
            var (cx, cy) = Cell(point, cell);
            // A point closer than minimumDistance is at most √2, about 1.41 cells, away along each
            // axis, so two cells on each side, a 5 by 5 block, are enough.
            for (var x = cx - 2; x <= cx + 2; x++)
            {
                for (var y = cy - 2; y <= cy + 2; y++)
                {
                    if (grid.TryGetValue((x, y), out var other) && (other - point).magnitude < minimumDistance)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
