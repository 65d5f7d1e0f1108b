/*
 * Feed table that passes fixed service and topic strings to its base and re-raises each incoming
 * data block as an OnPosition event of PositionRecord rows. TqlForPositions supplies the query
 * that PositionCache subscribes with.
 */
using System;
using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.Position
{
    public class PositionTable : MimedorTable
    {
        public event EventHandler<DataEventArgs<PositionRecord>> OnPosition;

        public PositionTable( ToolkitApp app, string machine = null ) : base( app, "ACCOUNT_GATEWAY", "ORDER", machine ) { }

        public string TqlForPositions()
        {
            return "POSITION;*;";
        }

        protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData )
        {
            OnPosition.Raise(this, new DataEventArgs<PositionRecord>(block, isRequestData, item));
        }

    }
}
