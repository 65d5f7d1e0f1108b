using System;
using System.Collections;
using System.Collections.Generic;

using MitaTia.Api.Data.Raw;
using MitaTia.Api.Exceptions;

namespace MitaTia.Api.Data
{
	/// <summary>
	/// Describes a raw block of data retreived from a MitaTia query.  Basically, all fields
	/// that appeared in any of the returned data rows are described herein.
	/// </summary>
	public class DataBlock : IDataBlock
	{
		List<IRow> m_arRows;

		/// <summary>
		/// A convenient method to get all of the fields returned from the RT query
		/// </summary>
		/// <returns></returns>
		public FieldInformation[] GetFields()
		{
			// Keyed by field ID, so a field seen in many rows is listed once; the last row seen
			// supplies its FieldInformation.
			Dictionary<int, FieldInformation> dict = new Dictionary<int, FieldInformation>();

			// The cast to Row throws InvalidCastException if any other IRow was added through Add.
			foreach (Row row in m_arRows)
			{
				foreach (Field field in row)
					dict[field.FieldInfo.ID] = field.FieldInfo;
			}

			List<FieldInformation> list = new List<FieldInformation>(dict.Values);

			// Sorted by ID so the order does not depend on dictionary or row order.
			list.Sort(delegate(FieldInformation a, FieldInformation b) 
			{
				return a.ID.CompareTo(b.ID);
			});

			return list.ToArray();
		}

		/// <summary>
		/// Allow for indexing like a normal array
		/// </summary>
		/// <param name="nIndex"></param>
		/// <returns>the mandated IRow</returns>
		public IRow this[int nIndex]
		{
			get
			{
				// An index past the end gives null instead of throwing; a negative index still
				// throws from the list.
				if (nIndex >= m_arRows.Count)
					return null;
				return m_arRows[nIndex];
			}
		}

		#region ICollection<IRow> Members

		/// <summary>
		/// Adds a raw IRow to the DataBlock
		/// </summary>
		/// <param name="item"></param>
		public void Add(IRow item)
		{
			m_arRows.Add(item);
		}

		/// <summary>
		/// Clears all rows from the DataBlock
		/// </summary>
		public void Clear()
		{
			m_arRows.Clear();
		}

		/// <summary>
		/// Answers if the DataBlock contains a particular IRow
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool Contains(IRow item)
		{
			return m_arRows.Contains(item);
		}

		/// <summary>
		/// Copies this DataBlock to a particular array at a particular index
		/// </summary>
		/// <param name="array"></param>
		/// <param name="arrayIndex"></param>
		public void CopyTo(IRow[] array, int arrayIndex)
		{
			m_arRows.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Removes a particular row from the DataBlock
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool Remove(IRow item)
		{
			return m_arRows.Remove(item);
		}

		/// <summary>
		/// Gets the count of rows in this DataBlock
		/// </summary>
		public int Count
		{
			get { return m_arRows.Count; }
		}

		/// <summary>
		/// The DataBlock is not read only...
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }
		}

		#endregion

		#region IEnumerable<IRow> Members

		IEnumerator<IRow> IEnumerable<IRow>.GetEnumerator()
		{
			return m_arRows.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Usually used by foreach constructs...
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			return m_arRows.GetEnumerator();
		}

		#endregion
	
		/// <summary>
		/// Constructor...
		/// </summary>
		/// <param name="rows"></param>
		public DataBlock(params Row[] rows)
		{
			if (rows == null)
				throw new ToolkitArgumentNullException("Passed nullptr row array into DataBlock constructor.");
			// The list copies the array, so later changes to the caller's array do not reach the
			// block.
			m_arRows = new List<IRow>(rows);
		}

		/// <summary>
		/// Internally, we like to construct the DataBlock by reading directly from the raw native byte array shipped
		/// to us from the RT core.  This is used internally by the toolkit, and expects a pure native chunk.
		/// </summary>
		/// <param name="data"></param>
		internal DataBlock(byte[] data)
		{
			ReadData(data);
		}

