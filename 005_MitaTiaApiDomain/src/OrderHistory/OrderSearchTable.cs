/*
 * Requests order search results from the TA_SRV service and raises each received block as
 * OrderSearchRecord data. The table is request-only, since WantData rejects advise, and
 * TqlForOrderSearch builds the query string.
 */
using System;
using MitaTia.Api.Application;
using MitaTia.Api.Communication;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.OrderHistory
{
	public class OrderSearchTable : MimedorTable
	{
		#region Events

		/// <summary>
		/// Raised when data is received from the ORDERSEARCH table.
		/// </summary>
		public event EventHandler<DataEventArgs<OrderSearchRecord>> OnOrderSearch;

		#endregion // Events

		public OrderSearchTable(ToolkitApp app) : base(app, "TA_SRV", "LIVEQUOTE")
		{
		}

		protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
		{
			// Every block goes to OnOrderSearch whatever its item.
			OnOrderSearch.Raise(this, new DataEventArgs<OrderSearchRecord>(block, isRequestData, item));
		}
	
		public override void WantData(string tql, bool request, bool advise, bool wantOnConnect, bool wantNow)
		{
			if (advise)
				throw new ArgumentException("Cannot advise on OrderSearch table, only requests are supported");

			// Advise is passed as false because any true value has already thrown.
			base.WantData(tql, request, false, wantOnConnect, wantNow);
		}

		/// <summary>
		/// With whatClause "BANK,BRANCH" and actionId 7 this gives
		/// ORDERSEARCH;BANK,BRANCH;23610='7'; selectAll gives ORDERSEARCH;*;23610='7' and ignores
		/// whatClause.
		/// </summary>
		public string TqlForOrderSearch(string whatClause, int actionId, bool selectAll = false)
		{
			string tql = "ORDERSEARCH;";
			if (selectAll)
			{
				tql += "*;";
			}
			else
			{
				// The blank-clause check runs only when selectAll is false.
				if (string.IsNullOrWhiteSpace(whatClause))
				{
					throw new ArgumentException("Incorrect WHAT clause for ORDERSEARCH table");
				}
				tql += whatClause + ";";
			}
			tql += string.Format("23610='{0}'", actionId);

			return tql;
		}
	}
}
