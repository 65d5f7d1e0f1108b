// Stand-in server: the data file it serves, read once at its start. Plain text:
//
//   # a comment
//   [SERVICE/TOPIC TABLE]          starts a row of TABLE, which requests are answered from
//   [SERVICE/TOPIC TABLE update]   starts an update row, streamed to the advises it matches
//   NAME = value                   one field of the row: a name from the field table or a FID
//
// A value is read as the field table types the field: text, a number, a price (145.25), a date
// (2024-01-05), a time (09:30:00), a field error name; elements separated by '|' make a vector.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MitaTia.Api.Data;

namespace StandIn
{
    class Table
    {
        public string Service, Topic, Name;
        public readonly List<Row> Rows = new List<Row>();
        public readonly List<Row> Updates = new List<Row>();

        /// <summary>
        /// Whether any row or update row of the table carries the field.
        /// </summary>
        public bool Carries(int fid)
        {
            return Rows.Concat(Updates).Any(r => r.Cast<IField>().Any(f => f.FieldInfo.ID == fid));
        }
    }

    class DataFile
    {
        public readonly List<Table> Tables = new List<Table>();

        public static DataFile Load(string path)
        {
            var data = new DataFile();
            Row row = null;
            int n = 0;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                n++;
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                try
                {
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        string[] head = line.Substring(1, line.Length - 2).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        string[] st = head[0].Split('/');
                        if (st.Length != 2 || head.Length < 2 || head.Length > 3 || (head.Length == 3 && head[2] != "update"))
                            throw new FormatException("expected [SERVICE/TOPIC TABLE] or [SERVICE/TOPIC TABLE update]");
                        Table t = data.Find(st[0], st[1], head[1]);
                        if (t == null)
                            data.Tables.Add(t = new Table { Service = st[0], Topic = st[1], Name = head[1] });
                        row = new Row();
                        (head.Length == 3 ? t.Updates : t.Rows).Add(row);
                        continue;
                    }
                    int eq = line.IndexOf('=');
                    if (row == null || eq < 0)
                        throw new FormatException("expected NAME = value");
                    string name = line.Substring(0, eq).Trim();
                    int fid;
                    FieldInformation info = int.TryParse(name, out fid) ? FieldInformation.GetFieldInformation(fid, true) : FieldInformation.GetFieldInformation(name, false);
                    if (info == null)
                        throw new FormatException("no field " + name + " in the field table");
                    Field field = MakeField(info, info.Type, line.Substring(eq + 1).Trim());
                    // Written once here, so a value the wire format cannot carry shows at the start.
                    new DataBlock(new Row(field)).ConvertToBinary();
                    row.Add(field);
                }
                catch (Exception e)
                {
                    throw new FormatException(string.Format("{0}:{1}: {2}", path, n, e.Message), e);
                }
            }
            return data;
        }

        public Table Find(string service, string topic, string name)
        {
            return Tables.FirstOrDefault(t => Same(t.Service, service) && Same(t.Topic, topic) && Same(t.Name, name));
        }

        public bool Serves(string service, string topic)
        {
            return Tables.Any(t => Same(t.Service, service) && Same(t.Topic, topic));
        }

        public static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        static readonly Dictionary<FieldType, FieldType> Vectors = new Dictionary<FieldType, FieldType>
        {
            { FieldType.IntScalar, FieldType.IntVec }, { FieldType.LongScalar, FieldType.LongVec },
            { FieldType.DoubleScalar, FieldType.DoubleVec }, { FieldType.PriceScalar, FieldType.PriceVec },
            { FieldType.StringScalar, FieldType.StringVec }, { FieldType.DateScalar, FieldType.DateVec },
            { FieldType.TimeScalar, FieldType.TimeVec },
        };

        /// <summary>
        /// A field of the given type from its text, as the data file and the where-clauses write it.
        /// </summary>
        public static Field MakeField(FieldInformation info, FieldType type, string text)
        {
            string[] v = text.Split('|');
            // A list given for a scalar field is the vector of that type.
            if (v.Length > 1 && Vectors.ContainsKey(type))
                type = Vectors[type];
            switch (type)
            {
                case FieldType.IntVec: return new Field(info, type, v.Select(int.Parse).ToArray());
                case FieldType.LongVec: return new Field(info, type, v.Select(long.Parse).ToArray());
                case FieldType.DoubleVec: return new Field(info, type, v.Select(double.Parse).ToArray());
                case FieldType.PriceVec:
                    // A price vector has one base code: the finest that its elements are written in.
                    ushort bc = (ushort)v.Select(s => new Price(s)).OrderBy(p => p.Denominator).Last().BaseCode;
                    return new Field(info, type, v.Select(s => new Price(s, new Basecode(bc))).ToArray());
                case FieldType.StringVec: return new Field(info, type, v);
                case FieldType.DateVec: return new Field(info, type, v.Select(DateTime.Parse).ToArray());
                case FieldType.TimeVec: return new Field(info, type, v.Select(TimeSpan.Parse).ToArray());
                default: return new Field(info, type, text);
            }
        }
    }
}
