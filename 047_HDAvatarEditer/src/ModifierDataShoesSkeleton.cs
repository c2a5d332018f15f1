/*
 * Names the shoe skeleton resource by guid for the modifier system, and reads and writes that guid
 * as XML. GetValue returns Single.Epsilon, the smallest positive float, CollectResources returns
 * null and CheckExist returns false.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace HDAvatarEditer
{

    public struct ModifierDataShoesSkeleton : IModifierData
    {
        public string ShoeSkeletonGuid;

        public bool isSingleValue()
        {
            return false;
        }

        public float GetValue()
        {
            return Single.Epsilon;
        }

        public MODIFIER_TYPE Type
        {
            get
            {
                return MODIFIER_TYPE.ShoesSkeleton;
            }
        }

        /// <summary>
        /// Yields the enum member's name, ShoesSkeleton.
        /// </summary>
        public string Name
        {
            get
            {
                return this.Type.ToString();
            }
        }

        /// <summary>
        /// Writes into a new ModifierData_ShoesSkeleton child element of parentnode; Deserialize
        /// reads it back in place through ref this.
        /// </summary>
        public void Serialize(XmlNode parentnode)
        {
            var doc = parentnode.OwnerDocument;

            var tipnode = doc.CreateElement("ModifierData_ShoesSkeleton");
            parentnode.AppendChild(tipnode);
            SerializeHelper.SerializeXML(this, tipnode);
        }

        public void Deserialize(XmlNode node)
        {

            SerializeHelper.DeserializeXML(ref this, node);
        }

        public System.Collections.Generic.List<ResId> CollectResources(string styleName,CharacterInfo info)
        {
            return null;
        }

        public bool CheckExist(CharacterBase C)
        {
            return false;
        }
    }
}
