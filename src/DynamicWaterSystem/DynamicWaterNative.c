// The native library behind DynamicWaterNativeLibrary; a C# bool arrives as a 4-byte int.
#include <math.h>
#include <string.h>

typedef struct { float x, y, z; } Vector3;

void SolveWaveEquation(int gridSizeX, int gridSizeY, float timeDelta, float damping, float* maxValue, float* field, float* fieldNew, float* fieldSpeed, unsigned char* fieldObstruction) {
    float max = 0;
    for (int y = 0; y < gridSizeY; y++) {
        for (int x = 0; x < gridSizeX; x++) {
            int i = y * gridSizeX + x;
            if (fieldObstruction[i] || x == 0 || y == 0 || x == gridSizeX - 1 || y == gridSizeY - 1) {
                fieldNew[i] = 0;
                fieldSpeed[i] = 0;
                continue;
            }
            float laplacian = field[i - 1] + field[i + 1] + field[i - gridSizeX] + field[i + gridSizeX] - 4 * field[i];
            fieldSpeed[i] += (laplacian - damping * fieldSpeed[i]) * timeDelta;
            fieldNew[i] = field[i] + fieldSpeed[i] * timeDelta;
            max = fmaxf(max, fabsf(fieldNew[i]));
        }
    }
    memcpy(field, fieldNew, sizeof(float) * gridSizeX * gridSizeY);
    *maxValue = max;
}

void UpdateMesh(int calculateNormals, int useFastNormals, float nodeSize, int gridSizeX, int gridSizeY, float* field, unsigned char* fieldObstruction, Vector3* vertices, Vector3* normals) {
    for (int i = 0; i < gridSizeX * gridSizeY; i++) {
        vertices[i] = (Vector3){ i % gridSizeX * nodeSize, fieldObstruction[i] ? 0 : field[i], i / gridSizeX * nodeSize };
    }
    if (!calculateNormals) {
        return;
    }
    for (int y = 0; y < gridSizeY; y++) {
        for (int x = 0; x < gridSizeX; x++) {
            int i = y * gridSizeX + x;
            float h = vertices[i].y;
            float right = x + 1 < gridSizeX ? vertices[i + 1].y : h;
            float up = y + 1 < gridSizeY ? vertices[i + gridSizeX].y : h;
            Vector3 n = { h - right, nodeSize, h - up };
            if (!useFastNormals) {
                float left = x > 0 ? vertices[i - 1].y : h;
                float down = y > 0 ? vertices[i - gridSizeX].y : h;
                n = (Vector3){ left - right, 2 * nodeSize, down - up };
            }
            float length = sqrtf(n.x * n.x + n.y * n.y + n.z * n.z);
            normals[i] = (Vector3){ n.x / length, n.y / length, n.z / length };
        }
    }
}
