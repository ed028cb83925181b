/*
 * Owns the match-3 board and drives its per-frame callbacks and turn state. Awake creates a parent
 * transform for the board, collects the ISystem components on this object, resets runtime config
 * state and publishes itself as Instance. Start calls the subclass's LoadLevelData, passes the
 * resulting field to each system, and outside the editor scene switches the state machine to
 * "Turn" and "Idle" when the field reports a turn starting and finishing. During a turn,
 * Turn_Update ends it once no system has been busy for more than ten consecutive updates.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Match3Framework
{
	using Match3Framework.Components;
    using Match3Framework.Core;
	using Match3Framework.Processess;
	using Match3Framework.Systems;

	public abstract class FieldController : LandeLor.Core.FiniteStateMachineBehaviour, IFieldController
    {
		public string guiFieldContainerTag;
		protected M3Field field;
        protected ISystem[] systems;
		protected Transform fieldTransform;
		public System.Action onUpdate;
		public System.Action onLateUpdate;
		/// <summary>
		/// Counts consecutive Turn_Update calls in which no system was busy; Turn_Enter and any
		/// busy system reset it to zero.
		/// </summary>
		private int notBusyTimer;

		public static FieldController Instance { get; private set; }

		protected abstract void LoadLevelData();

		protected virtual void Awake()
		{
			// These empty handlers keep both delegates non-null, so Update and LateUpdate can
			// invoke them without a null check.
			onUpdate += () => {};
			onLateUpdate += () => {};

			// This new GameObject under the controller is passed to each M3Field as its parent
			// transform.
			fieldTransform = new GameObject().transform;
			fieldTransform.SetParent(transform);
			// Systems are collected once here, so ISystem components added later take no part in
			// Init, the busy check, or enabling and disabling.
			systems = GetComponents<ISystem>();
			Config.Instance.match3Data.ResetRuntimeState();
			Instance = this;
		}
		protected virtual void Start()
		{
			LoadLevelData();
			for (int i = 0; i < systems.Length; ++i)
            {
                systems[i].Init(field);
            }
 			// Turn listeners are hooked up only outside the editor scene, so inside it these
 			// handlers never switch to "Turn" or "Idle".
 			if (SceneManager.GetActiveScene().path != Config.Instance.match3Data.editorScene.scenePath)
			{
				field.onTurnStarted.AddListener(OnTurnStartedListener);
				field.onTurnFinished.AddListener(OnTurnFinishedListener);
			}
		}
		public virtual void Update()
		{
			onUpdate();
		}
		public override void LateUpdate()
		{
			onLateUpdate();
			base.LateUpdate();

			// In dev builds on non-mobile platforms, Escape loads the editor scene unless that
			// scene is already active.
			if (Config.Instance.match3Data.bDevBuild && Application.isMobilePlatform == false)
			{
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					if (SceneManager.GetActiveScene().path != Config.Instance.match3Data.editorScene.scenePath)
					{
						LandeLor.Manager<LandeLor.SceneLoader>.Instance.LoadScene(Config.Instance.match3Data.editorScene.scenePath);
					}
				}
			}
		}


		private void OnDestroy()
		{
			Instance = null;
		}

		public virtual void Turn_Enter()
		{
			notBusyTimer = 0;
		}
		/// <summary>
		/// Example: after nine idle updates, a busy system resets the counter and returns. On the
		/// eleventh idle update in a row the counter reaches 11, which is more than 10, and
		/// onTurnFinished fires. It fires again on each later idle update until the state leaves
		/// Turn.
		/// </summary>
		public virtual void Turn_Update()
		{
			for (int i = 0; i < systems.Length; ++i)
			{
				if (systems[i].IsBusy)
				{
					notBusyTimer = 0;
					return;
				}
			}
			++notBusyTimer;
			if (notBusyTimer > 10)
			{
				field.onTurnFinished.Invoke();
			}
		}
		public virtual void Turn_Exit() {}

		protected virtual void DeserializeField(FieldData fieldData)
        {
			// The previous board is cleared before a new one replaces the reference.
			if (field != null)
			{
				field.Clear ();
			}

			// The board is always 11 by 11 cells, using the configured cell size.
			field = new M3Field(11, 11, Config.Instance.match3Data.GetCellSize(), fieldTransform );
			field.Deserialize(fieldData);

			// Each active cell becomes a spawner exactly when it has no top element after
			// deserialising, and a non-spawner otherwise.
			field.ForEveryActiveCell((ActiveCell cell) =>
			{
				cell.IsSpawner = cell.pTopElement == null;
			});
            ResizeFieldContainer();
        }
		protected virtual void ClearField()
		{
			if (field != null)
			{
				field.Clear ();
			}
			field = new M3Field(11, 11, Config.Instance.match3Data.GetCellSize(), fieldTransform );
			// In the default board, boundary cells spawn and block, and each inner cell gets a
			// background and then a token from the configured prefabs.
			field.ForEveryActiveBoundaryCell((ActiveCell cell) =>
			{
				cell.IsSpawner = true;
				cell.IsBlocked = true;
			});
			field.ForEveryActiveInnerCell((ActiveCell cell) =>
			{
				cell.InsertElementFromGameObject(LandeLor.GameObjectFactory.Instantiate(Config.Instance.match3Data.backgroundPrefab, false));
				cell.InsertElementFromGameObject(LandeLor.GameObjectFactory.Instantiate(Config.Instance.match3Data.tokenPrefab, false));
			});
			ResizeFieldContainer();
		}
		protected void ResizeFieldContainer()
		{
			// If no object has the tag, or it has no RectTransform, the board keeps its current
			// size and position.
			GameObject containerObject = GameObject.FindWithTag(guiFieldContainerTag);
			if (containerObject != null)
			{
				RectTransform containerRectTransform = containerObject.transform as RectTransform;
				if (containerRectTransform != null)
				{
					// The container's corners pass through TransformPoint and then
					// ScreenToWorldPoint, so the UI positions are treated as screen coordinates.
					Vector3 topRight = Camera.main.ScreenToWorldPoint(containerRectTransform.TransformPoint(containerRectTransform.rect.max));
					Vector3 bottomLeft = Camera.main.ScreenToWorldPoint(containerRectTransform.TransformPoint(containerRectTransform.rect.min));

					// The fit height is the container's world height, scaled by 0.9 on short
					// screens. For example, a container 10 units tall gives 9. The centre is
					// pushed one unit along +z.
					field.FitInto((topRight.y-bottomLeft.y) * (MyGameSettings.Instance.bShortScreenRatio ? 0.9f : 1f), Camera.main.ScreenToWorldPoint(containerRectTransform.TransformPoint(containerRectTransform.rect.center)) + Vector3.forward);
				}
			}
		}
		/// <summary>
		/// Calls Enable on each system, in the order GetComponents returned them; DisableSystems
		/// does the same with Disable.
		/// </summary>
		public void EnableSystems()
		{
			for (int i = 0; i < systems.Length; ++i)
			{
				systems[i].Enable();
			}
		}
		public void DisableSystems()
		{
			for (int i = 0; i < systems.Length; ++i)
			{
				systems[i].Disable();
			}
		}
		/// <summary>
		/// Input hooks do nothing in this class; subclasses can override them.
		/// </summary>
		public virtual void EnableInput() {}
		public virtual void DisableInput() {}
		public M3Field GetField()
        {
            return field;
        }
		protected virtual void OnTurnStartedListener()
		{
			// "Turn" matches the prefix of the Turn_Enter, Turn_Update and Turn_Exit methods
			// above.
			State = "Turn";
		}
		protected virtual void OnTurnFinishedListener()
		{
			State = "Idle";
		}
    }
}
