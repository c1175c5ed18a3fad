/*
 * Key-value row stored in SQLite for user prompts, with a unique primary-key string.
 */
using SQLite;

namespace PriteTec.Core.Repositories.DataObjects
{
    public class UserPromptDataObject : IDataObject
    {
        [PrimaryKey]
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
