// Stand-in for UnityEngine.LayerMask: a layer bit mask and the project's layer names.
namespace UnityEngine
{
    [System.Serializable]
    public struct LayerMask
    {
        public int value;

        // Unity's built-in layers; any other name is unknown and gives -1.
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                default: return -1;
            }
        }
    }
}
