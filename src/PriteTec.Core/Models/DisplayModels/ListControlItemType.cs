/*
 * Kinds of list control rows; None is first, so a default value reads as None.
 */
using System;

namespace PriteTec.Core.Models.DisplayModels
{
    public enum ListControlItemType
    {
        None,
        Action,
        SubtitledAction,
        Toggle,
        Picker,
        Label,
        SubtitledLabel
    }
}
