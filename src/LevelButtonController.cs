/*
 * When OnLevelVMBinding fires, writes the button's configured difficulty into its VM_Level. It can
 * also relabel descendant Text components with a level number, and it offers a static list of
 * every controller ordered by sibling index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LandeLor;
using LandeLor.ReactiveUI;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Листнит VM_Level и снимает и ставит нужные визуальные оверлеи
/// </summary>
public class LevelButtonController : MonoBehaviour
{
    public GameObject[] difficultyContainers;

    public LevelDifficulty difficulty;

    // Use this for initialization
    void Awake()
    {
        EventManager.StartListening("OnLevelVMBinding", OnLevelVMBindingListener);
    }

    private void OnLevelVMBindingListener()
    {
        var context = ContextProvider.GetContext(transform);
        // The context found above this button is expected to be a VM_Level.
        var levelVM = context as VM_Level;
        levelVM.difficulty = difficulty;
    }

    private void ChangeDifficulty()
    {
        // The difficulty's integer value indexes difficultyContainers, and only that container is
        // shown. For example, value 1 with three containers activates only the second. An
        // out-of-range value logs an error and leaves the containers untouched.
        if ((int)difficulty < difficultyContainers.Length)
        {
            for (int i = 0; i < difficultyContainers.Length; ++i)
            {
                difficultyContainers[i].SetActive(i == (int)difficulty);
            }
        }
        else
        {
            Debug.LogError(this + "'" + (int)difficulty + "' difficulty container not found");
        }
    }

    public void Rebind(int actualNumber)
    {
        Text selfText = GetComponent<Text>();
        Text[] childTexts = GetComponentsInChildren<Text>();

        // A Text on this object itself is excluded, so only descendants receive the number.
        foreach (Text text in childTexts)
        {
            if (text != selfText)
            {
                text.text = actualNumber.ToString();
            }
        }
    }

    public static List<LevelButtonController> GetControllersXSorted()
    {
        // collect all LevelButtonController
        var levelButtonControllers = FindObjectsOfType<LevelButtonController>().ToList();
        // sort it by child index in parent
        levelButtonControllers.Sort(
(LevelButtonController cp1, LevelButtonController cp2) =>
{
    // Buttons are compared by sibling index within their own parents. Buttons under different
    // parents therefore interleave, with every index 0 ahead of any index 1.
    var cp1Position = GetChildIndexInParent(cp1.transform, cp1.transform.parent);
    var cp2Position = GetChildIndexInParent(cp2.transform, cp2.transform.parent);

    if (cp1Position > cp2Position)
    {
        return 1;
    }
    else if (cp1Position < cp2Position)
    {
        return -1;
    }

    return 0;
}
);

        return levelButtonControllers;
    }

    static int GetChildIndexInParent(Transform transform, Transform parent)
    {
        // Stays -1 when the transform is not a direct child of parent.
        int result = -1;
        for (int i = 0; i < parent.childCount; ++i)
        {
            if (parent.GetChild(i) == transform)
            {
                result = i;
                break;
            }
        }
        return result;
    }
}
