/*
 * Holds one account-and-symbol position as up to three position records, one for each account type
 * 1 to 3, and derives net quantities, costs and average prices from them. Records enter through
 * SetPos or the indexer, which place each one in the slot that matches its AcctType. Calc sums the
 * opening fields (names ending in 0) and the intraday long and short fields, while Calc2 sums the
 * bought, sold and sold-short fields. The quantity and price properties are fixed flag
 * combinations of these two methods and recompute from the stored records on every read.
 * AggregatePositionEventArgs carries one aggregate to event handlers.
 */
using System;
using MitaTia.Api.Application;
using MitaTia.Api.Data;
using System.Windows.Forms;

namespace MitaTia.Api.Domain.Position
{
    public class AggregatePosition
    {
        /// <summary>
        /// Has four slots so that AcctType can index it directly; slot 0 stays null and is never
        /// read, because the loops and the indexer only touch slots 1 to 3.
        /// </summary>
        PositionRecord[] _pos;
        string _bank;
        string _branch;
        string _customer;
        string _deposit;
        string _symbol;

        public string Bank { get { return _bank; } }
        public string Branch { get { return _branch; } }
        public string Customer { get { return _customer; } }
        public string Deposit { get { return _deposit; } }
        public string DispName { get { return _symbol; } }

        public AggregatePosition(string bank, string branch, string customer, string deposit, string symbol)
        {
            _bank = bank;
            _branch = branch;
            _customer = customer;
            _deposit = deposit;
            _symbol = symbol;

            // Slots 1 to 3 start as empty records whose fields are all null, which Z reads as
            // zero, so Calc and Calc2 return zeros before any data has arrived.
            _pos = new PositionRecord[4];
            for (int i = 1; i <= 3; i++)
            {
                _pos[i] = new PositionRecord();
            }
        }

        /// <summary>
        /// Valid indices are 1 to 3. The setter also rejects a record whose AcctType differs from
        /// the index, and a null AcctType counts as different, so a slot never holds another type's
        /// record.
        /// </summary>
        public PositionRecord this[int i]
        {
            get { 
                if(i<1 || i>3) throw new IndexOutOfRangeException(); 
                return _pos[i]; 
            }
            set {
                if(i<1 || i>3) throw new IndexOutOfRangeException();
                if (value.AcctType != i) throw new ArgumentException("Position type must match index.");
                _pos[i] = value;
            }
        }

        /// <summary>
        /// Replaces the whole slot for the record's type. A later record of the same type
        /// overwrites the earlier one instead of adding to it.
        /// </summary>
        public void SetPos(PositionRecord pos)
        {
            if (pos.AcctType == null || pos.AcctType < 1 || pos.AcctType > 3) throw new ArgumentException("Position must have AcctType of 1, 2, or 3");
            this[pos.AcctType.Value] = pos;
        }

        /// <summary>
        /// Cost adds quantity times average price for longs and subtracts it for shorts, and pos is
        /// the net quantity. Example with every flag true and one slot holding Longpos0 100 at 10
        /// and Shortpos 40 at 12: cost = 1000 − 480 = 520, pos = 60, avg ≈ 8.67.
        /// </summary>
        public void Calc(bool includeOpening, bool includeIntraday, bool includeLong, bool includeShort, out double pos, out double cost, out double avg)
        {
            cost = 0.0;
            pos = 0.0;
            avg = 0.0;
            for (int i = 1; i <= 3; i++)
            {
                if (includeLong && includeOpening)
                {
                    cost += Z(_pos[i].Longpos0) * Z(_pos[i].AverageLong0);
                    pos += Z(_pos[i].Longpos0);
                }
                
                if (includeShort && includeOpening)
                {
                    cost -= Z(_pos[i].Shortpos0) * Z(_pos[i].AverageShort0);
                    pos -= Z(_pos[i].Shortpos0);
                }

                if (includeLong && includeIntraday)
                {
                    cost += Z(_pos[i].Longpos) * Z(_pos[i].AverageLong);
                    pos += Z(_pos[i].Longpos);
                }

                if (includeShort && includeIntraday)
                {
                    cost -= Z(_pos[i].Shortpos) * Z(_pos[i].AverageShort);
                    pos -= Z(_pos[i].Shortpos);
                }
            }
            // The average stays 0 for a flat or nearly flat position (|pos| ≤ 0.01), which avoids
            // dividing by zero or by a tiny remainder.
            if(Math.Abs(pos) > 0.01) avg = cost / pos;
        }

