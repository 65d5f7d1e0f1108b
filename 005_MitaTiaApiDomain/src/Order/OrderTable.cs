/*
 * Order table that passes ACCOUNT_GATEWAY and ORDER to its base table and hands received rows to
 * subscribers through the OnOrder event as OrderRecord data. TqlForOrders builds query text.
 * WantData registers that query and, when the table is already live, advises or requests it at
 * once. Request replies arriving while live are buffered page by page and raised as one block
 * after the last page. Replies during connection are queued and struck from the pending startup
 * requests instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MitaTia.Api.Application;
using MitaTia.Api.Communication;
using MitaTia.Api.Data;
using MitaTia.Api.Exceptions;

namespace MitaTia.Api.Domain.Order
{
    /// <summary>
    /// This is a MimedorTable implementation that parses order information as OrderRecords.
    /// </summary>
    public class OrderTable : MimedorTable
    {
        public event EventHandler<DataEventArgs<OrderRecord>> OnOrder;
        /// <summary>
        /// Holds the pages of a request reply until its last page arrives, and is cleared after
        /// each combined block is raised.
        /// </summary>
        protected internal List<DataEventArgs> _dataEventArgsList;

        public OrderTable(ToolkitApp app, string machine = null)
            : base(app, "ACCOUNT_GATEWAY", "ORDER", machine)
        {
            _dataEventArgsList = new List<DataEventArgs>();
        }

        public string TqlForOrders(bool justSubmits = false, bool justLiveOrPending = false)
        {
            StringBuilder tql = new StringBuilder();
            // Every query starts with ORDERS;*; and with both flags false that is the whole query.
            tql.AppendFormat(string.Format("ORDERS;*;"));

            if (justSubmits)
            {
                // The braces are doubled because AppendFormat treats single braces as
                // placeholders; the emitted text has single braces.
                tql.AppendFormat(@"20200={{'UserSubmitOrder','UserSubmitStagedOrder','UserSubmitCompoundOrder','ForeignExecution'}}");
            }

            // A comma appears only when both filters are present, e.g. both true gives the type
            // filter, a comma, then the status filter.
            if (justSubmits && justLiveOrPending)
                tql.AppendFormat(@",");

            if (justLiveOrPending)
            {
                tql.AppendFormat(@"20683={{'LIVE','PENDING'}}");
            }
            return tql.ToString();

        }


        public override void _query_OnRequestData(object sender, DataEventArgs e)
        {
            var data = e.Data.GetDataAsBlock();

            // Replies that arrive in any state other than Live or Connecting are ignored.
            if (_state == State.Live)
            {
                /* If its a paged message, keep accumulating them. If not, build a datablock and send it off. */
                if (e.NotLastPage == true)
                {
                    _dataEventArgsList.Add(e);
                }
                else
                {
                    // The last page is added too, then the rows of all buffered pages are joined
                    // in arrival order. For example, pages of 100, 100 and 37 rows give one block
                    // of 237.
                    _dataEventArgsList.Add(e);
                    // Create the new list of rows.
                    List<MitaTia.Api.Data.Row> newData = new List<MitaTia.Api.Data.Row>();
                    foreach (DataEventArgs dea in _dataEventArgsList)
                    {
                        foreach (MitaTia.Api.Data.Row row in dea.Data.GetDataAsBlock())
                            newData.Add(row);
                    }

                    IDataBlock block = new DataBlock(newData.ToArray()); // Create the data block.

                    // Raise the OnOrder event with the new datablock to send it off.
                    RaiseOnData(e.Item, block, isRequestData: true);
                    // Clearing after the raise makes the next reply start with an empty buffer.
                    _dataEventArgsList.Clear();
                }
            }
            else if (_state == State.Connecting)
            {
                // While connecting, the reply is not raised. Under the lock on _reqPending the
                // item is removed from the pending set, the reply is queued, and
                // checkStartupResults(false) runs.
                lock (_reqPending)
                {
                    _reqPending.Remove(e.Item);
                    QueueData(e, isRequestData: true);
                    checkStartupResults(false);
                }
            }
        }

        protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
        {
            // Every block, from a request or an advise, reaches subscribers as a
            // DataEventArgs<OrderRecord> carrying the item and the request flag.
            OnOrder.Raise(this, new DataEventArgs<OrderRecord>(block, isRequestData, item));
        }

        public override void WantData(string tql, bool request, bool advise, bool wantOnConnect, bool wantNow)
        {
            // Both checks run before anything is registered, so a call that throws leaves _items
            // unchanged.
            if (tql == null)
            {
                throw new ArgumentNullException();
            }

            if (_state != State.Live && wantNow)
            {
                throw new ToolkitException("You may only set wantNow=true when the table is already connected.");
            }

            DataItem item = new DataItem(tql, request, advise);
            // Only wantOnConnect adds the item to _items. With wantOnConnect and wantNow both
            // false, the call does nothing.
            if (wantOnConnect)
            {
                _items.Add(item);
            }

            if (_state == State.Live)
            {
                if (wantNow)
                {
                    // Advise is set up before the request, each only if the item asks for it and a
                    // query exists; both use the binary format.
                    if (item.Advise && _query != null)
                    {
                        _query.Advise(item.Item, DataFormat.Binary);
                    }
                    if (item.Request && _query != null)
                    {
                        _query.Request(item.Item, DataFormat.Binary, true);
                    }
                }
            }
        }

    }
}
