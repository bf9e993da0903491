// Stand-in for the Unity engine: only the members the project's code uses, reporting this machine.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine {
    public struct Vector2 {
        public float x;
        public float y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3 {
        public float x;
        public float y;
        public float z;
    }

    public enum RuntimePlatform {
        WindowsPlayer,
        WindowsEditor,
        Android,
        LinuxPlayer
    }

    public static class Application {
        public static RuntimePlatform platform { get; internal set; } = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;

        // A licence check: the stand-in always refuses.
        private static bool HasProLicense() {
            return false;
        }
    }

    public static class SystemInfo {
        public static string processorType { get; internal set; } = RuntimeInformation.ProcessArchitecture.ToString();

        // There is no renderer.
        public static bool supportsRenderTextures { get; internal set; }
    }
}
