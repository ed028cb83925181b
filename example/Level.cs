using System.Linq;
using LandeLor;
using Match3Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    // The level scene's HUD: the HUD prefab (its views, the Animator whose animation events drive the
    // mission, the event dispatcher) under the scene's canvas; once it is loaded (on the scene's first
    // Start, before the HUD's views present their view models) the level starts.
    public static partial class Scenes
    {
        static void LevelHUD(GameObject canvas, FieldLevelController controller)
        {
            var factory = Manager<GameObjectFactory>.Instance;
            var loaded = new GameObject("LevelHUDLoaded").AddComponent<MonoBehaviourInvoker>();
            loaded.onStart.AddListener(controller.OnHUDLoaded);
            // The board's score as `show` prints it, whatever the level's mission.
            loaded.onStart.AddListener(() => { Host.Score = 0; controller.GetField().OnRewardAwarded.AddListener(reward => Host.Score += reward); });
            Object.Instantiate(Resources.Load<GameObject>("UI/LevelHUD"), canvas.transform, false);
        }
    }

    public static partial class Host
    {
        // From the title, its Play first (the save loads, the map opens); then as a level button on the
        // map does (VM_Level.onButton): the first map level of that file becomes the current one and
        // its data is loaded.
        static bool SelectLevel(string name)
        {
            var level = VM_Episode.List.Count > 0 ? Resources.FindObjectsOfTypeAll<VM_Level>().OrderBy(l => l.globalNum.Value).FirstOrDefault(l => l.levelFilename == name) : null;
            if (level == null) return false;
            if (SceneManager.GetActiveScene().path == Manager<SceneLoader>.Instance.firstScene.scenePath) { Press("PlayButton"); Settle(); }
            level.onButton.Invoke(null);
            return true;
        }

        // The mission is busy while the HUD's Animator plays a state that is not a resting (looping)
        // one, or rests in such a state with input off: the intro, a dialogue coming or going, the
        // bonus stage.
        static bool MissionBusy()
        {
            var hud = VM_LevelHUD.Instance;
            if (!(MissionType.Instance is MissionType_Default) || hud == null || hud.menuStateAnimator == null) return false;
            var state = hud.menuStateAnimator.GetCurrentAnimatorStateInfo(0);
            return !state.loop && (state.normalizedTime < 1f || !hud.bInputEnabled.Value);
        }
    }
}
