/*
 * Global settings asset reached through the static Instance property, which finds or loads it on
 * first use and keeps it across scene loads.
 */
namespace Match3Framework
{
    using System.Linq;
    using UnityEngine;

    [CreateAssetMenu(menuName = "Match3Framework/Data/Config")]
    public class Config : ScriptableObject
    {
        protected static Config _instance;
        [Header("Match3Data")]
        public Match3Data match3Data;

        public static Config Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Prefers a Config already in memory. Only if none is found does it load one
                    // named Config from a Resources folder.
                    _instance = Resources.FindObjectsOfTypeAll<Config>().FirstOrDefault();

                    if (!_instance)
                    {
                        _instance = Resources.Load<Config>("Config");
                    }

                    // If neither search finds one, null is returned and the search repeats on the
                    // next access.
                    if (_instance != null)
                    {
                        DontDestroyOnLoad(_instance);
                        _instance.Init();
                    }
                }

                return _instance;
            }
        }


        private void Init()
        {
        }


        private void OnEnable()
        {
        }
    }
}
