/*
 * Base for components that bind a UI object to the context of the nearest ContextProvider up the
 * hierarchy. Awake watches the provider's context field each frame. On every change it disposes
 * earlier subscriptions, stores the new context, looks up an optional updateData Action and runs
 * the subclass Init if the component is enabled. Subclasses resolve names with GetContextProperty,
 * register subscriptions through AddToDisposables, and call base.UpdateData so the hook can fire.
 * Member lookups are cached per context type in static dictionaries shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UniRx;
using UnityEngine;

namespace LandeLor.ReactiveUI
{
    public abstract class ReactiveGUIElement : MonoBehaviour
    {
        /// <summary>
        /// When set, each UpdateData also calls the context's updateData Action, if the context has
        /// such a field.
        /// </summary>
        public bool bTriggerDataUpdate;

        private Action dataUpdate;
        protected ContextProvider contextProvider;
        protected ScriptableObject context;
        private List<IDisposable> disposables;


        protected abstract void Init();


        protected virtual void Awake()
        {
            contextProvider = GetDataProvider();

            // Without a provider up the hierarchy nothing is set up, disposables stays null and
            // Init never runs.
            if (contextProvider)
            {
                disposables = new List<IDisposable>();


                // AddTo ties this watcher to gameObject, so it ends when the object is destroyed
                // and is not in the disposables list.
                contextProvider.ObserveEveryValueChanged(x => x.context).Subscribe(x =>
                {
                    Dispose();
                    context = contextProvider.context;

                    if (context)
                    {
                        // The hook must be a field: a property named updateData is ignored because
                        // the field check fails first.
                        dataUpdate = GetContextFieldInfo("updateData") != null ? GetContextProperty("updateData") as Action : null;
                    }

                    // A disabled component skips Init for this change and is set up only when the
                    // context changes again.
                    if (context && enabled)
                    {
                        Init();
                    }
                }).AddTo(gameObject);
            }
        }


        protected virtual void OnDestroy()
        {
            Dispose();
        }


        protected virtual void UpdateData()
        {
            if (bTriggerDataUpdate && dataUpdate != null)
            {
                dataUpdate();
            }
        }


        protected bool VarIsValid(string variableName)
        {
            // "..." counts as unset, as do null and empty.
            return !string.IsNullOrEmpty(variableName) && variableName != "...";
        }


        protected void AddToDisposables(IDisposable disposable)
        {
            disposables.Add(disposable);
        }


        private void Dispose()
        {
            if (disposables == null)
            {
                return;
            }

            for (int i = 0; i < disposables.Count; i++)
            {
                disposables[i].Dispose();
            }

            disposables.Clear();
        }


        protected object GetContextProperty(string variableName)
        {
            // Fields are tried before properties, so a field wins when both share a name; a name
            // matching neither returns null, which the subclasses' as casts pass on.
            fieldInfo = GetContextFieldInfo(variableName);

            if (fieldInfo != null)
            {
                return fieldInfo.GetValue(context);
            }

            propertyInfo = GetContextPropertyInfo(variableName);

            if (propertyInfo != null)
            {
                return propertyInfo.GetValue(context, null);
            }

            return null;
        }


        protected FieldInfo GetContextFieldInfo(string variableName)
        {
            if (typeFieldInfoCache.TryGetValue(context.GetType(), out outFieldInfoDictionary))
            {
                if (outFieldInfoDictionary.TryGetValue(variableName, out fieldInfo))
                {
                    return fieldInfo;
                }
                // A failed lookup is cached as null too, so each missing name costs one reflection
                // call per type.
                outFieldInfoDictionary.Add(variableName, context.GetType().GetField(variableName));
            }
            else
            {
                typeFieldInfoCache.Add(context.GetType(), new Dictionary<string, FieldInfo>());
                typeFieldInfoCache[context.GetType()].Add(variableName, context.GetType().GetField(variableName));
            }

            return typeFieldInfoCache[context.GetType()][variableName];
        }


        protected PropertyInfo GetContextPropertyInfo(string variableName)
        {
            if (typePropertyInfoCache.TryGetValue(context.GetType(), out outPropertyInfoDictionary))
            {
                if (outPropertyInfoDictionary.TryGetValue(variableName, out propertyInfo))
                {
                    return propertyInfo;
                }
                outPropertyInfoDictionary.Add(variableName, context.GetType().GetProperty(variableName));
            }
            else
            {
                typePropertyInfoCache.Add(context.GetType(), new Dictionary<string, PropertyInfo>());
                typePropertyInfoCache[context.GetType()].Add(variableName, context.GetType().GetProperty(variableName));
            }

            return typePropertyInfoCache[context.GetType()][variableName];
        }


        public ContextProvider GetDataProvider()
        {
            return ContextProvider.GetContextProvider(transform);
        }


        public ScriptableObject GetContext()
        {
            return ContextProvider.GetContext(transform);
        }

        /// <summary>
        /// Shared by all instances as out targets and return holders for the lookup methods.
        /// </summary>
        private static FieldInfo fieldInfo;
        private static PropertyInfo propertyInfo;
        /// <summary>
        /// Keyed by context type, then member name; entries are never removed.
        /// </summary>
        private static Dictionary<Type, Dictionary<string, FieldInfo>> typeFieldInfoCache = new Dictionary<Type, Dictionary<string, FieldInfo>>();
        private static Dictionary<Type, Dictionary<string, PropertyInfo>> typePropertyInfoCache = new Dictionary<Type, Dictionary<string, PropertyInfo>>();
        
        private static Dictionary<string, FieldInfo> outFieldInfoDictionary;
        private static Dictionary<string, PropertyInfo> outPropertyInfoDictionary;
    }
}
