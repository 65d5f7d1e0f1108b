/*
 * Sorts a list of order submissions against the cached order book by tag, then acts on the
 * resulting groups. The constructor indexes live and non-live orders by tag. It places each
 * submission in exactly one group: matched to a live order, matched to a finished order, or
 * unmatched. Live orders that no submission claims are kept by id. DoCancel cancels matched live
 * orders and/or unclaimed live orders, and DoSubmit sends unmatched submissions and updates
 * matched live ones; both read only the groups built at construction, a snapshot of the cache at
 * that moment.
 */
using CalmeVo.Cache;
using System;
using System.Collections.Generic;

namespace CalmeVo
{
    class SubmitOrderGroups
    {
        #region private variables

        /// <summary>
        /// Kept from construction and passed to each SubmitOrder.Submit and Update call in
        /// DoSubmit.
        /// </summary>
        private MyMitaTia _rt;

        #endregion private variables

        #region public variables

        public List<string> OtherLiveOrders = new List<string>();
        /// <summary>
        /// Each tuple holds the matched order's id, the submission and the live order it matched;
        /// the id is what cancel and update use.
        /// </summary>
        public List<Tuple<string, SubmitOrder, Order>> MatchedLiveSubmits =
            new List<Tuple<string, SubmitOrder, Order>>();
        public List<Tuple<string, SubmitOrder, Order>> MatchedDeadSubmits =
            new List<Tuple<string, SubmitOrder, Order>>();
        /// <summary>
        /// Submissions whose tag found no order of either kind; only these are sent as new orders.
        /// </summary>
        public List<SubmitOrder> UnmatchedSubmits = new List<SubmitOrder>();

        #endregion public variables

        #region constructor

        public SubmitOrderGroups(List<SubmitOrder> lst, MyMitaTia rt)
        {
            _rt = rt;
            var liveOut = rt.Cache.OrderBook.Select(Order.IsLive);
            // If several live orders share a tag, the later one overwrites the earlier, so only
            // one of them can be matched or end up in OtherLiveOrders.
            var liveTags = new Dictionary<string, Order>();
            foreach (var liveOrder in liveOut)
            {
                var tag = liveOrder.Tag;
                liveTags[tag] = liveOrder;
            }

            var deadOut = rt.Cache.OrderBook.Select(ord => !Order.IsLive(ord));
            var deadTags = new Dictionary<string, Order>();
            foreach (var deadOrder in deadOut)
            {
                var tag = deadOrder.Tag;
                deadTags[tag] = deadOrder;
            }

            foreach (var submit in lst)
            {
                var tag = submit.Tag;
                Order ord;
                // Live orders are checked first, so a tag present in both maps matches the live
                // one. Removing the tag after a match stops a second submission with the same tag
                // from claiming the same order; it falls through to the dead map or to
                // UnmatchedSubmits.
                if (liveTags.TryGetValue(tag, out ord))
                {
                    MatchedLiveSubmits.Add(new Tuple<string, SubmitOrder, Order>(ord.OrderId, submit, ord));
                    liveTags.Remove(tag);
                }
                else if (deadTags.TryGetValue(tag, out ord))
                {
                    MatchedDeadSubmits.Add(new Tuple<string, SubmitOrder, Order>(ord.OrderId, submit, ord));
                    deadTags.Remove(tag);
                }
                else
                {
                    UnmatchedSubmits.Add(submit);
                }
            }
            // Live orders no submit claimed; these hold order ids read from the live map's orders.
            foreach (var liveOrder in liveTags.Values)
            {
                OtherLiveOrders.Add(liveOrder.OrderId);
            }
        }
        #endregion constructor

        #region public methods