		// Read in the rows from the native byte array
		void ReadData(byte[] data)
		{
			Mimedor4Reader reader = new Mimedor4Reader(data);

			// Read in the block header
			uint uRecordSize;
			ushort usFieldsPerRecord;
			ushort usRecordsPerBlock;
			// The record size and fields-per-record read here are not used; each record header
			// supplies its own values.
			reader.ReadBlockHeader(out uRecordSize, out usFieldsPerRecord, out usRecordsPerBlock);

			// Create m_arRows to hold the rows in this block
			m_arRows = new List<IRow>();

			// iterate over all records
			for (int i = 0; i < usRecordsPerBlock; i++)
			{
				// Read in record header from the reader.
				ushort usRecordType;
				ushort usFieldsPerRecord2;
				// The field count for each record comes from its own header, so rows may hold
				// different numbers of fields.
				reader.ReadRecHeader(out uRecordSize, out usRecordType, out usFieldsPerRecord2);

				// This is built anew for each Row made.
				List<Field> rowFields = new List<Field>();

				// iterate over all fields in record
				for (int j = 0; j < usFieldsPerRecord2; ++j)
				{
					// Read in field header from the reader.
					ushort usFieldType;
					ushort usFieldId;
					reader.ReadFieldHeader(out usFieldType, out usFieldId);

					// Read in the data from the reader.  We don't know anything yet about
					//	what kind of variant value it is yet, so we need to read it differently
					//	based on fieldType.
					object v = null;
					try
					{
						// The reader must be consumed in this exact order: block header, then per
						// record a record header, then per field a field header followed by its
						// value.
						v = reader.ReadThing(usFieldType, true);
					}
					catch (ToolkitInvalidBaseCodeException)
					{
						// Error is thrown when we have an erroneous base code.
						usFieldType = 101;
						v = FieldError.InvalidData;
					}

					// Stuff the created field into the array of fields
					Field mimedor2Field = MakeField(usFieldType, v, usFieldId);
					rowFields.Add(mimedor2Field);
				}

				// Stuff the completed row into the array of rows.
				Field[] fields = rowFields.ToArray();
				m_arRows.Add(new Row(fields));
			}
		}

		// make a field out of the read MIMEDOR4 stream value
		private Field MakeField(ushort fieldType, object o, ushort fieldId)
		{
			// An ID missing from the known set is looked up again with the extra flag, so an
			// unlisted field still gets a FieldInformation.
			FieldInformation fieldInfo = FieldInformation.GetFieldInformation(fieldId);
			if (fieldInfo == null)
				fieldInfo = FieldInformation.GetFieldInformation(fieldId, true);

			// Each type code must match what ReadThing returned, or the cast throws
			// InvalidCastException. Codes 3 and 13 arrive as short and short[], and Init widens
			// them to int.
			switch (fieldType)
			{
				case 1:
					return new Field(fieldInfo, FieldType.DoubleScalar, (double)o);
				case 2:
					return new Field(fieldInfo, FieldType.IntScalar, (int)o);
				case 3:
					return new Field(fieldInfo, FieldType.IntScalar, (short)o);

				case 24:
					return new Field(fieldInfo, FieldType.LongScalar, (long)o);

				case 5:
					Price p = (Price)o;
					return new Field(fieldInfo, FieldType.PriceScalar, p);

				case 6:
					return new Field(fieldInfo, FieldType.StringScalar, (string)o);

				case 7:
					return new Field(fieldInfo, FieldType.DateScalar, (DateTime)o);

				case 8:
					return new Field(fieldInfo, FieldType.TimeScalar, (TimeSpan)o);

				case 9:
					return new Field(fieldInfo, FieldType.BlobScalar, (byte[])o);

				case 11:
					return new Field(fieldInfo, FieldType.DoubleVec, (double[])o);

				case 12:
					return new Field(fieldInfo, FieldType.IntVec, (int[])o);

				case 13:
					return new Field(fieldInfo, FieldType.IntVec, (short[])o);

				case 34:
					return new Field(fieldInfo, FieldType.LongVec, (long[])o);

				case 15:
					Price[] ap = (Price[])o;
					return new Field(fieldInfo, FieldType.PriceVec, ap);

				case 16:
					return new Field(fieldInfo, FieldType.StringVec, (string[])o);

				case 17:
					return new Field(fieldInfo, FieldType.DateVec, (DateTime[])o);

				case 18:
					return new Field(fieldInfo, FieldType.TimeVec, (TimeSpan[])o);

				case 23:
					return new Field(fieldInfo, FieldType.Mimedor4Scalar, (byte[])o);

				case 99:
					return new Field(fieldInfo, FieldType.EmptyScalar, null);

				case 101:
					// Convert accepts either a FieldError or a plain number here, since the error
					// value may come from the catch above or from the stream.
					int i = System.Convert.ToInt32(o);
					FieldError fe = (FieldError)i;
					return new Field(fieldInfo, FieldType.ErrorScalar, fe);

				default:
					// An unrecognised type code still yields a field, holding UnknownFormat, so
					// the row keeps its shape.
					return new Field(fieldInfo, FieldType.ErrorScalar, FieldError.UnknownFormat);
			}
		}

		/// <summary>
		/// Create a new toolkit client RAW data objects... 
		/// </summary>
		/// <returns></returns>
		public RawData ConvertToBinary()
		{
			return new RawData(this);
		}
	}
}
