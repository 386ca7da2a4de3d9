// Stand-in for UnityEngine.LayerMask: the project's layer-name table and a mask value.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // The engine's built-in layers, then the layers the game's code names (8 and up).
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5,
            ["Unit"] = 8, ["Building"] = 9, ["Floor"] = 10, ["Targetable"] = 11, ["GUI"] = 12, ["Elevation"] = 13,
        };

        public int value { get; set; }

        public static int NameToLayer(string layerName) => layerName != null && layers.TryGetValue(layerName, out int l) ? l : -1;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
    }
}
