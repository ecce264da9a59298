/// <summary>
/// Ids of texts in the language files (Lan/json_&lt;code&gt;) that the code asks for by name.
/// </summary>
public static class E_STRING
{
    public const int STR_FILL_UP_DOTORY = 4;
    public const int STR_POPUP_MAIN = 5;
    public const int STR_EMPTY_LIST = 6;
    public const int STR_PURCHASE_FAILED = 7;
    public const int STR_NO_ROOM = 8;
    /// <summary>The intro story's first page; the pages follow one id after another.</summary>
    public const int STR_INTRO = 10;
}
