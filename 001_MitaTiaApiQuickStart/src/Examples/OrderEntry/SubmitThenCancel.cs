/*
 * Submits one market buy of 100 of the test symbol and cancels it once it is live, with a state
 * machine driven by the OrderCache callbacks. Run starts the cache and then only waits.
 * CacheOnOnLive submits the order and moves to OrderPending. CacheOnOnOrder sends the cancel when
 * this order's record shows LIVE and ends the run on a finished status. CacheOnOnDead ends the run
 * when the connection fails. Each callback sets _event so Run rechecks _state.
 */
using System;
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using MitaTia.Api.Domain;
using MitaTia.Api.Domain.Order;
using System.Diagnostics;

namespace MitaTiaApiQuickStart.Examples.OrderEntry
{
	class SubmitThenCancel : Example
	{
		enum State
		{
			WaitingForConnect,
			OrderPending,
			CancelPending,
			OrderFinished,
			ConnectionFailed
		}

		private State _state;
		// The tag of the order this run submits; the book's other orders are only displayed.
		private string _tag;
		/// <summary>
		/// Auto-reset: a Set that arrives before Run waits is held, so a callback is not lost, but
		/// several Sets before one wait count as one.
		/// </summary>
		private readonly System.Threading.AutoResetEvent _event = new System.Threading.AutoResetEvent(false);

		public SubmitThenCancel()
			: base("OrderEntry", "submit order and then cancel it", ExampleCategory.OrderEntry, true)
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

				_state = State.WaitingForConnect;
				_cache.Start();

				// Each callback wakes this wait so the exit condition is rechecked; ten seconds
				// without a signal also ends the loop.
				while (_state != State.ConnectionFailed && _state != State.OrderFinished)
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
			// The cancel goes through the cache that raised this event.
			OrderCache _cache = sender as OrderCache;
			Trace.Assert(_cache != null);
			foreach (OrderRecord orderRecord in dataEventArgs)
			{
				DisplayOrder(orderRecord);

				// Only the submit record that carries this run's tag moves the state on from
				// OrderPending; records for other orders are only displayed.
				if (_state == State.OrderPending && orderRecord.Type == "UserSubmitOrder" && orderRecord.OrderTag == _tag)
				{
					if (orderRecord.CurrentStatus == "LIVE")
					{
						WriteLine("ORDER LIVE -- SUBMITTING CANCEL");
						// Leaving OrderPending before the cancel is sent keeps a repeated LIVE
						// update from sending a second cancel.
						_state = State.CancelPending;
						CancelBuilder cancel = new CancelBuilder(orderRecord, false);
						_cache.SubmitCancel(cancel);
					}
					else if (orderRecord.CurrentStatus == "COMPLETED" || orderRecord.CurrentStatus == "DELETED")
					{
						WriteLine("ORDER UNEXPECTEDLY FINISHED");
						_state = State.OrderFinished;
					}
				}
				else if (_state == State.CancelPending)
				{
					// In CancelPending, any record in the batch with status COMPLETED or DELETED
					// ends the run, whatever its type or tag.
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
			// The state is set before the signal so the loop in Run sees the failure when it
			// wakes.
			_state = State.ConnectionFailed;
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
			// Only the branch is given, as "TEST"; bank, customer and deposit are null.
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
