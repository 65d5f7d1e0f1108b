/*
 * Order table over the ACCOUNT_GATEWAY ORDER source. It logs request-data callbacks, raises no
 * data events, and builds TQL order queries.
 */
using System.Text;

using MitaTia.Api.Communication;
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using MitaTia.Api.Domain;

namespace ApiProxy.Rtd
{
    //--------------------------------------------------------------------------------
    /// <summary>
    /// custom table to avoid filtering out orders by the proxy for the RTD
    /// </summary>
    class MyOrderTable : MimedorTable
    {
        public MyOrderTable(ToolkitApp app, string machine = null)
            : base(app, "ACCOUNT_GATEWAY", "ORDER", machine)
        {
        }

        public override void _query_OnRequestData(object sender, DataEventArgs e)
        {
            Log.Info("RTD OrderTable got request data");
            base._query_OnRequestData(sender, e);
        }

        /// <summary>
        /// The empty body means no data event is raised from this table.
        /// </summary>
        override protected void RaiseOnData(string item, IDataBlock block, bool isRequestData)
        {
        }

        public string TqlForOrders(bool justSubmits=false, bool justLiveOrPending=false)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("ORDERS;*;");
            if (justSubmits)
                sb.AppendFormat("20200={{'UserSubmitOrder','UserSubmitStagedOrder','UserSubmitCompoundOrder','ExchangeTradeOrder'}}");
            // A comma is added only when both filters are present, so the result is "ORDERS;*;"
            // plus one filter, both filters, or neither, and then the 20481=64 term. For example,
            // (false, true) gives "ORDERS;*;20683={'LIVE','PENDING', 'COMPLETED'},20481=64". In
            // AppendFormat, doubled braces produce single ones.
            if (justSubmits & justLiveOrPending)
                sb.AppendFormat(",");
            if (justLiveOrPending)
                sb.AppendFormat("20683={{'LIVE','PENDING', 'COMPLETED'}}");

            // include lots more options in TQL results (even options w/o request TQL doesn't know about)
            sb.AppendFormat((justSubmits || justLiveOrPending) ? ",20481=64" : "20481=64");

            return sb.ToString();
        }
    }
}
