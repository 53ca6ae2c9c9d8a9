using System;
using UnityEngine;

/// <summary>
/// Replaces the fonts in the GUI styles on this object with versions that match the chosen quality
/// font size.
/// </summary>
public class FontSwapper : MonoBehaviour
{

    [Serializable]
    public class FontOverride
    {
        public Quality.FontSize size;
        public Font font;
    }

    [Serializable]
    public class FontSetting
    {
        public Font key;
        public FontOverride[] overrides;
    }

    // get needed scripts lazy loaded because of script execution order shenanigans
    private Quality _quality;
    /// <summary>
    /// Both references are fetched on first use, because Awake or Start of the other scripts may
    /// not have run yet.
    /// </summary>
    private GUIStyles _guiStyles;

    // we have to use overrides because Unity fails to reference font-materials
    public FontSetting[] fontOverrides;

    /// <summary>
    /// The quality preferences.
    /// </summary>
    private Quality quality
    {
        get { return _quality == null ? _quality = Utils.GetComponentWithTag<Quality>() : _quality; }
    }
    
    /// <summary>
    /// The GUI styles.
    /// </summary>
    private GUIStyles guiStyles
    {
        get { return _guiStyles == null ? _guiStyles = GetComponent<GUIStyles>() : _guiStyles; }
    }

    // called once in the beginning to override the fonts
    private void Start()
    {
        // The definitions are re-added in the same order, so index i in newStyles matches index i
        // in styleDefinitions.
        var newStyles = new System.Collections.Generic.List<GUIStyles.GUIStyleDefinition>();

        // iterate all styles
        for (int i = 0; i < guiStyles.styleDefinitions.Count; i++)
        {
            // The copy made below is only used to read the key font; the override is written into
            // the shared definition itself.
            GUIStyles.GUIStyleDefinition definition = guiStyles.styleDefinitions[i];

            // copy current GUI style
            newStyles.Add(definition);

            // save font
            GUIStyle guiStyle = new GUIStyle(definition.GUIstyle);

            // iterate our swap rules
            foreach (FontSetting setting in fontOverrides)
            {
                // check key
                if (setting.key != guiStyle.font)
                    continue;

                // forward each option to list
                foreach (FontOverride option in setting.overrides)
                {
                    // check quality option
                    if (option.size != quality.fontsize)
                        continue;

                    // override font
                    newStyles[i].GUIstyle.font = option.font;
                }
            }
        }

        // assign new styles
        guiStyles.styleDefinitions = newStyles;
    }

}
