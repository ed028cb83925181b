/*
 * Tests GameObjectFactory's pooling. Objects come back from a pool named after the prefab with
 * "_POOL" added, and Instantiate hands out pooled objects before it makes new ones. Objects made
 * without pooling are really destroyed. A scene load sends still-active pooled objects back to
 * their pool.
 */
using System.Collections.Generic;
using Example;
using LandeLor;
using UnityEngine;
using Xunit;

public class PoolingTests : GameTest
{
    [Fact]
    public void PreloadedObjectsAreReusedAfterDestroy()
    {
        var progress = new List<float>();
        bool finished = false;
        // Within five frames the preload reports one progress value, 1, and then signals
        // completion.
        Manager<GameObjectFactory>.Instance.PreloadDefaultPrefabsAsync(progress.Add, () => finished = true);
        Host.Frames(5);
        Assert.True(finished);
        Assert.Equal(new[] { 1f }, progress);

        var prefab = Resources.Load<GameObject>("FX/FX_Removal");
        var first = GameObjectFactory.Instantiate(prefab);
        Assert.Null(first.transform.parent);
        // The removal effect returns itself to its pool once its frames have passed.
        Host.Frames(40);
        Assert.Equal("FX_Removal_POOL", first.transform.parent.name);

        var seen = new HashSet<GameObject>();
        // Four draws use up the free pooled objects, and first is among them. The fifth draw is a
        // new object, and once destroyed it is the next one handed out.
        for (int i = 0; i < 4; i++) seen.Add(GameObjectFactory.Instantiate(prefab));
        Assert.Contains(first, seen);
        var grown = GameObjectFactory.Instantiate(prefab);
        Assert.DoesNotContain(grown, seen);
        grown.Destroy();
        Assert.Same(grown, GameObjectFactory.Instantiate(prefab));
    }

    [Fact]
    public void UnpooledObjectsAreDestroyedAndSceneCleanupReturnsActiveOnes()
    {
        Assert.NotNull(Manager<GameObjectFactory>.Instance);
        var plain = new GameObject("Plain");
        var copy = GameObjectFactory.Instantiate(plain);
        // Passing true pools a copy of a plain object. The copy made without it is truly
        // destroyed.
        var forced = GameObjectFactory.Instantiate(plain, true);
        copy.Destroy();
        // The scene load returns the still-active forced object to its pool.
        Manager<SceneLoader>.Instance.LoadScene(Scenes.Map);
        Host.Settle();
        Assert.True(copy == null);
        Assert.Equal("Plain_POOL", forced.transform.parent.name);
        Assert.Same(forced, GameObjectFactory.Instantiate(plain));
    }

    [Fact]
    public void AReusedObjectLeavesThePoolAndIsActive()
    {
        Assert.NotNull(Manager<GameObjectFactory>.Instance);
        var plain = new GameObject("Plain");
        var forced = GameObjectFactory.Instantiate(plain, true);
        forced.transform.localPosition = new Vector3(1, 2, 0);
        // On a pooled object, Destroy only deactivates it. Reuse detaches it and reactivates it,
        // and the position set before is kept.
        forced.Destroy();
        Assert.False(forced.activeInHierarchy);
        Assert.Same(forced, GameObjectFactory.Instantiate(plain));
        Assert.Null(forced.transform.parent);
        Assert.True(forced.activeInHierarchy);
        Assert.Equal(new Vector3(1, 2, 0), forced.transform.position);
    }
}
