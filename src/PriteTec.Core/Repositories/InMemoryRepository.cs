/*
 * Keeps data objects in an in-memory list behind the same repository interface as the SQLite
 * store, and matches items by their Key. Every method holds one semaphore for its whole body and
 * releases it in a finally block, so calls never interleave. The semaphore is static, so every
 * instance with the same T shares it.
 */
using PriteTec.Core.Repositories.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PriteTec.Core.Repositories
{
    public class InMemoryRepository<T> : IRepository<T> where T : IDataObject, new()
    {
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private readonly List<T> _items;

        public InMemoryRepository()
        {
            _items = new List<T>();
        }

        public List<T> GetAll()
        {
            _semaphore.Wait();

            try
            {
                // Returns a copy, so callers can enumerate or change it without holding the lock.
                return _items.ToList();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public T Get(string key)
        {
            // A null or empty key returns default before the lock is taken.
            if(string.IsNullOrEmpty(key))
            {
                return default(T);
            }

            _semaphore.Wait();

            try
            {
                return _items.FirstOrDefault(x => x.Key == key);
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
                // Replacing removes the old item and appends the new one, so an updated item moves
                // to the end of the list.
                T existingItem = _items.FirstOrDefault(i => i.Key == item.Key);
                if (existingItem != null)
                {
                    _items.Remove(existingItem);
                }

                _items.Add(item);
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
                _items.RemoveAll(x => true);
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
                // With an unknown key nothing matches, so the list stays unchanged.
                var existingDocument = _items.FirstOrDefault(x => x.Key == key);
                _items.Remove(existingDocument);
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
                return _items.Count();
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }
}
