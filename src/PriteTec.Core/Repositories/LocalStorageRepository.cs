/*
 * Stores data objects in SQLite, one table per T, through a connection taken once from the
 * database client. Each method holds a static semaphore for the whole call. Every instance with
 * the same T shares that semaphore, so calls on one table run one at a time. Inserts and
 * delete-all run in a transaction that rolls back and rethrows on failure.
 */
using PriteTec.Core.Clients;
using PriteTec.Core.Repositories.DataObjects;
using System.Collections.Generic;
using System.Threading;

namespace PriteTec.Core.Repositories
{
    public class LocalStorageRepository<T> : IRepository<T> where T : IDataObject, new()
    {
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private readonly SQLite.SQLiteConnection _db;

        public LocalStorageRepository(IDatabaseClient databaseClient)
        {
            _db = databaseClient.Get();
        }

        public List<T> GetAll()
        {
            _semaphore.Wait();

            try
            {
                return _db.Table<T>().ToList();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public T Get(string key)
        {
            _semaphore.Wait();

            try
            {
                // Looks up by primary key. sqlite-net's Find returns default when no row matches,
                // and callers treat that as missing.
                return _db.Find<T>(key);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public void InsertOrUpdate(T item)
        {
            _semaphore.Wait();

            try
            {
                _db.BeginTransaction();

                // InsertOrReplace keys on the [PrimaryKey] column, so a row with the same Key is
                // overwritten rather than duplicated.
                _db.InsertOrReplace(item);

                _db.Commit();
            }
            catch (System.Exception)
            {
                // Rolling back before rethrowing leaves the connection outside a transaction for
                // the next call.
                _db.Rollback();
                throw;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public void RemoveAll()
        {
            _semaphore.Wait();

            try
            {
                _db.BeginTransaction();

                _db.DeleteAll<T>();

                _db.Commit();
            }
            catch (System.Exception)
            {
                _db.Rollback();
                throw;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public void Remove(string key)
        {
            _semaphore.Wait();

            try
            {
                _db.Delete<T>(key);
                _db.Commit();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public int Count()
        {
            _semaphore.Wait();

            try
            {
                return _db.Table<T>().Count();
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }
}
