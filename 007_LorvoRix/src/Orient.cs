namespace LorvoRix
{
    /// <summary>
    /// How a list is laid out from the selected cell: down a column or across a row.
    /// </summary>
    public enum Orient
    {
        VERTICAL,
        HORIZONTAL
    }
}
