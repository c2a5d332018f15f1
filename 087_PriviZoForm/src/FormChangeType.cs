namespace PriviZo.Form
{
    /// <summary>
    /// What a cell's text object callback was given, as the sorting-order offset it gets: the text
    /// model itself, or the selection highlight drawn just behind it.
    /// </summary>
    public static class FormChangeType
    {
        public const int eTextModle = 0;

        public const int eHightlightItem = -1;
    }
}
