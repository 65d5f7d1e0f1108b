namespace MitaTiaApiQuickStart.Examples
{
    /// <summary>
    /// The two groups Form1 lists the examples under.
    /// </summary>
    public enum ExampleCategory
    {
        MarketData,
        OrderEntry
    }
}
