/*
 * Describes a shoe mesh delta modifier by name, weight and blend shape index, and reads and writes
 * itself as XML. Its value, resource list and existence check are fixed: GetValue is always 100,
 * CollectResources returns null and CheckExist returns false.
 */
using System;
using System.Xml;

namespace HDAvatarEditer
{

    public struct ModifierDataShoesMeshDelta : IModifierData
    {
        public string MeshDeltaName;
        public float weight;
        public float BSIndex;
        public bool isSingleValue()
        {
            return false;
        }

        public float GetValue()
        {
            return 100f;
        }

        public MODIFIER_TYPE Type
        {
            get
            {
                return MODIFIER_TYPE.ShoesMeshDelta;
            }
        }

        /// <summary>
        /// A delta named heel gives the name heel_1.
        /// </summary>
        public string Name
        {
            get
            {
                return string.Format("{0}_1",MeshDeltaName);
            }
        }

        /// <summary>
        /// Appends a ModifierData_ShoesMeshDelta element under parentnode and lets SerializeHelper
        /// write the fields into it.
        /// </summary>
        public void Serialize(XmlNode parentnode)
        {
            var doc = parentnode.OwnerDocument;

            var tipnode = doc.CreateElement("ModifierData_ShoesMeshDelta");
            parentnode.AppendChild(tipnode);
            SerializeHelper.SerializeXML(this, tipnode);

        }

        /// <summary>
        /// Fills this struct in place through ref this from the given node.
        /// </summary>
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
