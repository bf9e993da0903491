using System;
using System.Reflection;
using IxdaRen.DynamicWaterSystem;
using UnityEngine;
using Xunit;

namespace IxdaRen.Tests {
    public class EngineTests {
        // A fresh check on the given machine, put back as it was after the read.
        private static bool Check(RuntimePlatform platform, string processorType, bool supportsRenderTextures) {
            // The real readings are saved as one tuple so the three fake values can be set and
            // later restored together.
            var machine = (Application.platform, SystemInfo.processorType, SystemInfo.supportsRenderTextures);
            (Application.platform, SystemInfo.processorType, SystemInfo.supportsRenderTextures) = (platform, processorType, supportsRenderTextures);
            // The private static flag is reset through reflection so the next CanUseNative read is
            // checked again rather than answered from an earlier read.
            typeof(DynamicWaterNativeLibrary).GetField("_canUseNativeChecked", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            bool canUseNative = DynamicWaterNativeLibrary.CanUseNative;
            (Application.platform, SystemInfo.processorType, SystemInfo.supportsRenderTextures) = machine;
            return canUseNative;
        }

        [Fact]
        public void HasProLicenseReportsTheEngineRefusing() {
            Assert.Equal(false, ApplicationInternal.HasProLicense());
        }

        [Fact]
        public void CanUseNativeFollowsThePlatform() {
            Assert.False(Check(Application.platform, SystemInfo.processorType, SystemInfo.supportsRenderTextures));
            Assert.False(Check(RuntimePlatform.WindowsPlayer, "x86", true));
            Assert.False(Check(RuntimePlatform.Android, "ARM64", false));
            // Only Android with an armv7l processor is expected to pass. This last check also
            // leaves its answer behind for the unchecked read that follows.
            Assert.True(Check(RuntimePlatform.Android, "armv7l", false));
            // The platform is this machine's again, and the first answer stays.
            Assert.True(DynamicWaterNativeLibrary.CanUseNative);
        }
    }

    public class NativeTests {
        // One step of 0.5 on a 5 by 5 grid, node (x, y) at y * 5 + x, with speed -1 at the centre.
        private static float Step(float[] field, byte[] fieldObstruction, float damping) {
            float[] fieldSpeed = new float[25];
            // Index 12 is node (2, 2), the centre, since 2 * 5 + 2 = 12.
            fieldSpeed[12] = -1;
            float[] fieldNew = new float[25];
            DynamicWaterNativeLibrary.SolveWaveEquationNative(5, 5, 0.5f, damping, out float maxValue, field, fieldNew, fieldSpeed, fieldObstruction);
            // The call leaves the new heights in field as well as fieldNew, so callers read the
            // result from field.
            Assert.Equal(fieldNew, field);
            return maxValue;
        }

        [Fact]
        public void SolveWaveEquationSpreadsARaisedNode() {
            float[] field = new float[25];
            field[12] = 1;
            // Centre: speed -1 - 4 * 0.5, height 1 - 3 * 0.5; each neighbour: speed 0.5, height 0.25.
            Assert.Equal(0.5f, Step(field, new byte[25], 0));
            // Diagonal node 6 stays 0, so a single step reaches only the four side neighbours.
            Assert.Equal(new float[] { -0.5f, 0.25f, 0.25f, 0.25f, 0.25f, 0 }, new[] { field[12], field[7], field[11], field[13], field[17], field[6] });
        }

        [Fact]
        public void SolveWaveEquationRules() {
            float[] field = new float[25];
            field[0] = 1;
            byte[] fieldObstruction = new byte[25];
            fieldObstruction[12] = 1;
            // An obstructed centre and a raised border corner end at 0.
            Assert.Equal(0f, Step(field, fieldObstruction, 0));
            Assert.Equal(new float[25], field);
            // Damping 1 halves the centre's speed.
            Assert.Equal(0.5f, Step(new float[25], new byte[25], 0));
            Assert.Equal(0.25f, Step(new float[25], new byte[25], 1));
        }

        // A 3 by 3 grid of node size 2 and heights 1 to 9, with node (2, 2) obstructed.
        private static Vector3[] Mesh(bool calculateNormals, bool useFastNormals, Vector3[] normals) {
            Vector3[] vertices = new Vector3[9];
            // The arguments are node size 2 and a 3 by 3 grid. Only index 8 is obstructed.
            DynamicWaterNativeLibrary.UpdateMesh(calculateNormals, useFastNormals, 2, 3, 3, new float[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 1 }, vertices, normals);
            return vertices;
        }

        /// <summary>
        /// The expected vector is normalised first, then each component is compared to 5 decimal
        /// places.
        /// </summary>
        private static void AssertNormal(float x, float y, float z, Vector3 normal) {
            float length = MathF.Sqrt(x * x + y * y + z * z);
            Assert.Equal(x / length, normal.x, 5);
            Assert.Equal(y / length, normal.y, 5);
            Assert.Equal(z / length, normal.z, 5);
        }

        [Fact]
        public void UpdateMeshGivesVerticesAndNormals() {
            Vector3[] normals = new Vector3[9];
            Vector3[] vertices = Mesh(true, false, normals);
            for (int i = 0; i < 9; i++) {
                // Node i sits at x = column * 2 and z = row * 2, with its height as y. For
                // example, i = 5 gives (4, 6, 2), while obstructed node 8 gets y = 0.
                Assert.Equal((i % 3 * 2f, i == 8 ? 0 : i + 1, i / 3 * 2f), (vertices[i].x, vertices[i].y, vertices[i].z));
            }
            // Left - right, 2 * node size, down - up; the node itself stands in outside the grid.
            AssertNormal(1 - 2, 4, 1 - 4, normals[0]);
            // Node 5's upper neighbour, 8, is obstructed and counts as height 0, giving 3 - 0.
            AssertNormal(5 - 6, 4, 3 - 0, normals[5]);
            AssertNormal(7 - 0, 4, 5 - 8, normals[7]);
        }

        [Fact]
        public void UpdateMeshNormalRules() {
            Vector3[] normals = new Vector3[9];
            Mesh(true, true, normals);
            // Fast normals take the node minus its right and upper neighbours, with y equal to the
            // node size. For node 5 this is 6 - 6 (right lies outside) and 6 - 0 (obstructed up).
            AssertNormal(6 - 6, 2, 6 - 0, normals[5]);
            AssertNormal(8 - 0, 2, 8 - 8, normals[7]);
            normals[4] = default;
            // With calculateNormals false the normals array is left untouched, so the cleared
            // entry stays default.
            Mesh(false, false, normals);
            Assert.Equal(default, normals[4]);
        }
    }
}
