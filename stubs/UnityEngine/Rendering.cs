// Stand-in for the Unity 4 engine (UnityEngine): cameras, lights, renderers, materials, particles, quality and screen settings.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main
        {
            get
            {
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Renderer : Component
    {
        private Material instanceMaterial;

        public Material material
        {
            get
            {
                if (instanceMaterial == null)
                {
                    // A fresh empty Material is made rather than a copy of the shared material as
                    // in Unity, so every float starts unset.
                    instanceMaterial = new Material();
                }
                return instanceMaterial;
            }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string propertyName, float value)
        {
            floats[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            float value;
            floats.TryGetValue(propertyName, out value);
            return value;
        }
    }

    public class Texture : Object
    {
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];
        public float startWidth = 1f;
        public float endWidth = 1f;

        public void SetVertexCount(int count)
        {
            System.Array.Resize(ref positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }

    public static class QualitySettings
    {
        private static int level = 3;

        public static string[] names
        {
            get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; }
        }

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            level = index;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        private static Resolution current = new Resolution { width = 1280, height = 720 };

        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 800, height = 480 },
                    new Resolution { width = 1280, height = 720 },
                    new Resolution { width = 1920, height = 1080 },
                };
            }
        }

        public static int width { get { return current.width; } }
        public static int height { get { return current.height; } }
        public static bool fullScreen { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The width, height and fullScreen change at once, while Unity applies a resolution
            // switch only when the current frame ends.
            current = new Resolution { width = width, height = height };
            fullScreen = fullscreen;
        }
    }
}
