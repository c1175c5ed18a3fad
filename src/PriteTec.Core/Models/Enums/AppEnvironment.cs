/*
 * None comes first, so an unset value reads as None rather than as a real environment.
 */
namespace PriteTec.Core.Models.Enums
{
	public enum AppEnvironment
	{
		None,
		Develop,
		Staging,
		Live
	}
}
