using Example;
using LandeLor.ReactiveUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ReactiveUITests : GameTest
{
    [Fact]
    public void TextFollowsTheViewModelValue()
    {
        var vm = ScriptableObject.CreateInstance<VM_FileSelection>();
        vm.filename.Value = "level_1";
        var panel = new GameObject("Panel");
        panel.AddComponent<Canvas>();
        var label = new GameObject("Label");
        label.transform.SetParent(panel.transform);
        label.SetActive(false);
        label.AddComponent<ReactiveText>().text = "filename";
        panel.AddComponent<ContextProvider>().context = vm;
        label.SetActive(true);
        Host.Frames(2);
        Assert.Equal("level_1", label.GetComponent<Text>().text);

        vm.filename.Value = "level_2";
        Assert.Equal("level_2", label.GetComponent<Text>().text);
    }
}
