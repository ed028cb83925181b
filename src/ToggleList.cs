/*
 * Keeps an array of Toggles in step with an IntReactiveProperty, read by reflection from the
 * public field named updateProperty on updateTarget. A toggle event writes that toggle's index to
 * the property, and each property change turns on only the toggle at that index.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using System;

public class ToggleList : MonoBehaviour
{
    //声明一个开关控件数组
    public Toggle[] toggles;
    bool updating = false;
    public MonoBehaviour updateTarget;
    public string updateProperty;

    IntReactiveProperty property;
    //开关值变更
    public void OnValueChanged(int value)
    {
        if (updating) return;
        if (property != null)
            property.Value = value;

    }
    //更新开关控件状态
    void OnPropertyChanged(int value)
    {
        // The flag stays set for the whole loop, so the onValueChanged listeners fired by these
        // isOn writes are ignored; a value outside the array range leaves all toggles off.
        updating = true;
        //遍历开关控件数组
        for (int i = 0; i < toggles.Length; i++)
        {
            //设置开关是否开启
            if (i != value)
            {
                toggles[i].isOn = false;
            }
            else
            {
                toggles[i].isOn = true;
            }
        }
        updating = false;
    }
    void Awake()
    {
        for (int i = 0; i < toggles.Length; i++)
        {
            // A per-iteration copy, so each listener keeps its own index rather than the loop
            // variable's last value.
            int temp = i;
            //为需要获取的属性添加监听事件
            toggles[i].onValueChanged.AddListener((bool on) =>
            {
                OnValueChanged(temp);
            });
        }
        //如果需要将属性设置给目标对象（设定完成后，目标对象将对该属性进行相应操作，比如在目标对象中会有属性值变更事件等）
        //则反射获得需要设置的对象目标
        if (updateTarget != null && updateProperty != string.Empty)
        {
            property = (IntReactiveProperty)updateTarget.GetType().GetField(updateProperty).GetValue(updateTarget);
            property.Subscribe(OnPropertyChanged);
            //更新属性
            OnPropertyChanged(property.Value);
        }
        //属性变更状态设置为未更新
        updating = false;
    }
}
