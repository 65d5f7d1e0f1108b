using System;
using System.Text;
using MitaTia.Api.Application;
using MitaTia.Api.Data;

namespace MitaTia.Api.Domain.Intraday
{
	public class IntradayTable : MimedorTable
	{
		public IntradayTable(ToolkitApp app, string machine = null, string service = "TA_SRV") :
			base(app, service, "LIVEQUOTE", machine) { }

		public event EventHandler<DataEventArgs<IntradayRecord>> OnIntraday;

		/// <summary>
		/// Generates a TQL string for requesting intraday.
		/// </summary>
		/// <param name="symbol">(Required)</param>
		/// <param name="barInterval">(Required) Bar interval that the user is requesting, in seconds.</param>
		/// <param name="daysBack">(Required) Number of calendar days of intraday data returned by this query. Max supported value is 100.</param>
		/// <param name="startAtMidnight">0=Opt to receive a response that begins on the current day at the trading open for the exchange. (Default)
		/// 1=Opt to receive a response that begins at midnight of the current day (for overnight data) and display data from the current trading period of the exchange.</param>
		/// <param name="date">(Optional) Start date of the daily intraday bars this request is returning.  Cannot exceed 60 days from current date.</param>
		/// <param name="startTime">(Optional) Start time of the intraday bars that the user is requesting. Time should be specified in 24-hour clock format.
		/// For example, user wishing to request intraday bars starting at 10:30 a.m. would specify 10:30.</param>
		/// <param name="stopTime">(Optional) End time of the intraday bars that the user is requesting. Time should be specified in 24-hour clock format.
		/// For example, user wishing to request intraday bars ending at 12:00 p.m. would specify 12:00.</param>
		/// <param name="requestId">(optional)</param>
		/// <returns>TQL string</returns>
		public string TqlForIntradayBars(string symbol, int barInterval, int daysBack, bool startAtMidnight = false, DateTime? date = null, TimeSpan? startTime = null, TimeSpan? stopTime = null, int? requestId = null)
		{
			var tqlBuilder = new StringBuilder();
			// The symbol is put inside single quotes with no escaping, so a symbol that itself
			// contains a quote ends the value early.
			tqlBuilder.AppendFormat("Intraday;{0};1003='{1}'", WhatClause, symbol);

			// Values are written with the current culture, so integers show no group separators
			// and negative numbers keep their sign.
			tqlBuilder.AppendFormat(",9005={0}", barInterval);
			tqlBuilder.AppendFormat(",9004={0}", daysBack);
			tqlBuilder.AppendFormat(",9006={0}", (startAtMidnight) ? 1 : 0);
			if (date.HasValue)
			{
				// The date is sent as year/month/day with zero padding, for example 2024/03/07;
				// any time of day in the value is dropped.
				tqlBuilder.AppendFormat(",9008='{0:0000}/{1:00}/{2:00}'", date.Value.Year, date.Value.Month, date.Value.Day);
			}
			if (startTime.HasValue)
			{
				// Only hours and minutes are sent, so 10:30:45 becomes '10:30'. A TimeSpan of a
				// day or more loses its days, since Hours runs 0 to 23.
				tqlBuilder.AppendFormat(",9009='{0:00}:{1:00}'", startTime.Value.Hours, startTime.Value.Minutes);
			}
			if (stopTime.HasValue)
			{
				tqlBuilder.AppendFormat(",9010='{0:00}:{1:00}'", stopTime.Value.Hours, stopTime.Value.Minutes);
			}

			if (requestId.HasValue)
			{
				// The request id is added only when it is supplied, so replies can be matched to
				// the request that asked for them.
				tqlBuilder.AppendFormat(",9039={0}", requestId.Value);
			}

			return tqlBuilder.ToString();
		}

		/// <summary>
		/// An event that has no subscribers is handed to the Raise extension, which decides what
		/// happens in that case.
		/// </summary>
		protected override void RaiseOnData(string item, IDataBlock block, bool isRequestData)
		{
			OnIntraday.Raise(this, new DataEventArgs<IntradayRecord>(block, isRequestData, item));
		}
	}
}
