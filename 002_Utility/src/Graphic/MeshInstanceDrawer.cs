/*
 * Collects transform matrices into fixed arrays of 1023, the per-call instance limit of
 * Graphics.DrawMeshInstanced, and draws each array with one call using the shared mesh, material
 * and render settings. AddMatrix fills the current array and opens the next one lazily. Clear
 * rewinds the write position but keeps the allocated arrays for reuse. The Draw overloads that
 * take a collection clear, refill and draw in one go.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Utility.Graphic
{
    public class MeshInstanceDrawer
    {
        const int BatchSize = 1023;

        public Mesh mesh;
        public Material material;
        public MaterialPropertyBlock properties;
        public int layer;
        public Camera camera;
        public LightProbeProxyVolume lightProbeProxyVolume;
        public int fogGoIndex;
        public ShadowCastingMode castShadows = ShadowCastingMode.On;
        public bool recieveShadows = true;
        public LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes;
        public Matrix4x4 originalMatrix4x4 = Matrix4x4.identity;

        /// <summary>
        /// batchIndex is the array being filled and perBatchIndex the number of matrices already
        /// written into it. Draw submits only up to these positions, so old matrices past them are
        /// ignored.
        /// </summary>
        int batchIndex = 0;
        int perBatchIndex = 0;
        Matrix4x4[] array;
        List<Matrix4x4[]> matricesList = new List<Matrix4x4[]>();

        public MeshInstanceDrawer()
        {
            Clear();
        }

        public void Clear()
        {
            batchIndex = 0;
            perBatchIndex = 0;
            array = GetArray(0);
        }

        public void AddMatrix(Matrix4x4 matrix)
        {
            // Rolls over only when a matrix arrives for a full array, so exactly 1023 matrices
            // stay in one batch. Example: 2500 matrices fill arrays 0 and 1 and put 454 in array
            // 2.
            if (perBatchIndex >= BatchSize)
            {
                ++batchIndex;
                perBatchIndex = 0;
                array = GetArray(batchIndex);
            }
            array[perBatchIndex] = matrix;
            ++perBatchIndex;
        }
        public void AddMatrices(IEnumerable<Matrix4x4> matrices)
        {
            foreach (var matrix in matrices)
            {
                AddMatrix(matrix);
            }
        }
        public void AddMatrices<T>(IEnumerable<T> sources, Func<T, Matrix4x4> matrixGetter)
        {
            foreach (var s in sources)
            {
                // originalMatrix4x4 is multiplied on the right, so it transforms the mesh before
                // the per-instance matrix; the plain Matrix4x4 overloads do not apply it.
                AddMatrix(matrixGetter(s) * originalMatrix4x4);
            }
        }
        public void AddMatrices<T>(IEnumerable<T> sources, Func<T, Matrix4x4?> matrixGetter)
        {
            foreach (var s in sources)
            {
                var matrix = matrixGetter(s);
                if (matrix != null)
                    AddMatrix(matrix.Value * originalMatrix4x4);
            }
        }

        public void Draw()
        {
            for(int i = 0; i <= batchIndex; ++i)
            {
                // Every array before the last one is full; the last holds perBatchIndex matrices.
                int count = i == batchIndex ? perBatchIndex : BatchSize;
                Graphics.DrawMeshInstanced(mesh, 0, material, matricesList[i], count, properties, castShadows, recieveShadows, layer, camera, lightProbeUsage, lightProbeProxyVolume);
            }
        }
        public void Draw(IEnumerable<Matrix4x4> matrices)
        {
            Clear();
            AddMatrices(matrices);
            Draw();
        }
        public void Draw<T>(IEnumerable<T> sources, Func<T, Matrix4x4> matrixGetter)
        {
            Clear();
            AddMatrices(sources, matrixGetter);
            Draw();
        }
        public void Draw<T>(IEnumerable<T> sources, Func<T, Matrix4x4?> matrixGetter)
        {
            Clear();
            AddMatrices(sources, matrixGetter);
            Draw();
        }

        Matrix4x4[] GetArray(int batchIndex)
        {
            // Adds at most one array per call, which is enough because batchIndex only ever grows
            // by one at a time.
            if (matricesList.Count <= batchIndex)
            {
                matricesList.Add(new Matrix4x4[BatchSize]);
            }
            return matricesList[batchIndex];
        }
    }
}
