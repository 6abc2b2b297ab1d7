using System.Collections;
using System.Collections.Generic;
using DataSystem;
using UnityEngine;

namespace Utility.Math
{
    /// <summary>
    /// A set of grid offsets from a centre (the centre is (0, 0), forward is +y), enumerated row by
    /// row from the lowest y, each row from the lowest x.
    /// </summary>
    public class RangeTable : IEnumerable<Vector2Int>
    {
        private readonly List<Vector2Int> offsets = new List<Vector2Int>();
        private readonly HashSet<Vector2Int> offsetSet = new HashSet<Vector2Int>();

        /// <summary>
        /// An empty table.
        /// </summary>
        public RangeTable() { }

        internal RangeTable(IEnumerable<Vector2Int> offsets)
        {
            foreach (var offset in offsets)
                if (offsetSet.Add(offset))
                    this.offsets.Add(offset);
        }

        public bool Contains(Vector2Int offset) => offsetSet.Contains(offset);

        public IEnumerator<Vector2Int> GetEnumerator() => offsets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// The range tables of the turrets' range types, made once per type and ranges and then shared.
    /// </summary>
    public static class RangeTableData
    {
        private static readonly Dictionary<(Building_TurretSetting.RangeTypes, int, int), RangeTable> tables
            = new Dictionary<(Building_TurretSetting.RangeTypes, int, int), RangeTable>();

        public static RangeTable GetRangeSet(Building_TurretSetting.RangeTypes type, int range) => GetRangeSet(type, range, -1);

        /// <summary>
        /// The offsets of the shape whose range distance (see <see cref="GetRangeDistance"/>) is at
        /// most range and more than cannotRange; a cannotRange of -1 leaves nothing out, 0 leaves
        /// out the centre. Shapes: Circle all around; SemiCircle the front half (y >= 0, the row
        /// through the centre included); Ray the straight line forward (x = 0, y >= 0).
        /// </summary>
        public static RangeTable GetRangeSet(Building_TurretSetting.RangeTypes type, int range, int cannotRange)
        {
            var key = (type, range, cannotRange);
            if (!tables.TryGetValue(key, out var table))
                tables.Add(key, table = new RangeTable(MakeOffsets(type, range, cannotRange)));
            return table;
        }

        /// <summary>
        /// The smallest range whose circle holds the offset: its length rounded up, so (1, 1) is
        /// at range 2 and (3, 4) at range 5.
        /// </summary>
        public static int GetRangeDistance(Vector2Int offset)
        {
            // The square root of a whole square is exact in double, so no rounding creeps in.
            return (int)System.Math.Ceiling(System.Math.Sqrt(offset.x * offset.x + offset.y * offset.y));
        }

        private static IEnumerable<Vector2Int> MakeOffsets(Building_TurretSetting.RangeTypes type, int range, int cannotRange)
        {
            for (int y = -range; y <= range; y++)
            {
                for (int x = -range; x <= range; x++)
                {
                    var offset = new Vector2Int(x, y);
                    var distance = GetRangeDistance(offset);
                    if (distance > range || distance <= cannotRange)
                        continue;
                    if (type == Building_TurretSetting.RangeTypes.SemiCircle && y < 0)
                        continue;
                    if (type == Building_TurretSetting.RangeTypes.Ray && (x != 0 || y < 0))
                        continue;
                    yield return offset;
                }
            }
        }
    }
}
