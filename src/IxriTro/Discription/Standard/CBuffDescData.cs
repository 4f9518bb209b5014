/*
 * Describes a buff attached to an action, deserialised from CSON: its type, target, timing,
 * category and icon, plus an optional BuffId that links it to database defaults. param holds a
 * CSON node that is kept out of serialisation and filled by the reader.
 */
using UnityEngine;

namespace IxriTro.Discription.Standard
{
    public class CBuffDescData
    {
        public enum CategoryType
        {
            NONE,
            UNIT_PROPERTY,
            BUFF,
        }

        public enum BuffTiming
        {
            AFTER,
            BEFORE,
            GAME_START
        }

        public enum Target
        {
            SELF,
            TARGET,
            ENEMY,
            ALLY
        }

        [CSONSerialization("Type")]
        public string type;

        [CSONSerialization("Target")]
        public Target target;

        [CSONSerialization("BuffId")]
        public string buffId;

        [CSONSerialization("Time")]
        public BuffTiming time;

        [CSONSerialization("BuffDescId")]
        public string BuffDescId;

        [CSONSerialization("Category")]
        public CategoryType Category;

        /// <summary>
        /// This value is the sprite board name unless the node supplies another.
        /// </summary>
        [CSONSerialization("IconSpriteBoard")]
        public string IconSpriteBoard = "_sprite_BuffIcon";

        [CSONSerialization("Icon")]
        public string Icon;

        /// <summary>
        /// Excluded from CSON serialisation. ReadBuffDescData sets it to the raw or merged node.
        /// </summary>
        [IgnoreInCSONSerialization]
        public CSON param;
    }
}
