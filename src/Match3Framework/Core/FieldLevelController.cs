/*
 * Runs a playable level on top of FieldController. The base Start calls LoadLevelData, which
 * builds the board from the loaded level data and initialises the level's mission type with this
 * controller. Start then resolves the mission from the level data again. Each frame the mission's
 * Update and LateUpdate run, the latter after the base class's late-frame work.
 */
using UnityEngine;

namespace Match3Framework.Core
{
	using Match3Framework.Components;
	using Match3Framework.Processess;
	using Match3Framework.Systems;

    public class FieldLevelController : FieldController
    {
		/// <summary>
		/// Holds the mission resolved from the level's mission name, or null when no level data was
		/// found; Update and LateUpdate check for null.
		/// </summary>
		private MissionType missionType;

        protected override void Awake()
        {
			base.Awake();
        }
        protected override void Start()
        {
            base.Start();
			LevelData levelData = Config.Instance.match3Data.levelDataManager.GetLevelData<LevelData>();
			if (levelData != null)
			{
				this.missionType = Config.Instance.match3Data.GetMissionTypeByName(levelData.missionType);
				missionType.Init(this);
			}
		}

		/// <summary>
		/// Declared with new, this per-frame method advances only the mission and does not call the
		/// base Update or onUpdate.
		/// </summary>
		public new void Update()
		{
			if (missionType != null)
			{
				missionType.Update();
			}
		}
		public override void LateUpdate()
		{
			base.LateUpdate();

			if (missionType != null)
			{
				missionType.LateUpdate();
			}
		}

		private void OnDestroy()
		{
		}

        protected override void LoadLevelData()
        {
            if (Config.Instance.match3Data.levelDataManager.IsDataLoaded)
            {
				DeserializeField(Config.Instance.match3Data.levelDataManager.GetFieldData());
				missionType = Config.Instance.match3Data.GetMissionTypeByName(Config.Instance.match3Data.levelDataManager.GetLevelData<LevelData>().missionType);
				missionType.Init(this);
            }
        }
    }
}
