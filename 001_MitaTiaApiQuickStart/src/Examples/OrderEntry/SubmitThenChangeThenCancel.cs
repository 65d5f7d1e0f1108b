/*
 * Submits one market buy of 100 of the test symbol, halves its volume once it is live, then
 * cancels it, with the OrderCache callbacks driving a state machine. CacheOnOnLive submits the
 * order and moves to OrderPending. CacheOnOnOrder sends the change when this order's record shows
 * LIVE, and sends the cancel once the change record reports COMPLETED or DELETED. In CancelPending
 * it ends the run on a finished status. CacheOnOnDead ends the run on a failed connection. Each
 * callback sets _event so Run's ten-second wait rechecks _state.
 */
using System;
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Order;
using System.Diagnostics;

namespace MitaTiaApiQuickStart.Examples.OrderEntry
{
	class SubmitThenChangeThenCancel : Example
	{
		enum State
		{
			ConnectionPending,
			OrderPending,
			ChangePending,
			CancelPending,
			OrderFinished,
			ConnectionDead
		}

		private State _state;
		// The tag of the order this run submits; the book's other orders are only displayed.
		private string _tag;
		/// <summary>
		/// Auto-reset: a signal set before Run waits is held, so a callback that fires early is not
		/// lost.
		/// </summary>
		private readonly System.Threading.AutoResetEvent _event = new System.Threading.AutoResetEvent(false);

		public SubmitThenChangeThenCancel()
			: base("OrderEntry", "submit order and then change it and then cancel it", ExampleCategory.OrderEntry, true)
		{
			_usesRoute = true;
			_testSymbolsOnly = true;
		}

		protected override void Run(ToolkitApp app)
		{
			using (OrderCache _cache = new OrderCache(app))
			{
				_cache.OnLive += CacheOnOnLive;
				_cache.OnDead += CacheOnOnDead;
				_cache.OnOrder += CacheOnOnOrder;

				_state = State.ConnectionPending;
				_cache.Start();

				// Ends on OrderFinished or ConnectionDead, or after ten seconds with no signal.
				while (_state != State.ConnectionDead && _state != State.OrderFinished)
				{
					if (!WaitAny(10000, _event))
					{
						WriteLine("TIMED OUT WAITING FOR RESPONSE");
						break;
					}
				}
			}
			WriteLine("DONE");
		}

		//---------------------------------------------------------------------------------------
		/// <summary>
		/// called when orders are updated - we keep our state machine going
		/// </summary>
		//---------------------------------------------------------------------------------------

		private void CacheOnOnOrder(object sender, DataEventArgs<OrderRecord> dataEventArgs)
		{
			OrderCache _cache = sender as OrderCache;
			Trace.Assert(_cache != null);
			foreach (OrderRecord orderRecord in dataEventArgs)
			{
				DisplayOrder(orderRecord);

				// The change branch is tested first and matches any UserSubmitChange record, with
				// no tag check.
				if (_state == State.ChangePending && orderRecord.Type == "UserSubmitChange")
				{
					if (orderRecord.CurrentStatus == "COMPLETED")
					{
						WriteLine("CHANGE COMPLETED -- SUBMITTING CANCEL");
						_state = State.CancelPending;
						// The cancel is built from the change record, and it is sent whether the
						// change COMPLETED or was DELETED.
						CancelBuilder cancel = new CancelBuilder(orderRecord, false);
						_cache.SubmitCancel(cancel);
					}
					else if (orderRecord.CurrentStatus == "DELETED")
					{
						WriteLine("CHANGE FAILED -- SUBMITTING CANCEL ANYWAY");
						_state = State.CancelPending;
						CancelBuilder cancel = new CancelBuilder(orderRecord, false);
						_cache.SubmitCancel(cancel);
					}
				}
				else if (_state == State.OrderPending && orderRecord.Type == "UserSubmitOrder" && orderRecord.OrderTag == _tag)
				{
					if (orderRecord.CurrentStatus == "LIVE")
					{
						WriteLine("ORDER LIVE -- SUBMITTING CHANGE");
						// ChangePending is set before the change goes out, so a repeated LIVE
						// record does not send a second change.
						_state = State.ChangePending;
						// The change starts from the live record and alters only the volume. For
						// example 100 becomes 50, and an odd 101 is cut to 50 by the int cast.
						ChangeBuilder change = new ChangeBuilder(_cache, orderRecord);
						change.SetVolume((int)(orderRecord.Volume.Value / 2));
						_cache.SubmitChange(change);
					}
					else if (orderRecord.CurrentStatus == "COMPLETED" || orderRecord.CurrentStatus == "DELETED")
					{
						WriteLine("ORDER UNEXPECTEDLY FINISHED");
						_state = State.OrderFinished;
					}
				}
				else if (_state == State.CancelPending)
				{
					// In CancelPending, any record with status COMPLETED or DELETED ends the run.
					if (orderRecord.CurrentStatus == "COMPLETED" || orderRecord.CurrentStatus == "DELETED")
					{
						_state = State.OrderFinished;
					}
				}
				// Fills and kills are printed in any state.
				if (orderRecord.Type == "ExchangeTradeOrder")
				{
					WriteLine("GOT FILL FOR {0} {1} AT {2}", orderRecord.Buyorsell, orderRecord.Volume, orderRecord.Price);
				}

				if (orderRecord.Type == "ExchangeKillOrder")
				{
					WriteLine("GOT KILL");
				}
			}
			_event.Set();
		}

		//---------------------------------------------------------------------------------------
		/// <summary>
		/// called when order cache cannot connect to mitatia server
		/// </summary>
		//---------------------------------------------------------------------------------------

		private void CacheOnOnDead(object sender, EventArgs eventArgs)
		{
			WriteLine("CONNECTION FAILED");
			// The state is set before the signal so the loop in Run stops when it wakes.
			_state = State.ConnectionDead;
			_event.Set();
		}

		//---------------------------------------------------------------------------------------
		/// <summary>
		/// called when order cache indicates it can go
		/// </summary>
		//---------------------------------------------------------------------------------------

		private void CacheOnOnLive(object sender, EventArgs eventArgs)
		{
			OrderCache _cache = sender as OrderCache;
			Trace.Assert(_cache != null);
			WriteLine("SUBMITTING ORDER");
			OrderBuilder _builder = new OrderBuilder(_cache);
			// Only the branch is set, to "TEST"; the other account parts are null.
			_builder.SetAccount(null, "TEST", null, null);
			_builder.SetBuySell(OrderBuilder.BuySell.BUY);
			_builder.SetExpiration(OrderBuilder.Expiration.DAY);
			_builder.SetRoute(Route);
			_builder.SetSymbol(_symbol, "NYS", OrderBuilder.SecurityType.STOCK);
			_builder.SetVolume(100);
			_builder.SetPriceMarket();
			// The good-from time is 60 minutes after the current local time.
			_builder.SetGoodFrom(System.DateTime.Now.AddMinutes(60.0));
			// The tag is read before submitting so CacheOnOnOrder can match this order's first
			// update.
			_tag = _builder.OrderTag;
			_cache.SubmitOrder(_builder);
			_state = State.OrderPending;
			_event.Set();
		}
	}
}
