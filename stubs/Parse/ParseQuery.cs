// Stand-in for the Parse client and the game's server (Parse): ParseQuery, run against the in-memory server's rows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    /// <summary>An immutable query: every Where/Order/Limit call returns a new query.</summary>
    public class ParseQuery<T> where T : ParseObject
    {
        const int DefaultLimit = 100, MaxLimit = 1000;

        readonly List<Func<ParseRow, bool>> filters = new List<Func<ParseRow, bool>>();
        readonly List<KeyValuePair<string, bool>> order = new List<KeyValuePair<string, bool>>(); // key, descending
        List<string> select;
        readonly List<string> include = new List<string>();
        int? limit;
        int skip;

        public ParseQuery(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; private set; }

        ParseQuery<T> Copy(Action<ParseQuery<T>> change)
        {
            var copy = new ParseQuery<T>(ClassName) { limit = limit, skip = skip, select = select?.ToList() };
            copy.filters.AddRange(filters);
            copy.order.AddRange(order);
            copy.include.AddRange(include);
            change(copy);
            return copy;
        }

        ParseQuery<T> Where(Func<ParseRow, bool> filter) => Copy(q => q.filters.Add(filter));

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            object wire = ParseCodec.Encode(value);
            return Where(row =>
            {
                object field = row.GetField(key);
                return ParseCodec.AreEqual(field, wire) || (field is List<object> list && list.Any(item => ParseCodec.AreEqual(item, wire)));
            });
        }

        public ParseQuery<T> WhereNotEqualTo(string key, object value)
        {
            ParseQuery<T> equal = new ParseQuery<T>(ClassName).WhereEqualTo(key, value);
            return Where(row => !equal.Matches(row));
        }

        public ParseQuery<T> WhereGreaterThan(string key, object value) => WhereCompare(key, value, c => c > 0);
        public ParseQuery<T> WhereGreaterThanOrEqualTo(string key, object value) => WhereCompare(key, value, c => c >= 0);
        public ParseQuery<T> WhereLessThanOrEqualTo(string key, object value) => WhereCompare(key, value, c => c <= 0);

        ParseQuery<T> WhereCompare(string key, object value, Func<int, bool> accept)
        {
            object wire = ParseCodec.Encode(value);
            return Where(row =>
            {
                object field = row.GetField(key);
                int? c = field == null ? null : ParseCodec.Compare(field, wire);
                return c.HasValue && accept(c.Value);
            });
        }

        public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
        {
            List<object> wire = values.Select(v => ParseCodec.Encode(v)).ToList();
            return Where(row => wire.Any(v => ParseCodec.AreEqual(row.GetField(key), v)));
        }

        /// <summary>Rows that match this query or any of <paramref name="others"/> (their order/limit are not used).</summary>
        public ParseQuery<T> Or(params ParseQuery<T>[] others)
        {
            List<ParseQuery<T>> all = new List<ParseQuery<T>> { this };
            all.AddRange(others);
            var result = new ParseQuery<T>(ClassName);
            result.filters.Add(row => all.Any(q => q.Matches(row)));
            return result;
        }

        public ParseQuery<T> OrderByDescending(string key) => Copy(q => { q.order.Clear(); q.order.Add(new KeyValuePair<string, bool>(key, true)); });

        public ParseQuery<T> Limit(int count) => Copy(q => q.limit = count);

        /// <summary>Limits the returned fields to the selected keys (calls add up).</summary>
        public ParseQuery<T> Select(string key) => Copy(q => (q.select ?? (q.select = new List<string>())).Add(key));

        internal bool Matches(ParseRow row) => filters.All(f => f(row));

        List<ParseRow> Run(bool paged)
        {
            IEnumerable<ParseRow> rows = ParseStore.All(ClassName).Where(Matches);
            if (order.Count > 0)
            {
                var sorted = rows.ToList();
                sorted.Sort((a, b) =>
                {
                    foreach (var key in order)
                    {
                        int c = ParseCodec.Compare(a.GetField(key.Key), b.GetField(key.Key)) ?? 0;
                        if (c != 0) return key.Value ? -c : c;
                    }
                    return 0;
                });
                rows = sorted;
            }
            if (paged)
                rows = rows.Skip(skip).Take(Math.Min(limit ?? DefaultLimit, MaxLimit));
            return rows.ToList();
        }

        T ToClient(ParseRow row) => (T)ParseObject.FromRow(row, select, include);

        public Task<IEnumerable<T>> FindAsync() =>
            ParseServerStandIn.Request(() => (IEnumerable<T>)Run(true).Select(ToClient).ToList());

        public Task<T> FirstOrDefaultAsync() =>
            ParseServerStandIn.Request(() => Run(true).Take(1).Select(ToClient).FirstOrDefault());

        public Task<T> FirstAsync() => ParseServerStandIn.Request(() =>
        {
            ParseRow row = Run(true).FirstOrDefault();
            if (row == null)
                throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "No results matched the query.");
            return ToClient(row);
        });

        public Task<T> GetAsync(string objectId) => ParseServerStandIn.Request(() =>
        {
            ParseRow row = ParseStore.Get(ClassName, objectId);
            if (row == null || !Matches(row))
                throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");
            return ToClient(row);
        });

        public Task<int> CountAsync() => ParseServerStandIn.Request(() => Run(false).Count);
    }
}
