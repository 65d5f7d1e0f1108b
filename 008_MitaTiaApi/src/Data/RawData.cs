/*
 * Holds one block of field data as a MIMEDOR4-encoded byte array and moves it to and from streams.
 * A RawData is built in one of three ways: by encoding a DataBlock row by row through
 * Raw.Mimedor4Writer, by copying bytes that are already encoded, or by reading a stream that
 * WriteDataToStream produced. The stream layout is a version constant, then the format as an int,
 * then the data length, then the bytes. Reading checks the first two values before it uses the
 * length. GetDataAsBlock hands the bytes back to DataBlock.
 */
using System;
using System.Text;
using System.IO;
using MitaTia.Api.Exceptions;

namespace MitaTia.Api.Data
{
	public class RawData
	{
		#region Constructors

		public RawData(Stream inputStream)
		{
			// ReadHeader() will throw an exception if the data is corrupt.
			ReadHeader( inputStream );
			// Header and data are read in this order from the stream's current position, matching
			// the order WriteDataToStream writes them.
			ReadData( inputStream );
		}

		public RawData( byte[] data, DataFormat format)
		{
			// Clones the array so that later changes by the caller do not reach this object. A
			// null array throws here.
			_data = (byte[])data.Clone();
			_format = format;
		}

		public byte[] GetBinaryData()
		{
			// Returns a copy, so callers cannot alter the stored bytes.
			return (byte[])_data.Clone();
		}

		#region Public Members

		public int ByteCount
		{
			get {	return _data.Length;	}
		}

		public DataFormat Format
		{
			get{	return _format;	}
		}

		public string FormatString
		{
			get
			{
				// Only Binary has a wire name; every other format throws.
				if(_format == DataFormat.Binary)
					return "MIMEDOR4";
				
				throw new Exception("Wire Format not implemented yet for " + _format.ToString());
			}
		}

		public IDataBlock GetDataAsBlock()
		{
			return new DataBlock(_data);
		}
		
		/// <summary>
		/// Converts from base data (DataBlock) to raw data (RawData)
		/// </summary>
		/// <param name="block"> Base data to convert. </param> 
		/// <returns> The RawData equalavent of block.</returns>
		public static RawData ConvertToBinary(IDataBlock block)
		{
			// Uses the single-argument DataBlock constructor, so the writer is created without an
			// explicit encoding.
			RawData d = new RawData(block);
			return d;
		}
		
		public bool WriteDataToStream(System.IO.Stream outputStream)
		{
			WriteHeader( outputStream );
			WriteData( outputStream );

			return true;
		}

		#endregion

		/// <summary>
		/// Primary constructor.
		/// </summary>
		/// <param name="block0">Valid base data block</param>
		public RawData(IDataBlock block0)
		{
			DataBlock block = block0 as DataBlock;
			// Any IDataBlock that is not a DataBlock, null included, is rejected before encoding
			// starts.
			if( ! (block0 is DataBlock) )
			{
				throw new ToolkitArgumentException("RawData can only be constructed from DataBlock");
			}
			Raw.Mimedor4Writer writer = new Raw.Mimedor4Writer();
			// The writer calls run in this order: block header, then for each row a record header
			// followed by its fields in row order, then FinishBlock before the bytes are taken
			// with GetData.
			writer.WriteBlockHeader( 4);

			foreach (Row r in block)
			{
				writer.WriteRecHeader();
				foreach (Field f in r)
				{
					WriteField(f, writer);
				} // foreach
			} // foreach

			writer.FinishBlock();

			int length;

			_data = writer.GetData(out length);
			_format = DataFormat.Binary;
		}

