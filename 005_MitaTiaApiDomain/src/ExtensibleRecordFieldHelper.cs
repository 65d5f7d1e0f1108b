/*
 * Maps one property of an ExtensibleRecord subclass to a MapField ID and converts between the
 * property's value and a Field in both directions. GetHelper finds the property's MapField
 * attribute and, if there is one, builds a helper. The constructor looks up the FieldInformation
 * for that ID and compiles two expression-tree delegates: one reads the property into a Field, the
 * other writes a Field into the property. Both builders branch on the exact property type, and any
 * type they do not list throws ToolkitException during construction. Get and Set only invoke the
 * compiled delegates, so the reflection and compile cost is paid once per helper. On writes,
 * ConfirmType accepts the expected field type, lets an error field fall through to a per-type
 * default, and throws on any other mismatch.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Linq.Expressions;
using MitaTia.Api.Data;
using MitaTia.Api.Application;
using MitaTia.Api.Exceptions;
using System.Text;

namespace MitaTia.Api.Domain
{
	/// <summary>
	/// Class used by <see cref="ExtensibleRecord"/> to fetch, bake, and store its properties' <see cref="MitaTia.Api.Data.Field"/> information.
	/// </summary>
	public class ExtensibleRecordFieldHelper
	{
		/// <summary>
		/// The ID from the property's MapField attribute; the same ID is used to look up
		/// _fieldInfo.
		/// </summary>
		public readonly int Id;
		/// <summary>
		/// The mapped property. Its exact PropertyType picks the conversion branch in both
		/// builders, and the compiled delegates access it on the record after casting the record to
		/// the record type.
		/// </summary>
		PropertyInfo _prop;
		/// <summary>
		/// Within this class the attribute is read only for its ID, in the two unsupported-type
		/// error messages.
		/// </summary>
		MapField _map;
		/// <summary>
		/// Compiled reader from record to Field. It returns null when the property is null or has
		/// no value.
		/// </summary>
		Func<ExtensibleRecord, Field> _get;
		/// <summary>
		/// Compiled writer that converts a Field and assigns the result to the property.
		/// </summary>
		Action<ExtensibleRecord, Field> _set;
		/// <summary>
		/// FieldInformation for Id, attached to every Field the reader creates. The compiled reader
		/// reaches it through a constant reference to this helper, so it reads the field on each
		/// call instead of embedding its value in the tree.
		/// </summary>
		FieldInformation _fieldInfo;

		private ExtensibleRecordFieldHelper(PropertyInfo p, MapField a, Type recordType)
		{
			_prop = p;
			_map = a;
			// Looked up once per helper and then shared by every Field this helper produces.
			_fieldInfo = FieldInformation.GetFieldInformation(a.ID, true);
			Id = a.ID;
			// _prop must already be assigned here, because both builders branch on its
			// PropertyType. Either builder throws ToolkitException for an unsupported type, so no
			// helper is ever returned for such a property.
			_get = MakeGetFunction(recordType);
			_set = MakeSetFunction(recordType);
		}

		/// <summary>
		/// Returns a new Field for the property's current value, or null when the value is absent.
		/// rec must be an instance of the record type passed at construction, because the delegate
		/// casts it to that type.
		/// </summary>
		public Field Get(ExtensibleRecord rec)
		{
			return _get(rec);
		}

		/// <summary>
		/// Converts field and assigns it to the property. A field type that does not fit throws
		/// ToolkitException from ConfirmType.
		/// </summary>
		public void Set(ExtensibleRecord rec, Field field)
		{
			_set(rec, field);
		}

		public void Setup()
		{
		}

		/// <summary>
		/// Accepts a field whose type matches either typ or typ2. An ErrorScalar field that matches
		/// neither returns false, and the callers turn that into a default value. Any other type
		/// throws with the field type, property type, field ID and property name.
		/// </summary>
		bool ConfirmType(Field fld, FieldType typ, FieldType typ2)
		{
			var type = fld.Type;
			if (typ == type)
				return true;
			if (typ2 == type)
				return true;
			if (FieldType.ErrorScalar == type)
				return false;
			throw new ToolkitException(string.Format("unable to convert field type {0} to property type {1} when putting FID {2} into property {3}", fld.Type, _prop.PropertyType, fld.FieldInfo.ID, _prop.Name));
		}

		/// <summary>
		/// Single-type form used by most writers. The match test runs before the ErrorScalar test,
		/// so a writer that expects ErrorScalar gets true for an error field.
		/// </summary>
		bool ConfirmType(Field fld, FieldType typ)
		{
			var type = fld.Type;
			if (typ == type)
				return true;
			if (FieldType.ErrorScalar == type)
				return false;
			throw new ToolkitException(string.Format("unable to convert field type {0} to property type {1} when putting FID {2} into property {3}", fld.Type, _prop.PropertyType, fld.FieldInfo.ID, _prop.Name));
		}

		/// <summary>
		/// Wraps a per-type converter into rec =&gt; fieldMaker(((recordType)rec).Prop) and
		/// compiles it. The cast lets the member access bind to _prop while the delegate keeps its
		/// ExtensibleRecord signature.
		/// </summary>
		Func<ExtensibleRecord, Field> MakeGetFunction<TFieldType>(Expression<Func<TFieldType, Field>> fieldMaker, Type recordType)
		{
			var recparam = Expression.Parameter(typeof(ExtensibleRecord));
			var propget = Expression.MakeMemberAccess(
				Expression.Convert(recparam, recordType),
				_prop);
			// Invoke applies the converter lambda to the value just read, so the presence test
			// inside the converter runs on every Get.
			var recurse = Expression.Lambda<Func<ExtensibleRecord, Field>>(
				Expression.Invoke(fieldMaker, propget),
				recparam);
			return recurse.Compile();
		}

		/// <summary>
		/// Chooses a converter by exact equality with the property type, so a non-nullable int or a
		/// derived type reaches the throw at the end. Each branch builds val =&gt; present ? new
		/// Field(_fieldInfo, kind, value) : null, using a Field constructor found with both public
		/// and non-public binding flags.
		/// </summary>
		Func<ExtensibleRecord, Field> MakeGetFunction(Type recordType)
		{
			if (_prop.PropertyType == typeof(int?))
			{
				// Nullable value types test HasValue and box Value with Convert to object, because
				// the constructor's third parameter is object. For example, 42 becomes a Field
				// tagged IntScalar holding 42, and null produces no Field.
				var valparam = Expression.Parameter(typeof(int?), "val");
				Expression<Func<int?, Field>> getint = Expression.Lambda<Func<int?, Field>>(
					Expression.Condition(
						Expression.Property(valparam, typeof(int?).GetMethod("get_HasValue")),
						Expression.New(
							typeof(Field).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(FieldInformation), typeof(FieldType), typeof(object) }, null),
							Expression.Field(Expression.Constant(this), typeof(ExtensibleRecordFieldHelper).GetField("_fieldInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)),
							Expression.Constant(FieldType.IntScalar),
							Expression.Convert(Expression.Property(valparam, typeof(int?).GetMethod("get_Value")), typeof(object))
							),
						Expression.Constant(null, typeof(Field))),
						valparam);
				return MakeGetFunction(getint, recordType);
			}
			else if (_prop.PropertyType == typeof(string))
			{
				// A string is compared with null and passed without Convert, since a reference
				// type can be passed where object is expected. An empty string is not null, so it
				// still produces a StringScalar Field.
				var valparam = Expression.Parameter(typeof(string), "val");
				Expression<Func<string, Field>> getstring = Expression.Lambda<Func<string, Field>>(
					Expression.Condition(
						Expression.NotEqual(valparam, Expression.Constant(null, typeof(string))),
						Expression.New(
							typeof(Field).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(FieldInformation), typeof(FieldType), typeof(object) }, null),
							Expression.Field(Expression.Constant(this), typeof(ExtensibleRecordFieldHelper).GetField("_fieldInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)),
							Expression.Constant(FieldType.StringScalar),
							valparam
							),
						Expression.Constant(null, typeof(Field))),
					valparam);
				return MakeGetFunction(getstring, recordType);
			}
			else if (_prop.PropertyType == typeof(double?))
			{
				// Same HasValue-and-box pattern as int?, tagged DoubleScalar.
				var valparam = Expression.Parameter(typeof(double?), "val");
				Expression<Func<double?, Field>> getdouble = Expression.Lambda<Func<double?, Field>>(
					Expression.Condition(
						Expression.Property(valparam, typeof(double?).GetMethod("get_HasValue")),
						Expression.New(
							typeof(Field).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(FieldInformation), typeof(FieldType), typeof(object) }, null),
							Expression.Field(Expression.Constant(this), typeof(ExtensibleRecordFieldHelper).GetField("_fieldInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)),
							Expression.Constant(FieldType.DoubleScalar),
							Expression.Convert(Expression.Property(valparam, typeof(double?).GetMethod("get_Value")), typeof(object))
							),
						Expression.Constant(null, typeof(Field))),
						valparam);
				return MakeGetFunction(getdouble, recordType);
			}
			else if (_prop.PropertyType == typeof(Price?))
			{
				// The reader tags a Price value PriceScalar and does none of the Double-to-mills
				// conversion that the writer performs.
				var valparam = Expression.Parameter(typeof(Price?), "val");
				Expression<Func<Price?, Field>> getprice = Expression.Lambda<Func<Price?, Field>>(
					Expression.Condition(
						Expression.Property(valparam, typeof(Price?).GetMethod("get_HasValue")),
						Expression.New(
							typeof(Field).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(FieldInformation), typeof(FieldType), typeof(object) }, null),
							Expression.Field(Expression.Constant(this), typeof(ExtensibleRecordFieldHelper).GetField("_fieldInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)),
							Expression.Constant(FieldType.PriceScalar),
							Expression.Convert(Expression.Property(valparam, typeof(Price?).GetMethod("get_Value")), typeof(object))
							),
						Expression.Constant(null, typeof(Field))),
						valparam);
				return MakeGetFunction(getprice, recordType);
			}
			else if (_prop.PropertyType == typeof(DateTime?))
			{
				// Same pattern, tagged DateScalar.
				var valparam = Expression.Parameter(typeof(DateTime?), "val");
				Expression<Func<DateTime?, Field>> getdatetime = Expression.Lambda<Func<DateTime?, Field>>(
					Expression.Condition(
						Expression.Property(valparam, typeof(DateTime?).GetMethod("get_HasValue")),
						Expression.New(
							typeof(Field).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(FieldInformation), typeof(FieldType), typeof(object) }, null),
							Expression.Field(Expression.Constant(this), typeof(ExtensibleRecordFieldHelper).GetField("_fieldInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)),
							Expression.Constant(FieldType.DateScalar),
							Expression.Convert(Expression.Property(valparam, typeof(DateTime?).GetMethod("get_Value")), typeof(object))
							),
						Expression.Constant(null, typeof(Field))),
						valparam);
				return MakeGetFunction(getdatetime, recordType);
			}
			else if (_prop.PropertyType == typeof(TimeSpan?))
			{
				// Same pattern, tagged TimeScalar.
				var valparam = Expression.Parameter(typeof(TimeSpan?), "val");
				Expression<Func<TimeSpan?, Field>> gettime = Expression.Lambda<Func<TimeSpan?, Field>>(
					Expression.Condition(
						Expression.Property(valparam, typeof(TimeSpan?).GetMethod("get_HasValue")),
						Expression.New(
							typeof(Field).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(FieldInformation), typeof(FieldType), typeof(object) }, null),
							Expression.Field(Expression.Constant(this), typeof(ExtensibleRecordFieldHelper).GetField("_fieldInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)),
							Expression.Constant(FieldType.TimeScalar),
							Expression.Convert(Expression.Property(valparam, typeof(TimeSpan?).GetMethod("get_Value")), typeof(object))
							),
						Expression.Constant(null, typeof(Field))),
					valparam);
				return MakeGetFunction(gettime, recordType);
			}
			else if (_prop.PropertyType == typeof(ExtensibleRecord.EmptyObject))
			{
				// An EmptyObject property only marks presence. A non-null instance yields an
				// EmptyScalar Field whose value is null, and a null property yields no Field.
				var valparam = Expression.Parameter(typeof(ExtensibleRecord.EmptyObject), "val");
				Expression<Func<ExtensibleRecord.EmptyObject, Field>> getempty = Expression.Lambda<Func<ExtensibleRecord.EmptyObject, Field>>(
					Expression.Condition(
						Expression.NotEqual(valparam, Expression.Constant(null, typeof(object))),
						Expression.New(
							typeof(Field).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(FieldInformation), typeof(FieldType), typeof(object) }, null),
							Expression.Field(Expression.Constant(this), typeof(ExtensibleRecordFieldHelper).GetField("_fieldInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)),
							Expression.Constant(FieldType.EmptyScalar),
							Expression.Constant(null, typeof(object))
							),
						Expression.Constant(null, typeof(Field))
						),
					valparam);
				return MakeGetFunction(getempty, recordType);
			}
			else if (_prop.PropertyType == typeof(FieldError?))
			{
				// A FieldError that has a value is written out as an ErrorScalar Field carrying
				// the boxed enum value.
				var valparam = Expression.Parameter(typeof(FieldError?), "val");
				Expression<Func<FieldError?, Field>> getfieldError = Expression.Lambda<Func<FieldError?, Field>>(
					Expression.Condition(
						Expression.Property(valparam, typeof(FieldError?).GetMethod("get_HasValue")),
						Expression.New(
							typeof(Field).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(FieldInformation), typeof(FieldType), typeof(object) }, null),
							Expression.Field(Expression.Constant(this), typeof(ExtensibleRecordFieldHelper).GetField("_fieldInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)),
							Expression.Constant(FieldType.ErrorScalar),
							Expression.Convert(Expression.Property(valparam, typeof(FieldError?).GetMethod("get_Value")), typeof(object))
							),
						Expression.Constant(null, typeof(Field))),
						valparam);
				return MakeGetFunction(getfieldError, recordType);
			}
			else if (_prop.PropertyType == typeof(byte[]))
			{
				// A non-null byte array becomes a BlobScalar Field.
				var valparam = Expression.Parameter(typeof(byte[]), "val");
				Expression<Func<byte[], Field>> getbytes = Expression.Lambda<Func<byte[], Field>>(
					Expression.Condition(
						Expression.NotEqual(valparam, Expression.Constant(null, typeof(object))),
						Expression.New(
							typeof(Field).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(FieldInformation), typeof(FieldType), typeof(object) }, null),
							Expression.Field(Expression.Constant(this), typeof(ExtensibleRecordFieldHelper).GetField("_fieldInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)),
							Expression.Constant(FieldType.BlobScalar),
							valparam
							),
						Expression.Constant(null, typeof(Field))),
					valparam);
				return MakeGetFunction(getbytes, recordType);
			}
			else if (_prop.PropertyType == typeof(double[]))
			{
				// Each array type maps to its vector kind: double[] to DoubleVec, int[] to IntVec,
				// Price[] to PriceVec, string[] to StringVec, DateTime[] to DateVec and TimeSpan[]
				// to TimeVec. Only a null array yields no Field, so an empty array still produces
				// one.
				var valparam = Expression.Parameter(typeof(double[]), "val");
				Expression<Func<double[], Field>> getdubbarr = Expression.Lambda<Func<double[], Field>>(
					Expression.Condition(
						Expression.NotEqual(valparam, Expression.Constant(null, typeof(object))),
						Expression.New(
							typeof(Field).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(FieldInformation), typeof(FieldType), typeof(object) }, null),
							Expression.Field(Expression.Constant(this), typeof(ExtensibleRecordFieldHelper).GetField("_fieldInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)),
							Expression.Constant(FieldType.DoubleVec),
							valparam
							),
						Expression.Constant(null, typeof(Field))),
					valparam);
				return MakeGetFunction(getdubbarr, recordType);
			}
			else if (_prop.PropertyType == typeof(int[]))
			{
				var valparam = Expression.Parameter(typeof(int[]), "val");
				Expression<Func<int[], Field>> getintarr = Expression.Lambda<Func<int[], Field>>(
					Expression.Condition(
						Expression.NotEqual(valparam, Expression.Constant(null, typeof(object))),
						Expression.New(
							typeof(Field).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(FieldInformation), typeof(FieldType), typeof(object) }, null),
							Expression.Field(Expression.Constant(this), typeof(ExtensibleRecordFieldHelper).GetField("_fieldInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)),
							Expression.Constant(FieldType.IntVec),
							valparam
							),
						Expression.Constant(null, typeof(Field))),
					valparam);
				return MakeGetFunction(getintarr, recordType);
			}
			else if (_prop.PropertyType == typeof(Price[]))
			{
				var valparam = Expression.Parameter(typeof(Price[]), "val");
				Expression<Func<Price[], Field>> getpricearr = Expression.Lambda<Func<Price[], Field>>(
					Expression.Condition(
						Expression.NotEqual(valparam, Expression.Constant(null, typeof(object))),
						Expression.New(
							typeof(Field).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(FieldInformation), typeof(FieldType), typeof(object) }, null),
							Expression.Field(Expression.Constant(this), typeof(ExtensibleRecordFieldHelper).GetField("_fieldInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)),
							Expression.Constant(FieldType.PriceVec),
							valparam
							),
						Expression.Constant(null, typeof(Field))),
					valparam);
				return MakeGetFunction(getpricearr, recordType);
			}
			else if (_prop.PropertyType == typeof(string[]))
			{
				var valparam = Expression.Parameter(typeof(string[]), "val");
				Expression<Func<string[], Field>> getstringarr = Expression.Lambda<Func<string[], Field>>(
					Expression.Condition(
						Expression.NotEqual(valparam, Expression.Constant(null, typeof(object))),
						Expression.New(
							typeof(Field).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(FieldInformation), typeof(FieldType), typeof(object) }, null),
							Expression.Field(Expression.Constant(this), typeof(ExtensibleRecordFieldHelper).GetField("_fieldInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)),
							Expression.Constant(FieldType.StringVec),
							valparam
							),
						Expression.Constant(null, typeof(Field))),
					valparam);
				return MakeGetFunction(getstringarr, recordType);
			}
			else if (_prop.PropertyType == typeof(DateTime[]))
			{
				var valparam = Expression.Parameter(typeof(DateTime[]), "val");
				Expression<Func<DateTime[], Field>> getdatearr = Expression.Lambda<Func<DateTime[], Field>>(
					Expression.Condition(
						Expression.NotEqual(valparam, Expression.Constant(null, typeof(object))),
						Expression.New(
							typeof(Field).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(FieldInformation), typeof(FieldType), typeof(object) }, null),
							Expression.Field(Expression.Constant(this), typeof(ExtensibleRecordFieldHelper).GetField("_fieldInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)),
							Expression.Constant(FieldType.DateVec),
							valparam
							),
						Expression.Constant(null, typeof(Field))),
					valparam);
				return MakeGetFunction(getdatearr, recordType);
			}
			else if (_prop.PropertyType == typeof(TimeSpan[]))
			{
				var valparam = Expression.Parameter(typeof(TimeSpan[]), "val");
				Expression<Func<TimeSpan[], Field>> gettimearr = Expression.Lambda<Func<TimeSpan[], Field>>(
					Expression.Condition(
						Expression.NotEqual(valparam, Expression.Constant(null, typeof(object))),
						Expression.New(
							typeof(Field).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(FieldInformation), typeof(FieldType), typeof(object) }, null),
							Expression.Field(Expression.Constant(this), typeof(ExtensibleRecordFieldHelper).GetField("_fieldInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)),
							Expression.Constant(FieldType.TimeVec),
							valparam
							),
						Expression.Constant(null, typeof(Field))),
					valparam);
				return MakeGetFunction(gettimearr, recordType);
			}
			// Reached for any property type not matched above, so constructing a helper for that
			// property fails.
			throw new ToolkitException(string.Format("unsupported property type {0} used with MapField {1} for property {2}", _prop.PropertyType, _map.ID, _prop.Name));
		}

		/// <summary>
		/// Builds and compiles (rec, fld) =&gt; ((recordType)rec).Prop = fieldGetter(fld). Assign
		/// needs the getter's result type to equal the property type, which is why each branch
		/// declares its lambda with the exact property type.
		/// </summary>
		Action<ExtensibleRecord, Field> MakeSetFunction<TFieldType>(Expression<Func<Field, TFieldType>> fieldGetter, Type recordType)
		{
			var recparam = Expression.Parameter(typeof(ExtensibleRecord));
			var fldparam = Expression.Parameter(typeof(Field));
			var gint = Expression.Invoke(fieldGetter, fldparam);
			var propset = Expression.Assign(
				Expression.MakeMemberAccess(Expression.Convert(recparam, recordType), _prop),
				gint);
			var recurse = Expression.Lambda<Action<ExtensibleRecord, Field>>(propset, recparam, fldparam);
			return recurse.Compile();
		}

		/// <summary>
		/// Most writers are C# expression lambdas whose ConfirmType calls capture this helper, so
		/// the type check and its message refer to this property.
		/// </summary>
		Action<ExtensibleRecord, Field> MakeSetFunction(Type recordType)
		{
			if (_prop.PropertyType == typeof(int?))
			{
				// An IntScalar field stores IntValue, and an ErrorScalar field clears the property
				// to null. Any other type throws from ConfirmType.
				Expression<Func<Field, int?>> genintparam = (fld) => ConfirmType(fld, FieldType.IntScalar) ? (int?)fld.IntValue : (int?)null;
				return MakeSetFunction(genintparam, recordType);
			}
			else if (_prop.PropertyType == typeof(long?))
			{
				// Same pattern, using LongScalar and LongValue.
				Expression<Func<Field, long?>> genlongparam = (fld) => ConfirmType(fld, FieldType.LongScalar) ? (long?)fld.LongValue : (long?)null;
				return MakeSetFunction(genlongparam, recordType);
			}
			else if (_prop.PropertyType == typeof(string))
			{
				// A StringScalar field stores StringValue, and an ErrorScalar field sets null.
				Expression<Func<Field, string>> genstringparam = (fld) => ConfirmType(fld, FieldType.StringScalar) ? fld.StringValue : null;
				return MakeSetFunction(genstringparam, recordType);
			}
			else if (_prop.PropertyType == typeof(double?))
			{
				// Unlike Price?, a double? property accepts only a DoubleScalar field.
				Expression<Func<Field, double?>> gendoubleparam = (fld) => ConfirmType(fld, FieldType.DoubleScalar) ? (double?)fld.DoubleValue : (double?)null;
				return MakeSetFunction(gendoubleparam, recordType);
			}
			else if (_prop.PropertyType == typeof(Price?))
			{
				// Price is built by hand because a Double field has to be converted. A Double
				// value is multiplied by 1000, rounded to six places so that 12.345 does not come
				// out as 12344.999..., and cast to int with an overflow check, which truncates toward
				// zero, and the result is stored with Basecode.Mills. For example, 12.3456 becomes
				// 12345.6 and is stored as 12345 mills.
				var fldparam = Expression.Parameter(typeof(Field), "fld");
				// Order matters here. A field whose type, compared as an int, equals DoubleScalar
				// is converted before ConfirmType runs, so a Double field never throws. Otherwise
				// a PriceScalar field gives PriceValue, an ErrorScalar field gives Price.Zero
				// rather than null, and other types throw. The checked conversion throws
				// OverflowException outside int range: 3000000.0 becomes 3,000,000,000, which is
				// above 2,147,483,647.
				Expression<Func<Field, Price?>> genpriceparam =
					Expression.Lambda<Func<Field, Price?>>(
						Expression.Convert(
							Expression.Condition(
							Expression.Equal(
								Expression.Convert(
									Expression.Property(fldparam, typeof(Field).GetMethod("get_Type", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)),
								typeof(int)),
							Expression.Constant((int)FieldType.DoubleScalar)),
						Expression.New(
							typeof(Price).GetConstructor(
								System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null,
								new Type[] { typeof(int), typeof(Basecode) },
								null
								),
								Expression.ConvertChecked(
									Expression.Call(typeof(Math).GetMethod("Round", new Type[] { typeof(double), typeof(int) }),
									Expression.Multiply (
										Expression.Property(fldparam, typeof(Field).GetMethod("get_DoubleValue", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)),
										Expression.Constant(1000.0 )
									), Expression.Constant(6)),typeof(int)
									),
								Expression.Property(null, typeof(Basecode).GetMethod("get_Mills", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static, null, new Type[] { }, null))
							),
						Expression.Condition(
							Expression.Call(
								Expression.Constant(this), typeof(ExtensibleRecordFieldHelper).GetMethod("ConfirmType", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(Field), typeof(FieldType) }, null),
								fldparam, Expression.Constant(FieldType.PriceScalar)),
							Expression.Property(fldparam, typeof(Field).GetMethod("get_PriceValue", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)),
							Expression.Property(null, typeof(Price).GetMethod("get_Zero", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static, null, new Type[] { }, null))
							)),
						typeof(Price?)),
						fldparam);


				// The outer Convert turns the Price produced by either branch into the Price? the
				// property expects.
				return MakeSetFunction(genpriceparam, recordType);
			}
			else if (_prop.PropertyType == typeof(DateTime?))
			{
				// An ErrorScalar field sets DateTime.MinValue rather than null. A later Get
				// therefore returns a DateScalar Field holding MinValue.
				Expression<Func<Field, DateTime?>> gendateparam = (fld) => ConfirmType(fld, FieldType.DateScalar) ? (DateTime?)fld.DateValue : DateTime.MinValue;
				return MakeSetFunction(gendateparam, recordType);
			}
			else if (_prop.PropertyType == typeof(TimeSpan?))
			{
				// An ErrorScalar field sets TimeSpan.MinValue, so a later Get returns a TimeScalar
				// Field holding that value.
				Expression<Func<Field, TimeSpan?>> gentimeparam = (fld) => ConfirmType(fld, FieldType.TimeScalar) ? (TimeSpan?)fld.TimeValue : TimeSpan.MinValue;
				return MakeSetFunction(gentimeparam, recordType);
			}
			else if (_prop.PropertyType == typeof(ExtensibleRecord.EmptyObject))
			{
				// An EmptyScalar field sets a new EmptyObject, and an ErrorScalar field sets null.
				Expression<Func<Field, ExtensibleRecord.EmptyObject>> genemptyparam = (fld) => ConfirmType(fld, FieldType.EmptyScalar) ? new ExtensibleRecord.EmptyObject() : null;
				return MakeSetFunction(genemptyparam, recordType);
			}
			else if (_prop.PropertyType == typeof(FieldError?))
			{
				// ConfirmType tests the match first, so an ErrorScalar field stores its ErrorValue
				// here, and any other field type throws.
				Expression<Func<Field, FieldError?>> genfielderrorparam = (fld) => ConfirmType(fld, FieldType.ErrorScalar) ? (FieldError?)fld.ErrorValue : (FieldError)(-1);
				return MakeSetFunction(genfielderrorparam, recordType);
			}
			else if (_prop.PropertyType == typeof(byte[]))
			{
				// A BlobScalar field gives BlobValue, an ErrorScalar field gives null, and other
				// types throw.
				Expression<Func<Field, byte[]>> genbytesparam = (fld) => ConfirmType(fld, FieldType.BlobScalar, FieldType.BlobScalar) ? fld.BlobValue : null;
				return MakeSetFunction(genbytesparam, recordType);
			}
			else if (_prop.PropertyType == typeof(double[]))
			{
				// A lone DoubleScalar is wrapped in a one-element array before ConfirmType is
				// reached, so 2.5 sets new double[] { 2.5 }. A DoubleVec field gives its vector,
				// an ErrorScalar field gives null, and anything else throws.
				Expression<Func<Field, double[]>> gendoublearrayparam = (fld) =>
					fld.Type == FieldType.DoubleScalar ? new double[] { fld.DoubleValue } :
					ConfirmType(fld, FieldType.DoubleVec) ? fld.DoubleVectorValue :
					null;
				return MakeSetFunction(gendoublearrayparam, recordType);
			}
			else if (_prop.PropertyType == typeof(int[]))
			{
				// Same order as double[]: an IntScalar 7 becomes new int[] { 7 }, then IntVec,
				// then the error and throw cases.
				Expression<Func<Field, int[]>> genintarrayparam = (fld) =>
					fld.Type == FieldType.IntScalar ? new int[] { fld.IntValue } :
					ConfirmType(fld, FieldType.IntVec) ? fld.IntVectorValue :
					null;
				return MakeSetFunction(genintarrayparam, recordType);
			}
			else if (_prop.PropertyType == typeof(Price[]))
			{
				// A single PriceScalar is wrapped in a one-element array; no Double conversion
				// applies to Price arrays.
				Expression<Func<Field, Price[]>> genpricearrayparam = (fld) =>
					fld.Type == FieldType.PriceScalar ? new Price[] { fld.PriceValue } :
					ConfirmType(fld, FieldType.PriceVec) ? fld.PriceVectorValue :
					null;
				return MakeSetFunction(genpricearrayparam, recordType);
			}
			else if (_prop.PropertyType == typeof(string[]))
			{
				// A StringScalar is wrapped in a one-element array, so a null StringValue gives an
				// array containing null.
				Expression<Func<Field, string[]>> genstringarrayparam = (fld) =>
					fld.Type == FieldType.StringScalar ? new string[] { fld.StringValue } :
					ConfirmType(fld, FieldType.StringVec) ? fld.StringVectorValue :
					null;
				return MakeSetFunction(genstringarrayparam, recordType);
			}
			else if (_prop.PropertyType == typeof(DateTime[]))
			{
				// A DateScalar is wrapped in a one-element array, then DateVec, then the error and
				// throw cases.
				Expression<Func<Field, DateTime[]>> genaDateTimedateparam = (fld) =>
					fld.Type == FieldType.DateScalar ? new DateTime[] { fld.DateValue } :
					ConfirmType(fld, FieldType.DateVec) ? fld.DateVectorValue :
					null;
				return MakeSetFunction(genaDateTimedateparam, recordType);
			}
			else if (_prop.PropertyType == typeof(TimeSpan[]))
			{
				// A TimeScalar is wrapped in a one-element array, then TimeVec, then the error and
				// throw cases.
				Expression<Func<Field, TimeSpan[]>> genatimeparam = (fld) =>
					fld.Type == FieldType.TimeScalar ? new TimeSpan[] { fld.TimeValue } :
					ConfirmType(fld, FieldType.TimeVec) ? fld.TimeVectorValue :
					null;
				return MakeSetFunction(genatimeparam, recordType);
			}
			// The constructor builds the reader first, so a type that neither builder supports
			// fails at the reader's throw. This throw is reached only for a type the reader
			// accepts but this writer does not.
			throw new ToolkitException(string.Format("unsupported property type {0} used with MapField {1} for property {2}", _prop.PropertyType, _map.ID, _prop.Name));
		}

		/// <summary>
		/// Returns null for a property without a MapField, so callers must skip nulls. Otherwise it
		/// constructs the helper, which compiles both delegates and may throw ToolkitException.
		/// </summary>
		public static ExtensibleRecordFieldHelper GetHelper(PropertyInfo p, Type recordType)
		{
			// The as cast turns every other attribute into null, and FirstOrDefault skips those.
			// If several MapField attributes are present, only the first one returned is used.
			var map = p.GetCustomAttributes(true).Select(x => x as MapField).FirstOrDefault(x => x != null);
			if (map != null)
			{
				return new ExtensibleRecordFieldHelper(p, map, recordType);
			}
			return null;

		}
		
	}
}
