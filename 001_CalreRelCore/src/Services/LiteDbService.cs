/*
 * Wraps one LiteDB collection for type T with synchronous insert, update, delete and upsert calls
 * that hand back their input. Each instance opens the same database file in the app data directory
 * in shared connection mode, so instances for several types can use one file. The collection is
 * taken with LiteDB's default name for T.
 */
using CalreRel.Core.AppContext;
using LiteDB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using Xamarin.Essentials;

namespace CalreRel.Core.Services
{
    public partial class LiteDbService<T>
    {
        private readonly ILiteCollection<T> _collection;

        public LiteDbService()
        {
            var db = new LiteDatabase(new ConnectionString { Filename = Path.Combine(FileSystem.AppDataDirectory, "com.fenlavia.moya.db"), Connection = ConnectionType.Shared });
            _collection = db.GetCollection<T>();
        }

        public IEnumerable<T> All()
        {
            return _collection.FindAll();
        }

        public virtual T Add(T item)
        {
            _collection.Insert(item);
            return item;
        }

        public virtual T Update(T item)
        {
            _collection.Update(item);
            return item;
        }

        /// <summary>
        /// This is a delete for the specified item.
        /// </summary>
        /// <param name="item">Item to delete.</param>
        public virtual T DeleteItemAsync(T item)
        {
            try
            {
                // The key is read by mapping the item with the global BsonMapper and taking its
                // _id field. Exceptions are written to the console and rethrown unchanged.
                _collection.Delete(BsonMapper.Global.ToDocument(item)["_id"]);
            }
            catch (Exception exception)
            {
                System.Console.WriteLine(exception);
                throw;
            }

            return item;
        }

        public virtual void Delete(BsonValue item)
        {
            // Takes the raw id value instead of an item, for callers that only hold the key.
            _collection.Delete(item);
        }

        public virtual T Upsert(T item)
        {
            // this is an insert or an update depending on the state of the
            // item.
            try
            {
                // Upsert inserts when no document with the item's id exists and updates it
                // otherwise.
                _collection.Upsert(item);
            }
            catch (Exception exception)
            {
                System.Console.WriteLine(exception);
                throw;
            }

            return item;
        }

        public virtual IEnumerable<T> Upsert(IEnumerable<T> items)
        {
            // Each item is upserted separately. A lazily built sequence is enumerated here and
            // again by whoever reads the returned value.
            foreach (var t in items)
            {
                _collection.Upsert(t);
            }

            return items;
        }

        /// <summary>
        /// For List&lt;T&gt; arguments this overload is chosen over the IEnumerable one, so the
        /// caller gets a List back.
        /// </summary>
        public virtual List<T> Upsert(List<T> items)
        {
            foreach (var t in items)
            {
                _collection.Upsert(t);
            }

            return items;
        }


        public bool DeleteAll()
        {
            var count = _collection.DeleteAll();
            // Returns false for an already empty collection, so false does not by itself mean a
            // failure.
            return count > 0;
        }
    }
}
