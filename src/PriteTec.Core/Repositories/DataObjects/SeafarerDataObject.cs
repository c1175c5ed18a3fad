/*
 * Key-value row stored in SQLite for seafarer data, with a unique primary-key string.
 */
using SQLite;

namespace PriteTec.Core.Repositories.DataObjects
{
    public class SeafarerDataObject : IDataObject
    {
        [PrimaryKey]
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
