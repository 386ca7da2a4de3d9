// Stand-in for UnityEngine.QualitySettings: keeps the chosen quality level (one of the default six names) and the
// vSync count; nothing is rendered differently.
namespace UnityEngine
{
    public sealed class QualitySettings : Object
    {
        static readonly string[] levelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int level = levelNames.Length - 1;

        public static int vSyncCount = 1;

        /// <summary>Levels outside the list are clamped to it.</summary>
        public static void SetQualityLevel(int index)
        {
            level = index < 0 ? 0 : index >= levelNames.Length ? levelNames.Length - 1 : index;
        }
    }
}
