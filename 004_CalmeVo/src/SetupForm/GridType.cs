namespace CalmeVo.SetupForm
{
    /// <summary>
    /// Selects which grid the setup form lays out.
    /// </summary>
    public enum GridType
    {
        Order,
        Position,
        Balance,
        // Other spellings (007 RTExcelUIHelper)
        GRID_ORDERS = Order,
        GRID_POSITIONS = Position,
        GRID_BALANCES = Balance,
    }
}
