/*
 * Mirrors a ReactiveProperty<ViewModel[]> as child objects. Init clones the first child into an
 * inactive template, removes all children, and subscribes so each array change runs UpdateData.
 * UpdateData reuses children by index, clones the template for extra items, points each child's
 * ContextProvider at its item, and deactivates surplus children instead of destroying them.
 */
using UniRx;
using UnityEngine;

namespace LandeLor.ReactiveUI
{
    public class ReactiveArray : ReactiveGUIElement
    {
        public string dataArray;

        private ReactiveProperty<ViewModel[]> dataArrayProperty;
        private GameObject gridElement;
        private GameObject element;


        protected override void Init()
        {
            // Init needs at least one child to clone, and that child needs a ContextProvider,
            // because UpdateData reads one from every clone.
            gridElement = Instantiate(transform.GetChild(0).gameObject);
            gridElement.SetActive(false);

            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                // DestroyImmediate lowers childCount at once, so the loop runs from the last child.
                DestroyImmediate(transform.GetChild(i).gameObject);
            }

            if (VarIsValid(dataArray))
            {
                dataArrayProperty = GetContextProperty(dataArray) as ReactiveProperty<ViewModel[]>;

                AddToDisposables(dataArrayProperty.Subscribe(x => { UpdateData(); }));
            }
        }


        protected override void UpdateData()
        {
            if (dataArrayProperty.Value != null)
            {
                for (int i = 0; i < dataArrayProperty.Value.Length; i++)
                {
                    element = null;

                    // Example: with 5 children and a 3-item array, children 0 to 2 are reused and
                    // 3 and 4 are deactivated; a later 6-item array reactivates them and clones
                    // one more.
                    if (i < transform.childCount)
                    {
                        element = transform.GetChild(i).gameObject;

                        if (!element.activeSelf)
                        {
                            element.SetActive(true);
                        }
                    }
                    else
                    {
                        element = Instantiate(gridElement);
                        element.transform.SetParent(transform, false);
                        element.SetActive(true);
                        element.name = "Element";
                    }

                    // The child's ReactiveGUIElements watch this context field, so changing it
                    // makes them rebind to the new item.
                    element.GetComponent<ContextProvider>().context = dataArrayProperty.Value[i];
                }

                for (int i = dataArrayProperty.Value.Length; i < transform.childCount; i++)
                {
                    transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The template is not parented here, so it must be destroyed by hand.
            Destroy(gridElement);
        }
    }
}
