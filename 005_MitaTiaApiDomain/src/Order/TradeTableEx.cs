using System;
using System.Collections.Generic;
using System.Text;
using MitaTia.Api.Application;
using MitaTia.Api.Communication;
using MitaTia.Api.Data;
using MitaTia.Api.Domain.XPerms;
using MitaTia.Api.Domain.Position;
using MitaTia.Api.Domain.Deposit;

namespace MitaTia.Api.Domain.Order
{
	/// <summary>
	/// Table that reads statically tagged Order results.
	/// </summary>
	public class TradeTableEx : MimedorTable
	{
		#region Fields
		/// <summary>
		/// Pages received for each item key are held here until the page marked as last arrives.
		/// The entry is then removed.
		/// </summary>
		protected internal Dictionary<string, List<DataEventArgs>> _mapItemDataEventArgsList;
		#endregion // Fields

		#region Events

		/// <summary>
		/// Raised when XPERMS.ACCOUNTS data is received.
		/// </summary>
		public event EventHandler<DataEventArgs<XPermsAccountsRecord>> OnXPermsAccountsData;

		/// <summary>
		/// Raised when ORDER data is received.
		/// </summary>
		public event EventHandler<DataEventArgs<OrderRecord>> OnOrderData;

		/// <summary>
		/// Raised when POSITION data is received.
		/// </summary>
		public event EventHandler<DataEventArgs<PositionRecord>> OnPositionData;

		/// <summary>
		/// Raised when DEPOSIT data is received.
		/// </summary>
		public event EventHandler<DataEventArgs<DepositRecord>> OnDepositData;

		#endregion // Events

		#region Ca/tors

		/// <summary>
		/// Initializes a new instance of the <see cref="TradeTableEx"/> class.
		/// </summary>
		public TradeTableEx(ToolkitApp app, string machine = null) : base(app, "ACCOUNT_GATEWAY", "ORDER", machine)
		{
			_mapItemDataEventArgsList = new Dictionary<string, List<DataEventArgs>>();
		}

		#endregion // Ca/tors

		#region Methods

		/// <summary>
		/// Generated TQL string that retrieves all users with account permissions on the GLX2 server.
		/// </summary>
		/// <returns>The generated TQL string.</returns>
		public string TqlForXPermsAccounts()
		{
			return "ACCOUNT;*;";
		}

		/// <summary>
		/// Returns the TQL string to two use to acquire order records for a specific user.
		/// This function uses the tag that specifies the technician that built the outgoing message.
		/// </summary>
		/// <param name="justSubmits">true if you only want Send Order events</param>
		/// <param name="justLiveOrPending">true if you also want to check status of orders</param>
		/// <returns>The generated TQL string.</returns>
		public string TqlForOrders(bool justSubmits = false, bool justLiveOrPending = false)
		{
			StringBuilder tql = new StringBuilder();
			tql.AppendFormat("ORDERS;*;");

			if (justSubmits)
			{
				// Doubled braces are format escapes that produce single braces. With both flags
				// set the result is
				// "ORDERS;*;20200={'UserSubmitOrder',...},20683={'LIVE','PENDING'}".
				tql.AppendFormat("20200={{'UserSubmitOrder','UserSubmitStagedOrder','UserSubmitCompoundOrder','ForeignExecution'}}");
			}
			// A comma is added only when both filters are present, so a single filter never starts
			// or ends with a comma.
			if (justSubmits && justLiveOrPending)
			{
				tql.AppendFormat(",");
			}
			if (justLiveOrPending)
			{
				tql.AppendFormat("20683={{'LIVE','PENDING'}}");
			}

			return tql.ToString();
		}
		
		/// <summary>
		/// Generated TQL string that retrieves all positions on the GLX2 server.
		/// </summary>
		/// <returns>The generated TQL string.</returns>
		public string TqlForPositions()
		{
            return "POSITION;*;";
		}
		
		/// <summary>
		/// Generated TQL string that retrieves all deposits on the GLX2 server.
		/// </summary>
		/// <returns>The generated TQL string.</returns>
		public string TqlForDeposits()
		{
			return "DEPOSIT;*;";
		}

		#endregion // Methods
		#region Events

		/// <summary>
		/// Raised when error occurred.
		/// </summary>
		public event EventHandler<Exception> OnError_TradeTableEx;

		#endregion // Events

		#region Event Handlers

		public override void OnExceptionOccurred(Exception e)
		{
			OnError_TradeTableExEvent(e);
		}

		protected virtual void OnError_TradeTableExEvent(Exception e)
		{
			if (OnError_TradeTableEx != null) OnError_TradeTableEx(this, e);
		}

		#endregion // Event Handlers

