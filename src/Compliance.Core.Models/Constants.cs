/*
 * JSON Schema texts for test configurations, one per test basis. Each allows an object with only
 * its listed properties, since additionalProperties is false. Numbers must be multiples of 0.01,
 * which limits them to two decimal places, and the check flags are booleans. The texts use single
 * quotes rather than the double quotes of standard JSON, so whatever reads them must accept that.
 */
namespace Compliance.Core.Models;

public class Constants
{
    /// <summary>
    /// minTotalRestInSevenDays is defined but not required, so an MLC configuration may leave it
    /// out. The other seven properties must all be present.
    /// </summary>
    public const string MlcSchemaJson = @"{
            'type': 'object',
            'properties': {
                'minTotalRestInSevenDays': {'type': 'number', 'multipleOf': 0.01},
                'maxTotalWorkInSevenDays': {'type': 'number', 'multipleOf': 0.01},
                'maxTotalWorkInTwentyFourHours': {'type': 'number', 'multipleOf': 0.01},
                'minTotalRestInTwentyFourHours': {'type': 'number', 'multipleOf': 0.01},
                'minContRestInTwentyFourHours': {'type': 'number', 'multipleOf': 0.01},
                'checkOpa90': {'type': 'boolean'},
                'opa90MaxWorkInTwentyFourHours': {'type': 'number', 'multipleOf': 0.01},
                'opa90MaxWorkInSeventyTwoHours': {'type': 'number', 'multipleOf': 0.01}
            },
            'required': [
                'maxTotalWorkInSevenDays', 'maxTotalWorkInTwentyFourHours', 'minTotalRestInTwentyFourHours', 
                'minContRestInTwentyFourHours', 'checkOpa90', 'opa90MaxWorkInTwentyFourHours', 'opa90MaxWorkInSeventyTwoHours'
            ],
            'additionalProperties': false
        }";

    /// <summary>
    /// All eight properties are required. Unlike MLC, this schema has no plain work limits apart
    /// from the opa90 ones, and it adds the Zenlelin exception switch and its minimum rest.
    /// </summary>
    public const string StcwSchemaJson = @"{
            'type': 'object',
            'properties': {
                'minTotalRestInSevenDays': {'type': 'number', 'multipleOf': 0.01},
                'minTotalRestInTwentyFourHours': {'type': 'number', 'multipleOf': 0.01},
                'minContRestInTwentyFourHours': {'type': 'number', 'multipleOf': 0.01},
                'checkOpa90': {'type': 'boolean'},
                'opa90MaxWorkInTwentyFourHours': {'type': 'number', 'multipleOf': 0.01},
                'opa90MaxWorkInSeventyTwoHours': {'type': 'number', 'multipleOf': 0.01},
                'checkZenlelinException': {'type': 'boolean'},
                'zenlelinExceptionMinRest': {'type': 'number', 'multipleOf': 0.01}
            },
            'required': [
                'minTotalRestInSevenDays', 'minTotalRestInTwentyFourHours', 'minContRestInTwentyFourHours', 'checkOpa90', 
                'opa90MaxWorkInTwentyFourHours', 'opa90MaxWorkInSeventyTwoHours', 'checkZenlelinException', 'zenlelinExceptionMinRest'
            ],
            'additionalProperties': false
        }";

    /// <summary>
    /// The smallest schema: one 24-hour work limit plus the three opa90 properties, all required.
    /// </summary>
    public const string UsLw8104SchemaJson = @"{
            'type': 'object',
            'properties': {
                'maxTotalWorkInTwentyFourHours': {'type': 'number', 'multipleOf': 0.01},
                'checkOpa90': {'type': 'boolean'},
                'opa90MaxWorkInTwentyFourHours': {'type': 'number', 'multipleOf': 0.01},
                'opa90MaxWorkInSeventyTwoHours': {'type': 'number', 'multipleOf': 0.01}
            },
            'required': [
                'maxTotalWorkInTwentyFourHours', 'checkOpa90', 'opa90MaxWorkInTwentyFourHours', 'opa90MaxWorkInSeventyTwoHours'
            ],
            'additionalProperties': false
        }";
}
