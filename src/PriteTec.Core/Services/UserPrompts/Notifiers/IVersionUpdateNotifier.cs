/*
 * A prompt notifier that also carries a settable version-update severity.
 */
using PriteTec.Api.Mobile.Client.Contracts;

namespace PriteTec.Core.Services.UserPrompts.Notifiers;

public interface IVersionUpdateNotifier : IUserPromptNotifier
{
    Severity VersionUpdateSeverity { get; set; }
}
