/*
 * Represents formatted text as an ordered array of items, each tagged with a kind. Subclasses add
 * a string, int, float or colour payload, so readers must check Type or the runtime class before
 * reading a value.
 */
using System;
using Microsoft.Xna.Framework;

namespace BefuddledBearsSettings
{
    public enum SettingsFancyTextItemType
    {
        Text = 0x00,
        Sprite = 0x01,
        NewLine = 0x02,
        LineHeightFont = 0x03,
        LineHeightVar = 0x04,
        TextColor = 0x05,
        Font = 0x06,
        Sheet = 0x07,
        Justify = 0x08
    }

    public class SettingsFancyText
    {
        public int ID;
        public SettingsFancyTextItem[] Items;
    }

    public class SettingsFancyTextItem
    {
        /// <summary>
        /// The base class carries no payload. Type alone does not fix which subclass an item uses,
        /// and no pairing of kind to payload class is declared here.
        /// </summary>
        public SettingsFancyTextItemType Type;
    }

    public class SettingsFancyTextItemString : SettingsFancyTextItem
    {
        public string String;
    }

    public class SettingsFancyTextItemInt : SettingsFancyTextItem
    {
        public int Number;
    }

    public class SettingsFancyTextItemFloat : SettingsFancyTextItem
    {
        public float Number;
    }

    public class SettingsFancyTextItemColor : SettingsFancyTextItem
    {
        public Color Color;
    }
}