        /// <summary>
        /// Works like Calc but on the traded totals, with bought added and sold and sold-short
        /// subtracted. Example: bought 50 at 20 and sold 30 at 22 gives cost = 1000 − 660 = 340,
        /// pos = 20, avg = 17.
        /// </summary>
        public void Calc2(bool includeBought, bool includeSold, bool includeSoldShort, out double pos, out double cost, out double avg)
        {
            cost = 0.0;
            pos = 0.0;
            avg = 0.0;
            for (int i = 1; i <= 3; i++)
            {
                if (includeBought)
                {
                    cost += Z(_pos[i].BoughtQty) * Z(_pos[i].BoughtAvgPrc);
                    pos += Z(_pos[i].BoughtQty);
                }

                if (includeSold)
                {
                    cost -= Z(_pos[i].SoldQty) * Z(_pos[i].SoldAvgPrc);
                    pos -= Z(_pos[i].SoldQty);
                }
                
                if (includeSoldShort)
                {
                    cost -= Z(_pos[i].SoldShortQty) * Z(_pos[i].SoldShortAvgPrc);
                    pos -= Z(_pos[i].SoldShortQty);
                }
            }
            if (Math.Abs(pos) > 0.01) avg = cost / pos;
        }

        /// <summary>
        /// A missing field counts as zero in every sum.
        /// </summary>
        private double Z(double? x)
        {
            if (x == null) return 0.0;
            return x.Value;
        }

        /// <summary>
        /// Reading a position and its matching average runs Calc twice over all three slots.
        /// </summary>
        public double TotalPos
        {
            get { double pos, cost, avg; Calc(true, true, true, true, out pos, out cost, out avg); return pos; }
        }
        public double TotalAvgPrc
        {
            get { double pos, cost, avg; Calc(true, true, true, true, out pos, out cost, out avg); return avg; }
        }
        public double IntradayPos
        {
            get { double pos, cost, avg; Calc(false, true, true, true, out pos, out cost, out avg); return pos; }
        }
        public double IntradayAvgPrc
        {
            get { double pos, cost, avg; Calc(false, true, true, true, out pos, out cost, out avg); return avg; }
        }
        public double LongPos
        {
            get { double pos, cost, avg; Calc(true, true, true, false, out pos, out cost, out avg); return pos; }
        }
        public double LongAvgPrc
        {
            get { double pos, cost, avg; Calc(true, true, true, false, out pos, out cost, out avg); return avg; }
        }
        public double IntradayLongPos
        {
            get { double pos, cost, avg; Calc(false, true, true, false, out pos, out cost, out avg); return pos; }
        }
        public double IntradayLongAvgPrc
        {
            get { double pos, cost, avg; Calc(false, true, true, false, out pos, out cost, out avg); return avg; }
        }
        /// <summary>
        /// With longs excluded the net comes out negative, and cost / pos then gives a positive
        /// price. Example: Shortpos 40 at 12 gives cost −480, pos −40, avg 12.
        /// </summary>
        public double ShortPos
        {
            get { double pos, cost, avg; Calc(true, true, false, true, out pos, out cost, out avg); return pos; }
        }
        public double ShortAvgPrc
        {
            get { double pos, cost, avg; Calc(true, true, false, true, out pos, out cost, out avg); return avg; }
        }
        public double IntradayShortPos
        {
            get { double pos, cost, avg; Calc(false, true, false, true, out pos, out cost, out avg); return pos; }
        }
        public double IntradayShortAvgPrc
        {
            get { double pos, cost, avg; Calc(false, true, false, true, out pos, out cost, out avg); return avg; }
        }
        public double BoughtQty
        {
            get { double pos, cost, avg; Calc2(true, false, false, out pos, out cost, out avg); return pos; }
        }
        public double BoughtAvgPrc
        {
            get { double pos, cost, avg; Calc2(true, false, false, out pos, out cost, out avg); return avg; }
        }
        /// <summary>
        /// Sold quantities are subtracted in Calc2, so this returns the negated sum (sold 30 reads
        /// as −30). SoldShortQty, by contrast, applies Math.Abs.
        /// </summary>
        public double SoldQty
        {
            get
            {
                double pos, cost, avg;
                Calc2(false, true, false, out pos, out cost, out avg);
                return pos;
            }
        }
        public double SoldShortQty
        {
            get
            {
                double pos, cost, avg;
                Calc2(false, false, true, out pos, out cost, out avg);
                return Math.Abs(pos);
            }
        }
        /// <summary>
        /// Blends sold and sold-short trades. Example: sold 30 at 22 and sold short 10 at 20 gives
        /// cost −860, pos −40, avg 21.5.
        /// </summary>
        public double SoldAvgPrc
        {
            get { double pos, cost, avg; Calc2(false, true, true, out pos, out cost, out avg); return avg; }
        }
        public double SoldShortAvgPrc
        {
            get { double pos, cost, avg; Calc2(false, false, true, out pos, out cost, out avg); return avg; }
        }
    }

    public class AggregatePositionEventArgs : EventArgs
    {
        AggregatePosition _pos;
        public AggregatePosition Pos { get { return _pos; } }
        public AggregatePositionEventArgs(AggregatePosition pos) { _pos = pos; }
    }
}
