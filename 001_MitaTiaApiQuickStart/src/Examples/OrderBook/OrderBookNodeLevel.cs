namespace MitaTiaApiQuickStart.Examples.OrderBook
{
    /// <summary>
    /// Depth of a node in OrderBookForm's account tree (TreeNode.Level): bank, branch, customer,
    /// deposit.
    /// </summary>
    enum OrderBookNodeLevel
    {
        Account_BBCD = 0,
        Account_BBCD_Branch = 1,
        Account_BBCD_Branch_Customer = 2,
        Leaf = 3
    }
}
