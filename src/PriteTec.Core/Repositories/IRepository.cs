/*
 * Generic store contract keyed by string: fetch, insert-or-update, remove and count items of type
 * T.
 */
using PriteTec.Core.Repositories.DataObjects;
using SQLite;
using System.Collections.Generic;

namespace PriteTec.Core.Repositories
{
    public interface IRepository<T>
    {
        List<T> GetAll();
        T Get(string key);
        void InsertOrUpdate(T item);
        void RemoveAll();
        void Remove(string key);
        int Count();
    }
}
