/*
 * Builds one dynamic mesh of box-shaped trails. AddSegment extends the trail with a given id by a
 * box section from its stored last vertex ring to a new end ring. It appends to persistent vertex,
 * color, UV and index lists and marks the mesh dirty. When the mesh is dirty, Update copies the
 * indices, caps every open strip's end and uploads everything. Initialize must run first, and
 * ClearMesh drops all geometry and strips.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace GameScene.TrailSystem
{
    public class TrailProceduralView : MonoBehaviour
    {
        private Mesh _trailMesh;

        private readonly List<Vector3> _vertices = new List<Vector3>(10000);
        private readonly List<Color> _colors = new List<Color>(10000);
        private readonly List<Vector2> _uvs = new List<Vector2>(10000);

        /// <summary>
        /// _triangles holds the permanent geometry; _renderTriangles is rebuilt from it on each
        /// upload so the moving end caps are never stored.
        /// </summary>
        private readonly List<int> _triangles = new List<int>(15000);
        private readonly List<int> _renderTriangles = new List<int>(15000);

        /// <summary>
        /// Indices of a trail's last ring, seen along the travel direction: V0 bottom-left, V1
        /// bottom-right, V2 top-left, V3 top-right.
        /// </summary>
        private class StripData
        {
            public int V0, V1, V2, V3;
        }

        // Last vertex ring of each trail's strip, keyed by trail id.
        private readonly Dictionary<int, StripData> _activeStrips = new Dictionary<int, StripData>();

        private bool _meshNeedsUpdate;

        public void Initialize(Material material)
        {
            var meshFilter = gameObject.AddComponent<MeshFilter>();
            var meshRenderer = gameObject.AddComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = material;

            meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;

            // UInt32 indices let the combined mesh go past 65535 vertices.
            _trailMesh = new Mesh { name = "TrailMesh_Dynamic", indexFormat = IndexFormat.UInt32 };
            _trailMesh.MarkDynamic();
            meshFilter.sharedMesh = _trailMesh;
        }

        /// <summary>
        /// Requires Initialize to have created _trailMesh; clearing _activeStrips makes the next
        /// segment of any id start a fresh capped strip.
        /// </summary>
        public void ClearMesh()
        {
            _vertices.Clear();
            _colors.Clear();
            _uvs.Clear();
            _triangles.Clear();
            _renderTriangles.Clear();
            _activeStrips.Clear();
            _trailMesh.Clear();
            _meshNeedsUpdate = false;
        }

        public void AddSegment(int trailId, Vector3 start, Vector3 end, float width, float height, Color color)
        {
            // Because up spans the full height, this centers the box vertically on the given
            // points.
            start.y -= height / 2f;
            end.y -= height / 2f;

            // Flattened to XZ so the box stays upright; a vertical or zero-length segment falls
            // back to forward. Example: start (0,0,0), end (0,0,2) and width 1 give dir (0,0,1)
            // and right (0.5,0,0).
            Vector3 dir = new Vector3(end.x - start.x, 0f, end.z - start.z).normalized;
            if (dir == Vector3.zero) dir = Vector3.forward;

            Vector3 right = Vector3.Cross(Vector3.up, dir).normalized * (width / 2f);
            Vector3 up = Vector3.up * height;

            // Only a trail's first segment creates a start ring from start; later segments join
            // the stored ring, so their start only sets the direction.
            if (!_activeStrips.TryGetValue(trailId, out var strip))
            {
                strip = new StripData();
                _activeStrips[trailId] = strip;

                int startV = _vertices.Count;
                _vertices.Add(start - right); _vertices.Add(start + right);
                _vertices.Add(start - right + up); _vertices.Add(start + right + up);

                _colors.Add(color); _colors.Add(color); _colors.Add(color); _colors.Add(color);
                _uvs.Add(new Vector2(0, 0)); _uvs.Add(new Vector2(1, 0));
                _uvs.Add(new Vector2(0, 1)); _uvs.Add(new Vector2(1, 1));

                strip.V0 = startV; strip.V1 = startV + 1; strip.V2 = startV + 2; strip.V3 = startV + 3;

                // Each cap quad is added in both windings so it shows from either side.
                _triangles.Add(strip.V0); _triangles.Add(strip.V1); _triangles.Add(strip.V2);
                _triangles.Add(strip.V0); _triangles.Add(strip.V2); _triangles.Add(strip.V1);

                _triangles.Add(strip.V1); _triangles.Add(strip.V3); _triangles.Add(strip.V2);
                _triangles.Add(strip.V1); _triangles.Add(strip.V2); _triangles.Add(strip.V3);
            }

            int r0, r1, r2, r3;
            int endV = _vertices.Count;

            _vertices.Add(end - right); _vertices.Add(end + right);
            _vertices.Add(end - right + up); _vertices.Add(end + right + up);

            _colors.Add(color); _colors.Add(color); _colors.Add(color); _colors.Add(color);
            _uvs.Add(new Vector2(0, 0)); _uvs.Add(new Vector2(1, 0));
            _uvs.Add(new Vector2(0, 1)); _uvs.Add(new Vector2(1, 1));

            r0 = endV; r1 = endV + 1; r2 = endV + 2; r3 = endV + 3;

            // Left, right, top and bottom quads join the old ring to the new one: 4 vertices and
            // 24 indices per segment, plus 4 vertices and 12 indices more for a new strip's start
            // cap.
            _triangles.Add(r0); _triangles.Add(r2); _triangles.Add(strip.V2);
            _triangles.Add(r0); _triangles.Add(strip.V2); _triangles.Add(strip.V0);

            _triangles.Add(strip.V1); _triangles.Add(strip.V3); _triangles.Add(r3);
            _triangles.Add(strip.V1); _triangles.Add(r3); _triangles.Add(r1);

            _triangles.Add(strip.V2); _triangles.Add(r2); _triangles.Add(r3);
            _triangles.Add(strip.V2); _triangles.Add(r3); _triangles.Add(strip.V3);

            _triangles.Add(r0); _triangles.Add(strip.V0); _triangles.Add(strip.V1);
            _triangles.Add(r0); _triangles.Add(strip.V1); _triangles.Add(r1);

            strip.V0 = r0; strip.V1 = r1; strip.V2 = r2; strip.V3 = r3;
            _meshNeedsUpdate = true;
        }

        /// <summary>
        /// Runs every frame but only rebuilds when a segment was added since the last upload.
        /// </summary>
        private void Update()
        {
            if (!_meshNeedsUpdate || _trailMesh == null) return;

            _renderTriangles.Clear();
            _renderTriangles.AddRange(_triangles);

            // Temporarily stitch the caps of the currently active strips so the gaps aren't visible
            foreach (var strip in _activeStrips.Values)
            {
                _renderTriangles.Add(strip.V0); _renderTriangles.Add(strip.V1); _renderTriangles.Add(strip.V2);
                _renderTriangles.Add(strip.V0); _renderTriangles.Add(strip.V2); _renderTriangles.Add(strip.V1);

                _renderTriangles.Add(strip.V1); _renderTriangles.Add(strip.V3); _renderTriangles.Add(strip.V2);
                _renderTriangles.Add(strip.V1); _renderTriangles.Add(strip.V2); _renderTriangles.Add(strip.V3);
            }

            _trailMesh.SetVertices(_vertices);
            _trailMesh.SetColors(_colors);
            _trailMesh.SetUVs(0, _uvs);
            _trailMesh.SetTriangles(_renderTriangles, 0);

            _meshNeedsUpdate = false;
        }
    }
}
