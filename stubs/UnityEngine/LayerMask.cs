// Stand-in for Unity's engine part: LayerMask (layer names from the host's layer table).
namespace UnityEngine
{
    public struct LayerMask
    {
        internal static string[] layers = new string[0];

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;

        public static int NameToLayer(string name) => System.Array.IndexOf(layers, name);
    }
}
