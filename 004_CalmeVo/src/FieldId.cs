/*
 * Defines three enums: button kinds, numeric field identifiers, and groups that match the prefixes
 * of those identifier names.
 */
namespace CalmeVo
{
    using System;

    internal enum ButtonType
    {
        Send,
        Cancel,
        Refresh
    }

    /// <summary>
    /// Numbers repeat across prefixes and sometimes within one (PosSymbol, OrdSymbol and SubSymbol
    /// are all 1003; PosAvgPrc and OrdAvgPrice share 0x1fab). A FieldId value alone therefore
    /// cannot tell which member was meant, ToString may return any of the sharing names, and a
    /// switch cannot list two of them as separate cases.
    /// </summary>
    public enum FieldId
    {
        /// <summary>
        /// Unknown, Ignore and Index take implicit values 0, 1 and 2, which no explicit member
        /// below reuses.
        /// </summary>
        Unknown,
        Ignore,
        Index,
        PosSymbol = 1003,
        PosPos = 20797,
        PosAvgPrc = 0x1fab,
        PosUpdTime = 5,
        PosAccount = 8,
        OrdSymbol = 1003,
        OrdId = 20404,
        OrdTag = 20692,
        OrdStatus = 20683,
        OrdVolumeTraded = 20682,
        OrdUpdateTime = 4,
        OrdAvgPrice = 0x1fab,
        OrdVolume = 20401,
        OrdPrice = 20403,
        OrdType = 20200,
        OrdSide = 20677,
        OrdLeaves = 20695,
        OrdRoute = 20681,
        OrdExecBroker = 23166,
        OrdReason = 20684,
        OrdDetails = 23069,
        OrdPriceType = 20680,
        OrdStopPrice = 23052,
        OrdTimeInForce = 20678,
        OrdAccount = 8,
        SubSymbol = 1003,
        SubActive = 3,
        SubSide = 20677,
        SubQty = 20401,
        SubPrice = 20403,
        SubPriceType = 20680,
        SubStopPrice = 23052,
        SubTimeInForce = 20678,
        SubAccount = 7,
        SubRoute = 20681,
        SubShowSize = 23100,
        SubVolumeType = 20679,
        SubDefaults = 6,
        SubTag = 20692,
        MlAlgStrategy = 23321,
        MlAlgStartTime = 20697,
        MlAlgEndTime = 20678,
        MlAlgMaxPost = 23345,
        MlAlgAggression = 23383,
        MlAlgAgencyOnly = 23392,
        BalAccount = 7,
        BalBalance = 23066,
        LqLast = 1006,
        LqClose = 1021,
        LqNetChange = 1011
    }

    /// <summary>
    /// Apart from Ignore, each member mirrors a FieldId name prefix; the Lq fields have no group
    /// here.
    /// </summary>
    public enum FieldIdGroup
    {
        Ignore,
        Pos,
        Ord,
        Sub,
        MlAlg,
        Bal
    }
}