        /// <summary>
        /// A null or empty symbol applies no symbol filter. Cancels are issued one at a time; an
        /// exception stops the loop and returns only its message, while cancels already requested
        /// stay requested.
        /// </summary>
        public bool DoCancel(string symbol, bool cancelMatched, bool cancelUnmatched, out string result)
        {
            int count = 0;
            if (!cancelMatched && !cancelUnmatched)
            {
                result = "DoCancel called with cancelMatched=false and cancelUnmatched=false";
                return false;
            }

            try
            {

                if (cancelMatched)
                {
                    foreach (var item in MatchedLiveSubmits)
                    {
                        var id = item.Item1;
                        var sub = item.Item2;
                        if (string.IsNullOrEmpty(symbol) || sub.Symbol == symbol)
                        {
                            ComFactoryUtil.OrderRtd.CancelOrder(id, "");
                            count++;
                        }
                    }
                }
                if (cancelUnmatched)
                {
                    foreach (var id in OtherLiveOrders)
                    {
                        // Unclaimed orders are kept only by id, so the symbol is read back from
                        // the order data by id before filtering.
                        var ticker = ComFactoryUtil.OrderRtd.GetOrderFieldData(id, 1003, 0);
                        if (string.IsNullOrEmpty(symbol) || ticker == symbol)
                        {
                            ComFactoryUtil.OrderRtd.CancelOrder(id, "");
                            count++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = ex.Message;
                return false;
            }
            // With count 1 this reads "Requested cancel for 1 order."; any other count, including
            // 0, puts an s on both words.
            result = $"Requested cancel{(count == 1 ? "" : "s")} for {count} order{(count == 1 ? "" : "s")}.";
            return true;
        }

        /// <summary>
        /// The first failing submit or update throws, ends the whole call and returns only that
        /// error; orders handled before it have already been sent.
        /// </summary>
        public bool DoSubmit(string pwd, bool submitNew, bool updateExisting, out string result)
        {
            var rt = _rt;

            int n_new = 0;
            int n_old = 0;

            if (!submitNew && !updateExisting)
            {
                result = "DoSubmit called with submitNew=false and upateExisting=false";
                return false;
            }


            try
            {
                if (submitNew)
                {
                    foreach (var submit in UnmatchedSubmits)
                    {
                        // Submissions with Active equal to 0 are skipped and not counted.
                        if (submit.Active == 0) continue;
                        if (!submit.Submit(rt, pwd))
                        {
                            throw new Exception($"Error submitting {submit.BuyOrSell} {submit.Symbol}: {submit.Error}");
                        }
                        n_new++;
                    }
                }


                if (updateExisting)
                {
                    foreach (var item in MatchedLiveSubmits)
                    {
                        var submit = item.Item2;
                        var order = item.Item3;
                        // Runs before the Active check, so even a skipped submission whose side or
                        // symbol changed aborts the update pass.
                        ConfirmCanChange(submit, order);
                        if (submit.Active == 0) continue;
                        if (!submit.Update(rt, pwd, item.Item1))
                        {
                            throw new Exception($"Error updating {submit.BuyOrSell} {submit.Symbol}: {submit.Error}");
                        }
                        n_old++;
                    }
                }
            }
            catch (Exception ex)
            {
                result = ex.Message;
                return false;
            }


            var sb = new System.Text.StringBuilder();
            if (submitNew)
            {
                sb.AppendFormat("Submitted {0} new order{1}.  ", n_new, (n_new == 1 ? "" : "s"));
                // Finished orders matched by tag are never resubmitted; they are only reported
                // here.
                if (MatchedDeadSubmits.Count > 0)
                {
                    sb.AppendFormat("{0} completed order{1} unchanged.  ", MatchedDeadSubmits.Count, (MatchedDeadSubmits.Count > 1 ? "s" : ""));
                }

            }
            else
            {
                sb.AppendFormat("{0} new order{1} ignored.  ", UnmatchedSubmits.Count, (UnmatchedSubmits.Count == 1 ? "" : "s"));
            }
            if (updateExisting)
            {
                sb.AppendFormat("Updated {0} existing order{1}.  ", n_old, (n_old == 1 ? "" : "s"));
            }
            else
            {
                sb.AppendFormat("{0} existing order{1} unchanged.  ", MatchedLiveSubmits.Count, (MatchedLiveSubmits.Count == 1 ? "" : "s"));
            }

            result = sb.ToString();
            return true;
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// A live order may be updated only with the same side and symbol; either mismatch throws,
        /// and DoSubmit returns that message as its result.
        /// </summary>
        private void ConfirmCanChange(SubmitOrder sub, Order ord)
        {
            if (ord.BuyOrSell != sub.BuyOrSell)
            {
                throw new Exception($"Cannot change side for {ord.Tag}");
            }
            if (ord.Symbol != sub.Symbol)
            {
                throw new Exception($"Cannot change symbol for {ord.Tag}");
            }
        }
        #endregion private methods

    }
}
