/// <summary>
/// Board size mode; the value plus 4 gives the field size.
/// </summary>
public enum Difficulty
{
    Classic5 = 1,
    Classic6 = 2,
    Classic7 = 3
}
