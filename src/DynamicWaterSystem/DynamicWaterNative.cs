/*
 * Wraps a native library that advances a 2D wave-height grid and writes the grid into mesh
 * vertices and normals. Each public wrapper pins its managed arrays with fixed so the native code
 * gets stable pointers for the length of one call. CanUseNative probes the platform once and
 * caches the answer. The wrappers do not consult CanUseNative themselves.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace IxdaRen.DynamicWaterSystem {
    /// <summary>
    /// Integer pair convertible to and from Vector2; the float-to-int casts truncate toward zero,
    /// so (2.9, -1.7) becomes {2, -1}, while converting back to Vector2 is exact.
    /// </summary>
    internal struct Vector2IntSub {
        public int x;
        public int y;

        public Vector2IntSub(int x, int y) {
            this.x = x;
            this.y = y;
        }

        public Vector2IntSub(Vector2 value) {
            this.x = (int)value.x;
            this.y = (int)value.y;
        }

        public static implicit operator Vector2IntSub(Vector2 value) {
            return new Vector2IntSub((int)value.x, (int)value.y);
        }

        public static implicit operator Vector2(Vector2IntSub value) {
            return new Vector2(value.x, value.y);
        }

        public override string ToString() {
            return "{" + x + ", " + y + "}";
        }
    }

    public static class DynamicWaterNativeLibrary {
        private const string LibraryName = "DynamicWaterNative";

        private static bool _canUseNative;
        /// <summary>
        /// Set once the platform probe has run, so later reads return the cached _canUseNative
        /// without querying SystemInfo again.
        /// </summary>
        private static bool _canUseNativeChecked;

        /// <summary>
        /// Raw Cdecl entry points; every pointer must stay pinned while the call runs.
        /// </summary>
        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "UpdateMesh")]
        internal static extern unsafe void UpdateMeshNative(bool calculateNormals, bool useFastNormals, float nodeSize, int gridSizeX, int gridSizeY, float* field, byte* fieldObstruction, Vector3* vertices, Vector3* normals);

        [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SolveWaveEquation")]
        internal static extern unsafe void SolveWaveEquationNative(int gridSizeX, int gridSizeY, float timeDelta, float damping, out float maxValue, float* field, float* fieldNew, float* fieldSpeed, byte* fieldObstruction);

        public static bool CanUseNative {
            get {
                if (!_canUseNativeChecked) {
                    switch (Application.platform) {
                        case RuntimePlatform.WindowsPlayer:
                        case RuntimePlatform.WindowsEditor:
                            // Windows needs render-texture support and a 32-bit process, since
                            // IntPtr.Size is 4 only there.
                            _canUseNative = SystemInfo.supportsRenderTextures && IntPtr.Size == 4;
                            break;
                        case RuntimePlatform.Android:
                            // ToUpper makes the ARMV7 match case-insensitive.
                            _canUseNative = SystemInfo.processorType.ToUpper().Contains("ARMV7");
                            break;
                        default:
                            _canUseNative = false;
                            break;
                    }

                    _canUseNativeChecked = true;
                }

                return _canUseNative;
            }
        }

        /// <summary>
        /// Pointers are valid only inside the fixed block; a null or empty array pins as a null
        /// pointer, which is passed straight through.
        /// </summary>
        public static unsafe void UpdateMesh(bool calculateNormals, bool useFastNormals, float nodeSize, int gridSizeX, int gridSizeY, float[] field, byte[] fieldObstruction, Vector3[] vertices, Vector3[] normals) {
            fixed (float* fieldPointer = field)
            fixed (byte* fieldObstructionPointer = fieldObstruction)
            fixed (Vector3* verticesPointer = vertices)
            fixed (Vector3* normalsPointer = normals) {
                UpdateMeshNative(calculateNormals, useFastNormals, nodeSize, gridSizeX, gridSizeY, fieldPointer, fieldObstructionPointer, verticesPointer, normalsPointer);
            }
        }

        /// <summary>
        /// At the inner call, the pointer arguments select the extern overload with the same name,
        /// so this method does not call itself.
        /// </summary>
        public static unsafe void SolveWaveEquationNative(int gridSizeX, int gridSizeY, float timeDelta, float damping, out float maxValue, float[] field, float[] fieldNew, float[] fieldSpeed, byte[] fieldObstruction) {
            fixed (float* fieldPointer = field)
            fixed (float* fieldNewPointer = fieldNew)
            fixed (float* fieldSpeedPointer = fieldSpeed)
            fixed (byte* fieldObstructionPointer = fieldObstruction) {
                SolveWaveEquationNative(gridSizeX, gridSizeY, timeDelta, damping, out maxValue, fieldPointer, fieldNewPointer, fieldSpeedPointer, fieldObstructionPointer);
            }
        }
    }
}
