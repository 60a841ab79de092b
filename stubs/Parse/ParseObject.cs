// Stand-in for the Parse client and the game's server (Parse): ParseObject, a row of a class kept on the in-memory server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseObject
    {
        // Local field values, as set by the caller or as last read from the server.
        internal readonly Dictionary<string, object> data = new Dictionary<string, object>();
        // Changes not yet saved: key -> new value.
        internal readonly Dictionary<string, object> operations = new Dictionary<string, object>();
        internal bool dataAvailable = true;

        public ParseObject(string className)
        {
            if (string.IsNullOrEmpty(className))
                throw new ArgumentException("A ParseObject needs a class name.");
            ClassName = className;
        }

        public string ClassName { get; private set; }
        public string ObjectId { get; set; }
        public DateTime? CreatedAt { get; internal set; }
        public DateTime? UpdatedAt { get; internal set; }

        public static ParseObject Create(string className) => className == ParseUser.UserClassName ? new ParseUser() : new ParseObject(className);

        /// <summary>A reference to a stored object whose fields are not loaded (fetch it to read them).</summary>
        public static ParseObject CreateWithoutData(string className, string objectId)
        {
            ParseObject obj = Create(className);
            obj.ObjectId = objectId;
            obj.dataAvailable = false;
            return obj;
        }

        public static ParseQuery<ParseObject> GetQuery(string className) => new ParseQuery<ParseObject>(className);

        void CheckData()
        {
            if (!dataAvailable)
                throw new InvalidOperationException("ParseObject has no data; call FetchIfNeededAsync first.");
        }

        public object this[string key]
        {
            get
            {
                CheckData();
                object value;
                if (!data.TryGetValue(key, out value))
                    throw new KeyNotFoundException("Key '" + key + "' not found in ParseObject.");
                return value;
            }
            set
            {
                data[key] = value;
                operations[key] = value;
            }
        }

        public T Get<T>(string key) => (T)ParseCodec.ConvertTo(this[key], typeof(T));

        public bool TryGetValue<T>(string key, out T result)
        {
            object value;
            if (dataAvailable && data.TryGetValue(key, out value))
            {
                try
                {
                    result = (T)ParseCodec.ConvertTo(value, typeof(T));
                    return true;
                }
                catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
                {
                }
            }
            result = default(T);
            return false;
        }

        public bool ContainsKey(string key)
        {
            CheckData();
            return data.ContainsKey(key);
        }

        public bool HasSameId(ParseObject other) =>
            other != null && ObjectId != null && ClassName == other.ClassName && ObjectId == other.ObjectId;

        /// <summary>Sends the unsaved changes; a new object gets its id and dates from the server.</summary>
        public Task SaveAsync() => ParseServerStandIn.Request(() => { Save(); return true; });

        internal void Save()
        {
            // Objects referenced by this one are saved first, as the real client does.
            foreach (object value in operations.Values.ToList())
                foreach (ParseObject child in Children(value))
                    if (child.ObjectId == null)
                        child.Save();
            OnSaving();
            ParseRow row;
            if (ObjectId == null)
            {
                row = ParseStore.Insert(ClassName, null);
                ObjectId = row.ObjectId;
            }
            else
            {
                row = ParseStore.Get(ClassName, ObjectId);
                if (row == null)
                    throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");
                row.UpdatedAt = ParseServerStandIn.UtcNow;
            }
            foreach (var op in operations)
            {
                row.Fields[op.Key] = ParseCodec.Encode(op.Value);
            }
            operations.Clear();
            Load(row, null, null);
        }

        /// <summary>Called before the fields are written; ParseUser checks its sign-up state here.</summary>
        internal virtual void OnSaving() { }

        static IEnumerable<ParseObject> Children(object value)
        {
            if (value is ParseObject obj)
                yield return obj;
            else if (value is System.Collections.IEnumerable items && !(value is string))
                foreach (object item in items)
                    foreach (ParseObject child in Children(item is System.Collections.DictionaryEntry entry ? entry.Value : item))
                        yield return child;
        }

        /// <summary>Reloads every field from the server, dropping unsaved changes.</summary>
        public Task<ParseObject> FetchAsync() => ParseServerStandIn.Request(() => Fetch());

        public Task<ParseObject> FetchIfNeededAsync() => dataAvailable ? Task.FromResult(this) : FetchAsync();

        ParseObject Fetch()
        {
            if (ObjectId == null)
                throw new ParseException(ParseException.ErrorCode.MissingObjectId, "Cannot fetch an object without an id.");
            ParseRow row = ParseStore.Get(ClassName, ObjectId);
            if (row == null)
                throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");
            operations.Clear();
            Load(row, null, null);
            return this;
        }

        /// <summary>Copies a server row into this object (only <paramref name="select"/> keys when given;
        /// pointers in <paramref name="include"/> come with their data).</summary>
        internal void Load(ParseRow row, ICollection<string> select, ICollection<string> include)
        {
            ObjectId = row.ObjectId;
            CreatedAt = row.CreatedAt;
            UpdatedAt = row.UpdatedAt;
            data.Clear();
            foreach (var field in row.Fields)
                if (select == null || select.Contains(field.Key))
                    data[field.Key] = ParseCodec.ToClient(field.Value, include != null && include.Contains(field.Key));
            dataAvailable = true;
        }

        internal static ParseObject FromRow(ParseRow row, ICollection<string> select, ICollection<string> include)
        {
            ParseObject obj = Create(row.ClassName);
            obj.Load(row, select, include);
            return obj;
        }
    }
}
