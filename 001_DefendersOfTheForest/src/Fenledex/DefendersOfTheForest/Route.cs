using System.Collections.Generic;
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
    /// <summary>
    /// The enemies' walk: index 0 is the spawn cell, the last the base cell, and each step goes to
    /// a neighbouring road cell on the left, right, up or down.
    /// </summary>
    public class Route
    {
        private List<Vector3> sortedRoads;

        public List<Vector3> SortedRoads
        {
            get { return sortedRoads; }
        }

        public Route(List<Vector3> roads, Vector3 spawnLoc, Vector3 baseLoc)
        {
            // Breadth-first from the spawn, so a road that bends or branches still gives the
            // shortest walk to the base.
            Dictionary<Vector3, Vector3> cameFrom = new Dictionary<Vector3, Vector3>();
            Queue<Vector3> open = new Queue<Vector3>();
            Vector3[] steps = { Vector3.right, -Vector3.right, Vector3.forward, -Vector3.forward };
            cameFrom[spawnLoc] = spawnLoc;
            open.Enqueue(spawnLoc);
            while (open.Count > 0 && !cameFrom.ContainsKey(baseLoc))
            {
                Vector3 cell = open.Dequeue();
                foreach (Vector3 step in steps)
                {
                    Vector3 next = cell + step;
                    if (!cameFrom.ContainsKey(next) && (roads.Contains(next) || next.Equals(baseLoc)))
                    {
                        cameFrom[next] = cell;
                        open.Enqueue(next);
                    }
                }
            }

            sortedRoads = new List<Vector3>();
            for (Vector3 cell = baseLoc; !cell.Equals(spawnLoc); cell = cameFrom[cell])
            {
                sortedRoads.Insert(0, cell);
            }
            sortedRoads.Insert(0, spawnLoc);
        }
    }
}
