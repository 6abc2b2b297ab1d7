/*
 * Draws an attack-range overlay as instanced copies of one prefab mesh, one per cell of a range
 * table. The static constructor copies the prefab's mesh, material and local transform into a
 * drawer on the AttackRange layer. DrawRange rotates each cell by the orientation, offsets it from
 * the center and leaves out cells that fall off the map.
 */
using UnityEngine;
using TerrainSystem;
using Utility.Graphic;
using Utility.Math;

namespace BuildingSystem
{
    public static class RangeIndicatorManager
    {
        private static string layer = "AttackRange";

        static RangeIndicatorManager()
        {
            var prefab = InternalResources.RangeIndicator;

            m_inst = prefab.transform.localToWorldMatrix;

            drawer = new MeshInstanceDrawer
            {
                mesh = prefab.GetComponent<MeshFilter>().sharedMesh,
                material = prefab.GetComponent<Renderer>().sharedMaterial,
                castShadows = UnityEngine.Rendering.ShadowCastingMode.Off,
                recieveShadows = false,
                lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off,
                layer = LayerMask.NameToLayer(layer),
            };
        }

        public static Vector3 CoordToPosition(Vector2Int coord, Vector3 center, Rotation4 orientation)
        {
            // The rotation is applied to the cell offset before the center is added; y is fixed at
            // 0, so center.y is ignored.
            var delta = orientation * coord;
            return new Vector3(center.x + delta.x, 0, center.z + delta.y);
        }

        public static void DrawRange(RangeTable rangeTable, Vector3 center, Rotation4 orientation)
        {
            var terrain = Main.Game.Terrain;
            drawer.Draw(rangeTable, coord =>
            {
                var position = CoordToPosition(coord, center, orientation);
                if (terrain.Data.IsInMap(terrain.PositionToCoord(position)))
                {
                    // The prefab's own transform is applied first, then the cell translation;
                    // off-map cells yield null instead of a matrix.
                    return Matrix4x4.Translate(position) * m_inst;
                }
                else
                {
                    return null;
                }
            });
        }

        #region private
        private static Matrix4x4 m_inst;
        private static MeshInstanceDrawer drawer;
        #endregion
    }
}