		/// <summary>
		/// Primary constructor.
		/// </summary>
		/// <param name="block0">Valid base data block</param>
		public RawData(IDataBlock block0, Encoding encoding)
		{
            DataBlock block = block0 as DataBlock;
			if( ! (block0 is DataBlock) )
			{
				throw new ToolkitArgumentException("RawData can only be constructed from DataBlock");
			}
			// Same encoding path as the constructor above, except the writer gets the caller's
			// Encoding.
			Raw.Mimedor4Writer writer = new Raw.Mimedor4Writer(encoding);
			writer.WriteBlockHeader( 4);

			foreach (Row r in block)
			{
				writer.WriteRecHeader();
				foreach (Field f in r)
				{
					WriteField(f, writer);
				} // foreach
			} // foreach

			writer.FinishBlock();

			int length;
			_data = writer.GetData(out length);
			_format = DataFormat.Binary;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Narrows each int with an unchecked cast, so values outside the short range wrap: 40000
		/// becomes -25536.
		/// </summary>
		private short[] ToShortVectorValue( int[] ar)
		{
			short[] s= new short[ar.Length];
			for( int i =0; i <ar.Length; i++)
			{
				s[i] = (short) ar[i];
			}
			return s;
		}

		/// <summary>
		/// Writes one field as a header carrying a type code and the field ID, followed by the
		/// value. The ID is cast to ushort, so only IDs from 0 to 65535 are written unchanged. A
		/// field type not listed here writes nothing.
		/// </summary>
		private void WriteField(Field fld, Raw.Mimedor4Writer wrt)
		{
			switch (fld.Type)
			{
				case FieldType.BlobScalar:
					wrt.WriteFieldHeader( 9, (ushort) fld.FieldInfo.ID);
					wrt.WriteBlob( fld.BlobValue);
					break;
				case FieldType.DoubleScalar:
					wrt.WriteFieldHeader( 1, (ushort) fld.FieldInfo.ID);
					wrt.WriteDouble( fld.DoubleValue);
					break;
				case FieldType.PriceScalar:
					wrt.WriteFieldHeader( 5, (ushort) fld.FieldInfo.ID);
					wrt.WritePrice(  (ushort) fld.PriceValue.BaseCode,fld.PriceValue.IntegerValue);
					break; 
				case FieldType.IntScalar:
					// IntScalar picks its width from the field's FieldInformation flags. ShortInt
					// writes 16 bits with code 3. LongInt writes LongValue as 64 bits with code
					// 24, the same as LongScalar. Any other case writes 32 bits with code 2.
					if( fld.FieldInfo.ShortInt )
					{
						wrt.WriteFieldHeader( 3, (ushort) fld.FieldInfo.ID);
						wrt.WriteInt16( (Int16) fld.IntValue); 
					}
					else if( fld.FieldInfo.LongInt)
					{
						wrt.WriteFieldHeader( 24, (ushort) fld.FieldInfo.ID);
						wrt.WriteInt64(  fld.LongValue); 
					}
					else
					{
						wrt.WriteFieldHeader( 2, (ushort) fld.FieldInfo.ID);
						wrt.WriteInt32( fld.IntValue); 
					}
					break;
				case FieldType.LongScalar:
					wrt.WriteFieldHeader( 24, (ushort) fld.FieldInfo.ID);
					wrt.WriteInt64(  fld.LongValue); 
					break;
				case FieldType.StringScalar:
					wrt.WriteFieldHeader( 6, (ushort) fld.FieldInfo.ID);
					wrt.WriteString( fld.StringValue);
					break;
				case FieldType.DateScalar:
					wrt.WriteFieldHeader( 7, (ushort) fld.FieldInfo.ID);
					wrt.WriteDate( fld.DateValue);
					break;
				case FieldType.TimeScalar:
					wrt.WriteFieldHeader( 8, (ushort) fld.FieldInfo.ID);
					wrt.WriteTime( fld.TimeValue);
					break;
				case FieldType.EmptyScalar:
					// Empty fields write only a header and no value.
					wrt.WriteFieldHeader( 99, (ushort) fld.FieldInfo.ID);
					break;
				case FieldType.Mimedor4Scalar:
					wrt.WriteFieldHeader( 23, (ushort) fld.FieldInfo.ID);
					wrt.WriteMimedor4( fld.BlobValue);
					break;
				case FieldType.ErrorScalar:
					wrt.WriteFieldHeader( 101, (ushort) fld.FieldInfo.ID);
					// The error value is narrowed to 16 bits.
					wrt.WriteInt16( (Int16) fld.ErrorValue);
					break;
				case FieldType.DoubleVec:
					wrt.WriteFieldHeader( 11, (ushort) fld.FieldInfo.ID);
					wrt.WriteDoubleVector( fld.DoubleVectorValue);
					break;
				case FieldType.PriceVec:
					Price[] pr = fld.PriceVectorValue;
					wrt.WriteFieldHeader( 15, (ushort) fld.FieldInfo.ID);
					wrt.WritePriceVector( pr);
					break;
				case FieldType.IntVec:
					// Uses the same width choice as IntScalar. ShortInt narrows each element
					// through ToShortVectorValue, LongInt reads LongVectorValue instead, and any
					// other case writes 32-bit elements.
					if( fld.FieldInfo.ShortInt )
					{
						wrt.WriteFieldHeader( 13, (ushort) fld.FieldInfo.ID);
						wrt.WriteInt16Vector( this.ToShortVectorValue(fld.IntVectorValue) ); 
					}
					else if (fld.FieldInfo.LongInt)
					{
						wrt.WriteFieldHeader( 34, (ushort) fld.FieldInfo.ID);
						wrt.WriteInt64Vector( fld.LongVectorValue) ; 
					}
					else
					{
						wrt.WriteFieldHeader( 12, (ushort) fld.FieldInfo.ID);
						wrt.WriteInt32Vector( fld.IntVectorValue); 
					}
					break;
				case FieldType.LongVec:
					wrt.WriteFieldHeader( 34, (ushort) fld.FieldInfo.ID);
					wrt.WriteInt64Vector( fld.LongVectorValue); 
					break;
				case FieldType.StringVec:
					wrt.WriteFieldHeader( 16, (ushort) fld.FieldInfo.ID);
					wrt.WriteStringVector( fld.StringVectorValue);
					break;
				case FieldType.DateVec:
					wrt.WriteFieldHeader( 17, (ushort) fld.FieldInfo.ID);
					wrt.WriteDateVector( fld.DateVectorValue);
					break;
				case FieldType.TimeVec:
					wrt.WriteFieldHeader( 18, (ushort) fld.FieldInfo.ID);
					wrt.WriteTimeVector( fld.TimeVectorValue);
					break;
				} // switch
		} // Function

		#endregion

		#region Header Methods

		/// <summary>
		/// Writes the version constant and then the format, the order ReadHeader checks them in.
		/// The BinaryWriter is left undisposed, so the stream stays open for WriteData.
		/// </summary>
		private void WriteHeader( System.IO.Stream outputStream)
		{
			int format = (int)_format;
			int ver = FORMATVER;
			BinaryWriter br = new BinaryWriter( outputStream);
			br.Write( ver );
			br.Write( format);
		}

		/// <summary>
		/// Throws RawDataException when the first int is not FORMATVER or the format is not Binary,
		/// so ReadData only runs after a matching header.
		/// </summary>
		private void ReadHeader( System.IO.Stream inputStream)
		{
			BinaryReader br = new BinaryReader( inputStream);

			int magic = br.ReadInt32();

			if( magic != FORMATVER)
				throw new RawDataException("Cannot read data from stream.");

			int format = br.ReadInt32();

			if( format != (int) DataFormat.Binary)
				throw new RawDataException("Cannot read data in format other than DataFormat.Binary");
			
			_format = (DataFormat)format;
		}

		#endregion

		#region Data Methods

		private void WriteData( System.IO.Stream outputStream)
		{
			BinaryWriter br = new BinaryWriter( outputStream);
			// A 4-byte length prefix, followed by the raw bytes.
			br.Write( _data.Length);
			br.Write( _data);
		}

		private void ReadData( System.IO.Stream inputStream)
		{
			BinaryReader br = new BinaryReader( inputStream);

			int length = br.ReadInt32();

			// ReadBytes returns fewer bytes than requested when the stream ends early, so _data
			// can be shorter than the prefix. A negative length throws.
			_data = br.ReadBytes(length);
		}

		#endregion

		#region Constant data

		/// <summary>
		/// Written first in every stream and checked on read, so changing it makes streams written
		/// with the old value unreadable.
		/// </summary>
		const int FORMATVER = 0x76540001;

		#endregion

		#region Private Data

		private byte[] _data;
		private DataFormat _format;

		#endregion
	}
}
