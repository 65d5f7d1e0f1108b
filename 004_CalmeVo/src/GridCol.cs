/*
 * Describes grid columns as records of field id, header text, group and an RTD flag, and builds
 * the ordered column list for a set of field groups. GetColumns walks the requested groups in
 * array order and appends a fixed column set for each one. The list order therefore follows the
 * array, and a group listed twice yields its columns twice. When isById is true, an Index column
 * leads the list and the Pos symbol column becomes RTD.
 */
using System.Collections.Generic;

namespace CalmeVo
{
    class GridCol
    {
        public FieldId Id { get; private set; }
        public string Symbol { get; private set; }
        public FieldIdGroup Group { get; private set; }
        /// <summary>
        /// Set only in the constructor, where it defaults to true, so a column is non-RTD only when
        /// its creator passes false.
        /// </summary>
        public bool IsRtd { get; private set; }

        public GridCol(FieldId id, string symbol, FieldIdGroup group, bool isRtd = true)
        {
            Id = id;
            Symbol = symbol;
            Group = @group;
            IsRtd = isRtd;
        }

        /// <summary>
        /// Example: groups {Bal} with isById true gives three columns: Index, Account (both
        /// non-RTD) and Available Excess (RTD); an empty array with isById false gives an empty
        /// list.
        /// </summary>
        internal static List<GridCol> GetColumns(FieldIdGroup[] groups, bool isById)
        {
            var columns = new List<GridCol>();

            // The Index column uses group Ignore and is never RTD, and it precedes every group
            // column.
            if(isById)
                columns.Add(new GridCol(FieldId.Index, "Index", FieldIdGroup.Ignore, false));

            foreach (var groupId in groups)
            {
                // A group with no case here, such as Ignore, adds nothing, because there is no
                // default branch.
                switch (groupId)
                {
                    case FieldIdGroup.Pos:
                        // This column's RTD flag mirrors isById, so Symbol is RTD only when
                        // listing by id; Account below is the other non-RTD Pos column.
                        columns.Add(new GridCol(FieldId.PosSymbol, "Symbol", groupId, isById));
                        columns.Add(new GridCol(FieldId.PosPos, "Net Position", groupId));
                        columns.Add(new GridCol(FieldId.PosAvgPrc, "Average Price", groupId));
                        columns.Add(new GridCol(FieldId.LqLast, "Last", groupId));
                        columns.Add(new GridCol(FieldId.LqClose, "Close", groupId));
                        columns.Add(new GridCol(FieldId.LqNetChange, "Net Change", groupId));
                        columns.Add(new GridCol(FieldId.PosUpdTime, "Update Time", groupId));
                        columns.Add(new GridCol(FieldId.PosAccount, "Account", groupId, false));
                        break;
                    case FieldIdGroup.Ord:
                        columns.Add(new GridCol(FieldId.OrdId, "ID", groupId));
                        columns.Add(new GridCol(FieldId.OrdTag, "Tag", groupId));
                        columns.Add(new GridCol(FieldId.OrdSide, "Side", groupId));
                        columns.Add(new GridCol(FieldId.OrdVolume, "Quantity Placed", groupId));
                        columns.Add(new GridCol(FieldId.OrdVolumeTraded, "Executed Quantity", groupId));
                        columns.Add(new GridCol(FieldId.OrdLeaves, "Leaves Quantity", groupId));
                        // Ord reuses the PosSymbol, PosAvgPrc and PosAccount field ids, so the
                        // same id can appear in several groups; only Group tells those columns
                        // apart.
                        columns.Add(new GridCol(FieldId.PosSymbol, "Symbol", groupId));
                        columns.Add(new GridCol(FieldId.OrdPriceType, "Price Type", groupId));
                        columns.Add(new GridCol(FieldId.OrdPrice, "Price", groupId));
                        columns.Add(new GridCol(FieldId.OrdStopPrice, "Stop Price", groupId));
                        columns.Add(new GridCol(FieldId.PosAvgPrc, "Average Price", groupId));
                        columns.Add(new GridCol(FieldId.OrdTimeInForce, "Time In Force", groupId));
                        columns.Add(new GridCol(FieldId.OrdRoute, "Route", groupId));
                        columns.Add(new GridCol(FieldId.OrdUpdateTime, "Update Time", groupId));
                        columns.Add(new GridCol(FieldId.OrdStatus, "Status", groupId));
                        columns.Add(new GridCol(FieldId.OrdReason, "Reason", groupId));
                        columns.Add(new GridCol(FieldId.OrdType, "Type", groupId));
                        columns.Add(new GridCol(FieldId.PosAccount, "Account", groupId));
                        break;
                    case FieldIdGroup.Sub:
                        // Every Sub column passes false, so this group contributes no RTD columns
                        // at all.
                        columns.Add(new GridCol(FieldId.OrdTag, "Tag", groupId, false));
                        columns.Add(new GridCol(FieldId.SubActive, "Active", groupId, false));
                        columns.Add(new GridCol(FieldId.OrdSide, "Side", groupId, false));
                        columns.Add(new GridCol(FieldId.OrdVolume, "Quantity", groupId, false));
                        columns.Add(new GridCol(FieldId.PosSymbol, "Symbol", groupId, false));
                        columns.Add(new GridCol(FieldId.OrdPriceType, "Price Type", groupId, false));
                        columns.Add(new GridCol(FieldId.OrdPrice, "Price", groupId, false));
                        columns.Add(new GridCol(FieldId.OrdStopPrice, "Stop Price", groupId, false));
                        columns.Add(new GridCol(FieldId.OrdTimeInForce, "Time In Force", groupId, false));
                        columns.Add(new GridCol(FieldId.OrdRoute, "Route", groupId, false));
                        columns.Add(new GridCol(FieldId.SubAccount, "Account", groupId, false));
                        break;
                    case FieldIdGroup.MlAlg:
                        columns.Add(new GridCol(FieldId.MlAlgStrategy, "Strategy", groupId));
                        columns.Add(new GridCol(FieldId.MlAlgStartTime, "StartTime", groupId));
                        // The EndTime header is backed by OrdTimeInForce, the same field id the
                        // Ord and Sub groups show as Time In Force.
                        columns.Add(new GridCol(FieldId.OrdTimeInForce, "EndTime", groupId));
                        columns.Add(new GridCol(FieldId.MlAlgMaxPost, "MaxPost", groupId));
                        columns.Add(new GridCol(FieldId.MlAlgAggression, "Aggression", groupId));
                        columns.Add(new GridCol(FieldId.MlAlgAgencyOnly, "AgencyOnly", groupId));
                        break;
                    case FieldIdGroup.Bal:
                        // The account column is non-RTD and reuses SubAccount, while the balance
                        // column keeps the default RTD flag.
                        columns.Add(new GridCol(FieldId.SubAccount, "Account", groupId, false));
                        columns.Add(new GridCol(FieldId.BalBalance, "Available Excess", groupId));
                        break;
                }
            }

            return columns;
        }
    }
}
