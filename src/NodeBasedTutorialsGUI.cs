/*
 * Lazily loads one shared GUISkin from Resources and exposes named styles from it. Each style is
 * looked up on first access and cached in a static field.
 */
using UnityEngine;

//Helper visual elements for tutorial node
public class NodeBasedTutorialsGUI
{
    private static GUISkin _skin;
    public static GUISkin Skin
    {
        get
        {
            // Resources.Load returns null when the asset is missing, so the load is tried again on
            // every later access.
            if (_skin == null)
            {
                _skin = Resources.Load<GUISkin>("NodeBasedTutorialsSkin");
            }
            return _skin;
        }
    }

    #region Styles
    private static GUIStyle _description;
    public static GUIStyle Description
    {
        get
        {
            // FindStyle returns null for an unknown name, so a missing style is searched for again
            // each time.
            if (_description == null)
                _description = Skin.FindStyle("Description");
            return _description;
        }
    }

    private static GUIStyle _eventName;
    public static GUIStyle EventName
    {
        get
        {
            if (_eventName == null)
                _eventName = Skin.FindStyle("EventName");
            return _eventName;
        }
    }
   
    private static GUIStyle _boldCentered;
    public static GUIStyle BoldCentered
    {
        get {
            if (_boldCentered == null)
                _boldCentered = Skin.FindStyle("BoldCentered");
            return _boldCentered;
        }
    }
    #endregion
}
