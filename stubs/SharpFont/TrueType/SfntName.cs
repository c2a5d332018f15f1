// Stands in for SharpFont's SharpFont.TrueType.SfntName: one record of a face's SFNT 'name' table; the string
// stays in FreeType's memory.
using System;

namespace SharpFont.TrueType
{
    public class SfntName
    {
        private readonly Internal.SfntNameRec rec;

        internal SfntName(Internal.SfntNameRec rec)
        {
            this.rec = rec;
        }

        public PlatformId PlatformId
        {
            get { return (PlatformId)rec.platform_id; }
        }

        public ushort EncodingId
        {
            get { return rec.encoding_id; }
        }

        public ushort LanguageId
        {
            get { return rec.language_id; }
        }

        public ushort NameId
        {
            get { return rec.name_id; }
        }

        public IntPtr StringPtr
        {
            get { return rec.@string; }
        }

        public uint StringLen
        {
            get { return rec.string_len; }
        }
    }
}
