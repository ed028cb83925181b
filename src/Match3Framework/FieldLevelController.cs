/*
 * Drives a level's field: it loads the field and a mission type from the level data manager, and
 * forwards update, late update, input, destroy and quit events to that mission whenever one
 * exists. Base start-up is deferred until OnHUDLoaded, and in the editor gizmos mark busy cells in
 * red and free cells in white.
 */
using Match3Framework.Core;
using UnityEngine;

namespace Match3Framework
{
    public class FieldLevelController : FieldController
    {

        private MissionType missionType;

        private void OnDrawGizmos()
        {
            if (field != null)
            {
                // The cell size is converted to world space so the gizmo cubes match a scaled
                // parent.
                Vector3 cellSize = new Vector3(field.WorldCellSize, field.WorldCellSize, field.WorldCellSize);
                cellSize = field.ParentTransform.TransformVector(cellSize);
                field.ForEveryActiveInnerCell(cell => {
                    if (cell.IsBusy)
                    {
                        Gizmos.color = new Color(1, 0, 0, 0.5f);
                        Gizmos.DrawCube(field.ParentTransform.TransformPoint(cell.LocalWorldPosition), cellSize);
                        
                    }
                    else
                    {
                        Gizmos.color = new Color(1, 1, 1, 0.5f);
                        Gizmos.DrawWireCube(field.ParentTransform.TransformPoint(cell.LocalWorldPosition), cellSize);
                    }
                });
            }
        }

        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Start is left empty so that base start-up runs only from OnHUDLoaded, after the HUD
        /// exists.
        /// </summary>
        protected override void Start()
        {
            
        }

        public override void Update()
        {
            base.Update();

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
            if (missionType != null)
            {
                missionType.Clear();  
            }
        }

        /// <summary>
        /// Input toggles go only to the mission; without a mission they have no effect.
        /// </summary>
        public override void EnableInput()
        {
            if (missionType != null)
            {
                missionType.EnableInput();  
            }
        }

        public override void DisableInput()
        {
            if (missionType != null)
            {
                missionType.DisableInput();  
            }
        }

        private void OnApplicationQuit()
        {
            if (missionType != null)
            {
                missionType.OnApplicationQuit();
            }
        }

        public void OnHUDLoaded()
        {
            base.Start();
        }

        protected override void LoadLevelData()
        {
            if (Config.Instance.match3Data.levelDataManager.IsDataLoaded)
            {
                DeserializeField(Config.Instance.match3Data.levelDataManager.GetFieldData());
                // The mission is looked up by the name stored in the level data and initialised
                // with this controller. Without loaded data the field is cleared and missionType
                // stays null, which the null checks above allow for.
                missionType = Config.Instance.match3Data.GetMissionTypeByName(Config.Instance.match3Data.levelDataManager.GetLevelData<LevelData>().missionType);
                missionType.Init(this);
            }
            else
            {
                ClearField();
            }
        }
    }
}
