/*
 * Only in the editor, pressing Escape starts an asynchronous load of the scene picked in the
 * inspector.
 */
using UnityEngine;

public class ToTitle : MonoBehaviour {

    public ScenePicker scene;
	void Update () {
        if ( Application.isEditor && Input.GetKeyDown (KeyCode.Escape) ) LandeLor.Manager<LandeLor.SceneLoader>.Instance.LoadSceneAsync(scene.scenePath);
	}
}
