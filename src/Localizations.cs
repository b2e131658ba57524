/*
 * Holds static tables read by the screens: a version string and a dictionary from text key to its
 * English text.
 */
using System.Collections.Generic;

/// <summary>
/// The screens' texts by key, in English, and the version shown on the title screen.
/// </summary>
public static class Localizations
{
    public static string version = "1.0";

    /// <summary>
    /// Lookups use the default ordinal, case-sensitive comparer. The indexer throws
    /// KeyNotFoundException for an absent key, while TryGetValue does not.
    /// </summary>
    public static Dictionary<string, string> Strings = new Dictionary<string, string>
    {
        { "name", "Version" },
        { "selectFieldSize", "Select the field size" },
        { "selectLevel", "Select a level" },
        { "freeHint", "Free hint for a video" },
        { "hints20", "20 hints" },
        { "hints50", "50 hints" },
        { "removeAds", "Remove ads" },
        { "levelComplete", "Level complete!" },
        { "pairs", "Pairs" },
        { "moves", "Moves" },
        { "tutStep1", "Join every number to its hidden end x by a path of exactly that many cells, counting both ends." },
        { "tutStep2", "Press the 2 and drag it onto the x beside it." },
        { "tutStep3", "Well done! The 3 needs three cells: press it and drag through the next cell to its x." },
        { "tutStep4", "Now join the 3 to its x, then the 4 to the last x." },
        { "Daily", "Come back every day: the third day in a row brings 3 hints!" },
        { "DailyRewarded", "Third day in a row: 3 hints are yours!" },
        { "rateText", "Do you enjoy the game? Please rate it!" },
        { "never", "Never" },
        { "notNow", "Not now" },
        { "rate", "Rate" },
        { "programming", "Programming" },
        { "graphics", "Graphics" },
        { "sound", "Sound" },
        { "leveldesign", "Level design" },
    };
}
