/*
 * Stores a user prompt as a JSON row keyed by the string form of its Type. Prompts of the same
 * type therefore map to the same key and overwrite each other's row.
 */
using Newtonsoft.Json;
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Repositories.DataObjects;

namespace PriteTec.Core.Helpers.Repository
{
    public static class UserPromptRespositoryExtension
    {
        public static UserPromptDataObject ToDataObject(this UserPrompt userPrompt)
        {
            return new UserPromptDataObject
            {
                Key = userPrompt.Type.ToString(),
                Value = JsonConvert.SerializeObject(userPrompt)
            };
        }

        /// <summary>
        /// Reads back the JSON written by ToDataObject; the key is not consulted.
        /// </summary>
        public static UserPrompt ToUserPrompt(this UserPromptDataObject dataObject)
        {
            return JsonConvert.DeserializeObject<UserPrompt>(dataObject.Value);
        }
    }
}
