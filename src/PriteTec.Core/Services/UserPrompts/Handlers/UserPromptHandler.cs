/*
 * Runs prompt receivers one after another in the order passed to the constructor, awaiting each
 * one. CanContinue is checked before every receiver, so a receiver that sets it false stops all
 * the rest.
 */
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.DisplayModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PriteTec.Core.Services.UserPrompts.Handlers
{
    public class UserPromptHandler : IUserPromptHandler
    {
        private readonly IList<IUserPromptReceiver> _userPromptReceivers;

        public UserPromptHandler(params IUserPromptReceiver[] receivers)
        {
            _userPromptReceivers = receivers;
        }

        public async Task Handle(UserPromptNotificationFlow flow)
        {
            foreach(var receiver in _userPromptReceivers)
            {
                if(!flow.CanContinue)
                {
                    break;
                }

                await receiver.Handle(flow);
            }
        }
    }
}
