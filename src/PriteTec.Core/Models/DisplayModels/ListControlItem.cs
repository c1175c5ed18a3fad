/*
 * Describes one row of a list control: its kind, icon, label, subtitle, action text, picker items,
 * text colour and data. Factory methods fill in the kind and default the colour to "Black". Each
 * item can hold a callback that receives the current data; it runs whenever Data is set after
 * construction and whenever CallbackCommand executes. Whether an icon is present also decides the
 * label's grid column and span.
 */
using PriteTec.Core.Commands;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace PriteTec.Core.Models.DisplayModels
{
    public class ListControlItem
    {
        private object data;
        private ICommand _callbackCommand;

        public static ListControlItem CreateAction(string icon, string label, string action, object data, Action<object> callback)
            => new ListControlItem(ListControlItemType.Action, icon, label, null, action, null, data, "Black", callback);

        public static ListControlItem CreateAction(string icon, string label, string action, string textColor, object data, Action<object> callback)
            => new ListControlItem(ListControlItemType.Action, icon, label, null, action, null, data, textColor, callback);

        public static ListControlItem CreateSubtitledAction(string icon, string label, string subtitle, string action, string textColor, object data, Action<object> callback)
            => new ListControlItem(ListControlItemType.SubtitledAction, icon, label, subtitle, action, null, data, textColor, callback);

        public static ListControlItem CreateToggle(string label, object data, Action<object> callback)
            => new ListControlItem(ListControlItemType.Toggle, null, label, null, null, null, data, "Black", callback);

        public static ListControlItem CreatePicker(string label, List<object> items, object data, Action<object> callback)
            => new ListControlItem(ListControlItemType.Picker, null, label, null,  null, items, data, "Black", callback);

        public static ListControlItem CreateLabel(string icon, string label, string textColor)
            => new ListControlItem(ListControlItemType.Label, icon, label, null, null, null, null, textColor, null);

        public static ListControlItem CreateLabel(string label)
            => new ListControlItem(ListControlItemType.Label, null, label, null, null, null, null, "Black", null);

        public static ListControlItem CreateSubtitledLabel(string label, string subTitle, string textColor)
            => new ListControlItem(ListControlItemType.SubtitledLabel, null, label, subTitle, null, null, null, textColor, null);

        public ListControlItem(ListControlItemType type, string icon, string label, string subtitle, string action, List<object> items, object data, string textColor, Action<object> callback)
        {
            Type = type;
            Icon = icon;
            Label = label;
            Subtitle = subtitle;
            Action = action;
            // Data is assigned before Callback, so during construction Callback is still null and
            // the initial value does not trigger it.
            Data = data;
            TextColor = textColor;
            Callback = callback;
            Items = items;
        }

        public ListControlItemType Type { get; private set; }

        public string Icon { get; private set; }

        public string Label { get; private set; }

        public string Subtitle { get; private set; }

        public string Action { get; private set; }

        public  object Data
        {
            get => data;
            // Every later assignment passes the new value to Callback with no check for an
            // unchanged value, so assigning the same value again still invokes it.
            set
            {
                data = value;
                Callback?.Invoke(value);
            }
        }
        
        /// <summary>
        /// Built once on first access and then cached. Each execution reads Data at that moment, so
        /// it passes the latest value rather than the one present when the command was created.
        /// </summary>
        public ICommand CallbackCommand => _callbackCommand ?? (_callbackCommand = new AnonymousCommand(() => Callback?.Invoke(Data)));

        public List<object> Items { get; private set; }

        public string TextColor { get; private set; }

        public Action<object> Callback { get; }

        public bool IsIconVisible => !string.IsNullOrEmpty(Icon);

        /// <summary>
        /// With an icon, the label sits in column 1 and spans one column. Without one, it starts at
        /// column 0 and spans 2, taking over the icon's space.
        /// </summary>
        public int LabelColumn => string.IsNullOrEmpty(Icon) ? 0 : 1;

        public int LabelColumnSpan => string.IsNullOrEmpty(Icon) ? 2 : 1;
    }
}
