/*
 * Attribute holding a menu path and an integer of platform flags, which default to ANY_PLATFORM
 * unless a value is passed to the second constructor.
 */
using System;

namespace RenleNix.FrameworkAttribute
{
    public class FrameworkMenuItemAttribute : Attribute
    {
        /// <summary>
        /// Each member is a distinct single bit, so several can be OR-ed together into
        /// platformSetting.
        /// </summary>
        public enum Platform
        {
            ANY_PLATFORM = 1 << 1,
            EXCLUDE_EDITOR = 1 << 2,
            EXCLUDE_STANDALONE = 1 << 3,
            EXCLUDE_ANDROID = 1 << 4,
            EXCLUDE_IOS = 1 << 5
        }
        public string menuPath { get; protected set; }
        public int platformSetting;

        public FrameworkMenuItemAttribute(string value)
        {
            menuPath = value;
            platformSetting = (int)Platform.ANY_PLATFORM;
        }

        public FrameworkMenuItemAttribute(string value, int platformSetting = (int)Platform.ANY_PLATFORM)
        {
            menuPath = value;
            this.platformSetting = platformSetting;
        }
    }
}
