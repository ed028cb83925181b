/*
 * Two ScriptableObject asset types share one pattern: a lazily filled static list of every
 * instance Unity currently has loaded, found with Resources.FindObjectsOfTypeAll, plus a cached
 * array of their names in the same order. The first read of Objects loads the list, and
 * ObjectNames is built from it. ReloadStaticValues replaces the list and clears the names so both
 * stay in step.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


[CreateAssetMenu(menuName = "Game/Inventory/GameCharacters/Skeleton/SkeletonAnimationEmotionType")]
public class SkeletonAnimationEmotionType : ScriptableObject
{
    private static List <SkeletonAnimationEmotionType> _objects;
    public static List<SkeletonAnimationEmotionType> Objects
    {
        get
        {
            if(_objects == null)
            {
                ReloadStaticValues();
            }
            return _objects;
        }
    }

    private static string[] _objectNames;
    public static string[] ObjectNames
    {
        get
        {
            if(_objectNames == null)
            {
                // Names are cached until ReloadStaticValues drops them with Objects.
                _objectNames = new string[Objects.Count];
                // Reading Objects.Count just above has already filled _objects, so the loop can
                // use the field directly.
                for(int i = 0 ; i < _objects.Count; i ++ )
                {
                    _objectNames[i] = _objects[i].name;
                }
            }
            return _objectNames;
        }
    }

    public static void ReloadStaticValues()
    {
        // Finds only instances already in memory, so the result can change after more assets load;
        // call this again to pick them up.
        _objects = Resources.FindObjectsOfTypeAll<SkeletonAnimationEmotionType>().ToList();
        _objectNames = null;
    }

}

[CreateAssetMenu(menuName = "Game/Inventory/GameCharacters/Skeleton/SkeletonAnimationPackType")]
public class SkeletonAnimationPackType : ScriptableObject
{
    private static List<SkeletonAnimationPackType> _objects;
    public static List<SkeletonAnimationPackType> Objects
    {
        get
        {
            if(_objects == null)
            {
                ReloadStaticValues();
            }
            return _objects;
        }
    }

    private static string[] _objectNames;
    public static string[] ObjectNames
    {
        get
        {
            if(_objectNames == null)
            {
                // Cached until ReloadStaticValues drops them with Objects.
                _objectNames = new string[Objects.Count];
                // As in the emotion type, the Objects read above has filled _objects, so index i
                // here matches Objects[i].
                for(int i = 0 ; i < _objects.Count; i ++ )
                {
                    _objectNames[i] = _objects[i].name;
                }
            }
            return _objectNames;
        }
    }

    public static void ReloadStaticValues()
    {
        // Both lists are rebuilt from scratch, and the entries follow whatever order the search
        // returns.
        _objects = Resources.FindObjectsOfTypeAll<SkeletonAnimationPackType>().ToList();
        _objectNames = null;
    }
}
