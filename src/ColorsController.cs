/*
 * Holds the app's colour palettes and maps pictogram types to colour and category-name indices
 * according to the user's colour scheme setting. OnAppStart publishes the singleton and subscribes
 * to the "colorCode" setting, so colorCode is refreshed whenever that setting changes. Scheme 0
 * uses the six simple categories and any other value uses the eleven extended ones.
 * GetMyTypeColorID is the single mapping that both GetMyColor and GetMyTypeNamePlural index with.
 */
using PELVIREX;
using UnityEngine;

public class ColorsController : MonoBehaviourPELVIREX
{
    #region Properties
    [Header("Pictogram types")]
    public Color picotgramColor;
    public Color catalogColor;
    public Color selectedButton;
    public Color unselectedButton;
    public Color sendedMessage;
    public Color receivedMessage;

    public Color outstanding;

    public Color subMenuTutorial;

    [Header("Word types - simple")]
    public Color[] simpleColors;
    public string[] simpleNames = new string[] { "people", "verbs", "descriptions", "nouns", "social", "miscellaneous" };

    [Header("Word types - extended")]
    public Color[] extendedColors;
    [Header("Extended names")]
    public string[] extendedNames = new string[] {"adjectives",
                                                    "verbs",
                                                    "pronouns",
                                                    "nouns",
                                                    "conjunctions",
                                                    "social",
                                                    "questions",
                                                    "adverbs",
                                                    "informations",
                                                    "determiners",
                                                    "miscellaneous"};

    [Header("Colors for books")]
    public Color[] colors;

    /// <summary>
    /// Current colour scheme; it stays 0 until the setting is first read.
    /// </summary>
    private int colorCode;
    #endregion

    #region Singleton
    private static ColorsController instance;

    public int ColorCode
    {
        get
        {
            return colorCode;
        }
    }

    public static ColorsController Instance
    {
        get
        {
            return instance;
        }
    }
    #endregion
    public override void OnAppStart()
    {
        instance = this;

        // Registered before the first read so that later changes of the setting also update
        // colorCode.
        Settings.AddChangedEventListener(ChangeColorCode, "colorCode");

        ChangeColorCode();
    }

    private void ChangeColorCode()
    {
        VariantsObj colorSetting = Settings.GetVariantsObj("colorCode");

        // If the setting is missing, the previous scheme stays in place.
        if (colorSetting != null)
        {
            colorCode = colorSetting.current;
        }
    }

   public Color GetReferenceColorByID(int id)
    {
        if (colors.Length > id)
        {
            return colors[id];
        }
        else
        {
            return Color.white;
        }
    }

    public bool HasBorders()
    {
        // Only scheme 2 is drawn without borders.
        return colorCode != 2;
    }

    public Color GetMyColor(Pictogram pictogram)
    {
        return GetMyColor(pictogram.type);
    }

    public Color GetMyColor(int type)
    {
        // The index is chosen under the current scheme, so the same type can pick a different
        // palette entry after the setting changes.
        int colorID = GetMyTypeColorID(type);

        if (colorCode == 0)
        {
            return simpleColors[colorID];
        }
        else
        {
            return extendedColors[colorID];
        }
    }

    public int GetMyTypeColorID(int type)
    {
        if (colorCode == 0)
        {
            // In the simple scheme types 3, 8 and 10 share index 2 ("descriptions") and every
            // unlisted type falls to 5 ("miscellaneous"); type 8 gives 2 here but 7 ("adverbs") in
            // the extended scheme.
            switch (type)
            {
                case 1:
                    return 3; //noun
                case 2:
                    return 1; //verb
                case 3:
                    return 2; //adjectives, adverbs
                case 6:
                    return 4; //społeczne
                case 8:
                    return 2;
                case 10:
                    return 2;
                case 11:
                    return 0;
                default:
                    return 5;
            }
        }
        else
        {
            // In the extended scheme types 1 and 11 both map to nouns, and any unlisted type,
            // including 0, gives 10 ("miscellaneous").
            switch (type)
            {
                case 1:
                    return 3;
                case 11:
                    return 3; //noun
                case 2:
                    return 1; //verb
                case 3:
                    return 0; //adjectives, adverbs
                case 4:
                    return 2; //pronouns
                case 5:
                    return 4; //conjunctions
                case 6:
                    return 5; //społeczne
                case 7:
                    return 6; //pytania
                case 8:
                    return 7; //adverbs
                case 9:
                    return 8; //informations
                case 10:
                    return 9; //determiners
                default:
                    return 10;
            }
        }
    }

    public string GetMyTypeNamePlural(int type)
    {
        int colorID = GetMyTypeColorID(type);

        if (colorCode == 0)
        {
            return simpleNames[colorID];
        }
        else
        {
            return extendedNames[colorID];
        }
    }
}
