/*
 * After a skeleton change, places the SkeletonGraphic below its anchor by its rendered mesh
 * height, scaled, plus offsetY. OnChangeSkeleton moves it far away and raises a flag, and Update
 * waits for a non-empty mesh before measuring it.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

[RequireComponent (typeof (SkeletonGraphic))]
public class SkeletonGraphicFitter : MonoBehaviour {

    public float offsetY;

    SkeletonGraphic skeletonGraphic;
    bool bNeedUpdate;

    private void Update()
    {
        if (bNeedUpdate)
        {
            var mesh = skeletonGraphic.GetLastMesh();
            if (mesh == null) return;
            if (mesh.vertexCount == 0) return;
            mesh.RecalculateBounds();
            Vector3 meshSize = mesh.bounds.size;
            skeletonGraphic.rectTransform.anchoredPosition = new Vector2(0f, -1f * meshSize.y * skeletonGraphic.rectTransform.localScale.y - offsetY);
            // The flag stays set while the measured height is zero, so the fit is tried again on
            // later frames.
            if (meshSize.y != 0f) bNeedUpdate = false;
        }


    }

    public void OnChangeSkeleton()
    {
            if (skeletonGraphic == null) skeletonGraphic = GetComponent < SkeletonGraphic>();
            if (skeletonGraphic.SkeletonDataAsset != null)
            {
                bNeedUpdate = true;
                skeletonGraphic.rectTransform.anchoredPosition = Vector3.one * 99999;
            }
        
    }
}
