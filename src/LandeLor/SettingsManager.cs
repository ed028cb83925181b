/*
 * Applies terrain quality presets: after each OnMainSceneLoad event it picks the
 * terrainQualitySettings entry for the current quality level and applies it to every active
 * Terrain.
 */
using System.Linq;
using UnityEngine;
using LandeLor;

namespace LandeLor
{
    [CreateAssetMenu(menuName = "LandeLor/Managers/SettingsManager")]
    public class SettingsManager : CollectionManager<SettingsManager>
    {
        public TerrainQualityData[] terrainQualitySettings;

        static SettingsManager GetInstance()
        {
            return Resources.FindObjectsOfTypeAll<SettingsManager>().FirstOrDefault() ?? Resources.Load("SettingsManager") as SettingsManager;
        }

        protected override void Init()
        {
            base.Init();
            EventManager.StartListening("OnMainSceneLoad", OnMainSceneLoad);
        }

        void OnMainSceneLoad()
        {
            // With no presets configured, terrains are left untouched.
            if(terrainQualitySettings == null || terrainQualitySettings.Length == 0)
            {
                return;
            }

            // The quality level is clamped into the array's range, e.g. level 5 with three entries
            // uses index 2.
            int settingIndex = Mathf.Clamp(QualitySettings.GetQualityLevel(), 0, terrainQualitySettings.Length - 1);
            Terrain[] terrains = FindObjectsOfType<Terrain>();
            for (int i = 0; i < terrains.Length; ++i)
            {
                terrainQualitySettings[settingIndex].Apply(terrains[i]);
            }
        }
    }
}
