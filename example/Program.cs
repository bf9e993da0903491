// Plays the engine's part: a 4 by 4 grid with node (1, 1) raised and node (2, 2) obstructed.
using System;
using IxdaRen;
using IxdaRen.DynamicWaterSystem;
using UnityEngine;

// Each array holds one value per node of the 4 by 4 grid, 16 in all, so node (1, 1) is index 1 * 4
// + 1 = 5.
float[] field = new float[16], fieldNew = new float[16], fieldSpeed = new float[16];
byte[] fieldObstruction = new byte[16];
field[5] = 1;
// Node (2, 2) gives index 2 * 4 + 2 = 10.
fieldObstruction[10] = 1;
for (int step = 1; step <= 3; step++) {
    // All three steps reuse the same arrays.
    DynamicWaterNativeLibrary.SolveWaveEquationNative(4, 4, 0.25f, 0.5f, out float maxValue, field, fieldNew, fieldSpeed, fieldObstruction);
    Console.WriteLine($"step {step}: maxValue {maxValue}");
}

// Both arrays are sized to match the grid's 16 nodes.
Vector3[] vertices = new Vector3[16], normals = new Vector3[16];
DynamicWaterNativeLibrary.UpdateMesh(true, false, 1, 4, 4, field, fieldObstruction, vertices, normals);
for (int i = 0; i < 16; i++) {
    Vector3 v = vertices[i], n = normals[i];
    Console.WriteLine($"vertex ({v.x}, {v.y}, {v.z}) normal ({n.x:F4}, {n.y:F4}, {n.z:F4})");
}
// This is read only after the native calls above have run.
Console.WriteLine($"CanUseNative: {DynamicWaterNativeLibrary.CanUseNative}");
Console.WriteLine($"HasProLicense: {ApplicationInternal.HasProLicense()}");