		/// <summary>
		/// GW flow control uses EXPENDED at end of the response (which does not happen for iT other than MARKETS).
		/// Continue respecting request flow but do not advise on duplicate suffixed instance.
		/// </summary>
		public override void _query_OnRequestData(object sender, DataEventArgs e)
		{
			e.Data.GetDataAsBlock();
			try
			{
				
				// While Live, pages are buffered for each item and raised together. While
				// Connecting, each page goes to the startup queue. In any other state the data is
				// dropped.
				if (_state == State.Live)
				{

					//Find the Mapped List to Item_Mapped_Key if item is not in mapper then create one
					if (_mapItemDataEventArgsList.ContainsKey(e.Item))
					{
						List<DataEventArgs> _localDataEventargslist = _mapItemDataEventArgsList[e.Item];
						if (_localDataEventargslist != null)
						{
							_localDataEventargslist.Add(e);
							_mapItemDataEventArgsList[e.Item] = _localDataEventargslist;
						}
					}
					else
					{
						List<DataEventArgs> _localDataEventargslist = new List<DataEventArgs>();
						_localDataEventargslist.Add(e);
						_mapItemDataEventArgsList[e.Item] = _localDataEventargslist;
					}

					//Once the last page has arrived, raise all collected pages as a single DataBlock
					if (!e.NotLastPage)
					{
						// Example: pages of 100, 100 and 40 rows are raised as one block of 240
						// rows, marked as request data.
						var RowList = new List<Row>();
						foreach (DataEventArgs eachDataEventArgs in _mapItemDataEventArgsList[e.Item])
						{
							foreach (Row rowEach in eachDataEventArgs.Data.GetDataAsBlock())
								RowList.Add(rowEach);

						}
						DataBlock _singleDatablock = new DataBlock(RowList.ToArray());
						RaiseOnData(e.Item, _singleDatablock, true);

						//Finally remove the entry of item all the pages related have returned.
						_mapItemDataEventArgsList.Remove(e.Item);
					}
				}
				else if (_state == State.Connecting)
				{
					// The pending removal and the startup check run under the same lock so the
					// check sees a consistent pending set.
					lock (_reqPending)
					{
						_reqPending.Remove(e.Item);

						QueueData(e, true);
						// May advise first at this moment without putting to queued hash to proceed with normal start up.
						checkStartupResults(false);
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions go to OnError_TradeTableEx and are not passed back to the query.
				OnExceptionOccurred(ex);
			}
		}

		/// <summary>
		/// Raises either <see cref="OnOrderData"/>, <see cref="OnXPermsAccountsData"/>,
		/// <see cref="OnPositionData"/> or <see cref="OnDepositData"/> depending upon what data is specified in the item.
		/// </summary>
		/// <param name="item">The data item identifier.</param>
		/// <param name="block">The data received.</param>
		/// <param name="isRequestData">Indicates if the data is a request or an advise.</param>
		protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
		{
			if (string.IsNullOrEmpty(item))
				return;

			// Only the text before the first ';' chooses the event, so "ORDERS;*;20683=..." raises
			// OnOrderData. An unknown table name raises nothing.
			string[] args = item.Split(';');

			switch (args[0])
			{
				case "ACCOUNT":
					OnXPermsAccountsData.Raise(this, new DataEventArgs<XPermsAccountsRecord>(block, isRequestData, item));
					break;

				case "POSITION":
					OnPositionData.Raise(this, new DataEventArgs<PositionRecord>(block, isRequestData, item));
					break;
				
				case "DEPOSIT":
					OnDepositData.Raise(this, new DataEventArgs<DepositRecord>(block, isRequestData, item));
					break;
				case "ORDERS":
					OnOrderData.Raise(this, new DataEventArgs<OrderRecord>(block, isRequestData, item));
					break;
			}
		}

		/// <summary>
		/// Sets a tql to get or advise data for.
		/// </summary>
		/// <param name="tql">Tql to be set</param>
		/// <param name="request">Intial data request.</param>
		/// <param name="advise">Data advise.</param>
		/// <param name="wantOnConnect">When set to <c>true</c> this item will be wanted when the table connects.</param>
		/// <param name="wantNow">When set to <c>true</c> this item will be wanted imeadiately.</param>
		public override void WantData(string tql, bool request, bool advise, bool wantOnConnect, bool wantNow)
		{
			if (tql == null)
				throw new ArgumentNullException();

			// wantNow is rejected unless the table is already Live. wantOnConnect alone is allowed
			// in any state.
			if (_state != MimedorTable.State.Live)
				if (wantNow) throw new MitaTia.Api.Exceptions.ToolkitException("You may only set wantNow=true when the table is already connected.");
			
			DataItem i = new DataItem(tql, request, advise);

			// Only items added here are wanted again when the table connects. A wantNow-only item
			// is sent just once.
			if (wantOnConnect)
				_items.Add(i);

			if (_state == MimedorTable.State.Live && wantNow)
			{
				// Advise is issued before request for the same item.
				if (i.Advise && _query != null)
					_query.Advise(i.Item);
				if (i.Request && _query != null)
					_query.Request(i.Item);
			}
		}
	}
}
