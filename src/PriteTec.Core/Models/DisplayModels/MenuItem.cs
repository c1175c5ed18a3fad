/*
 * Immutable menu entry: its MenuItemType, shown description, message key, icon and automation id
 * are all set once by the constructor and exposed as get-only properties.
 */
using PriteTec.Core.Models.Enums;

namespace PriteTec.Core.Models.DisplayModels
{
    public class MenuItem
    {
        public MenuItem(MenuItemType menuItemType, string description, string messageKey, string icon, string automationId)
        {
            MenuItemType = menuItemType;
            Description = description;
            MessageKey = messageKey;
            Icon = icon;
            AutomationId = automationId;
        }

        public MenuItemType MenuItemType { get; }
        
        public string Description { get; }

        public string MessageKey { get; }
        
        public string Icon { get; }

        public string AutomationId { get; }
    }
}
