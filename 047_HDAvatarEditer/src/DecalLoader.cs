/*
 * Turns a decal configuration XML asset into a DecalInfo. The resource manager loads the asset
 * asynchronously, and the callback takes its first object as an XmlDocument. ReadDecalXml walks
 * the document's ResourceConfig children, and the filled DecalInfo goes to the caller's action
 * with the requested id, style and lod.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using System.Xml;

namespace HDAvatarEditer
{
    class DecalLoader : ResourceLoader<DecalInfo?>
    {
        public DecalLoader(bool isCacheLoaded)
        {
            isCacheLoadedResource = isCacheLoaded;
        }

        /// <summary>
        /// Declared with DecalInfo? to fit the base loader's resource type; when parsing succeeds,
        /// this path delivers a value, never null.
        /// </summary>
        public override void InvokeLoadRequest(ResId guid, string style, int lod, Action<ResId, string, int, DecalInfo?> action)
        {
            HDAvartarModule.HDModuleHandle.ResMgr.LoadAssetsAsyc(guid, style, lod, new ReLoadAssetCallBack((data) =>
            {
                // Only the first loaded object is read, and ReadDecalXml needs it to be an
                // XmlDocument whose root element is ResourceConfig.
                var doc = data[0] as XmlDocument;
                var info = ReadDecalXml(doc);
                action.Invoke(guid, style, lod, info);
            }));
        }

        private DecalInfo ReadDecalXml(XmlDocument xml)
        {
            // One DecalInfo collects values from every matching child. If the document holds
            // several DecalInfo or PicColor nodes, later ones overwrite fields set by earlier
            // ones.
            var decalinfo = new DecalInfo();
            XmlNodeList xmlResouceslist = xml.SelectSingleNode("ResourceConfig").ChildNodes;
            foreach (XmlNode node in xmlResouceslist)
            {
                if (node.Name == "DecalInfo")
                {
                    // GetAttribute returns an empty string for a missing attribute, so these
                    // checks keep the DecalInfo defaults for bodyPart, matIndex and layer when
                    // they are absent.
                    string value = ((XmlElement)node).GetAttribute("bodyPart");
                    if (value != "" && value.Length > 0)
                        decalinfo.BodyPart = value;

                    value = ((XmlElement)node).GetAttribute("matIndex");
                    if (value != "" && value.Length > 0)
                    {
                        // The emptiness check only covers absence: a non-numeric value still makes
                        // int.Parse throw a FormatException.
                        decalinfo.iMatIndex =
                            int.Parse(((XmlElement)node).GetAttribute("matIndex"));
                    }

                    value = ((XmlElement)node).GetAttribute("layer");
                    if (value != "" && value.Length > 0)
                    {
                        decalinfo.iLayer = int.Parse(((XmlElement)node).GetAttribute("layer"));
                    }

                    // These two names are copied without a check, so a missing attribute stores an
                    // empty string instead of keeping a default.
                    decalinfo.strAppliqueName = ((XmlElement)node).GetAttribute("AppliqueName");
                    decalinfo.strTwinklename = ((XmlElement)node).GetAttribute("Twinklename");

                    //Color
                    value = ((XmlElement)node).GetAttribute("Color");
                    if (!string.IsNullOrEmpty(value))
                    {
                        decalinfo.color = VariableConvert.GetColorValue(value);
                    }

                    // Each recognised child element fills one group of ranged settings, and
                    // unrecognised names fall to the default branch and are ignored. In a group,
                    // every listed numeric attribute must be present, because GetAttribute gives
                    // an empty string for a missing one and float.Parse throws on it.
                    foreach (XmlNode subnode in node.ChildNodes)
                    {
                        switch (subnode.Name)
                        {
                            case "AlphaValue":
                                // float.Parse uses the invariant culture, so a value like "0.5"
                                // reads the same whatever the system's decimal separator is.
                                decalinfo.AlphaValue =
                                    float.Parse(((XmlElement)subnode).GetAttribute("default").ToString(), CultureInfo.InvariantCulture);
                                decalinfo.AlphaMinValue =
                                    float.Parse(((XmlElement)subnode).GetAttribute("min").ToString(), CultureInfo.InvariantCulture);
                                decalinfo.AlphaMaxValue =
                                    float.Parse(((XmlElement)subnode).GetAttribute("max").ToString(), CultureInfo.InvariantCulture);
                                break;
                            case "Picmassage":
                                decalinfo.fPicWidth =
                                    float.Parse(((XmlElement)subnode).GetAttribute("width").ToString(), CultureInfo.InvariantCulture);
                                decalinfo.fPicHeight =
                                    float.Parse(((XmlElement)subnode).GetAttribute("height").ToString(), CultureInfo.InvariantCulture);
                                decalinfo.fPicResolutionRatio =
                                    float.Parse(((XmlElement)subnode).GetAttribute("resolutionratio").ToString(), CultureInfo.InvariantCulture);
                                break;

                            case "Twinkle":
                                decalinfo.fTwinkleValue =
                                    float.Parse(((XmlElement)subnode).GetAttribute("default").ToString(), CultureInfo.InvariantCulture);
                                decalinfo.fTwinkleMinValue =
                                    float.Parse(((XmlElement)subnode).GetAttribute("min").ToString(), CultureInfo.InvariantCulture);
                                decalinfo.fTwinkleMaxValue =
                                    float.Parse(((XmlElement)subnode).GetAttribute("max").ToString(), CultureInfo.InvariantCulture);
                                break;

                            // Position is split over the PositionX and PositionY elements. Each
                            // sets one component of the min, max and default vectors, and a
                            // component no element sets keeps its earlier value.
                            case "PositionX":
                                decalinfo.positionMinValue.x =
                                    float.Parse(((XmlElement)subnode).GetAttribute("min").ToString(), CultureInfo.InvariantCulture);
                                decalinfo.positionMaxValue.x =
                                    float.Parse(((XmlElement)subnode).GetAttribute("max").ToString(), CultureInfo.InvariantCulture);
                                decalinfo.positionValue.x =
                                    float.Parse(((XmlElement)subnode).GetAttribute("default").ToString(), CultureInfo.InvariantCulture);
                                break;
                            case "PositionY":
                                decalinfo.positionMinValue.y =
                                    float.Parse(((XmlElement)subnode).GetAttribute("min").ToString(), CultureInfo.InvariantCulture);
                                decalinfo.positionMaxValue.y =
                                    float.Parse(((XmlElement)subnode).GetAttribute("max").ToString(), CultureInfo.InvariantCulture);
                                decalinfo.positionValue.y =
                                    float.Parse(((XmlElement)subnode).GetAttribute("default").ToString(), CultureInfo.InvariantCulture);
                                break;

                            // Rotation and Scale store two-component vectors parsed by
                            // VariableConvert.stringToVec2. Rotation also reads its point
                            // attribute into decalinfo.point.
                            case "Rotation":
                                string vstr = ((XmlElement)subnode).GetAttribute("default");
                                decalinfo.rotationValue = VariableConvert.stringToVec2(vstr);
                                vstr = ((XmlElement)subnode).GetAttribute("min");
                                decalinfo.rotationMinValue = VariableConvert.stringToVec2(vstr);
                                vstr = ((XmlElement)subnode).GetAttribute("max");
                                decalinfo.rotationMaxValue = VariableConvert.stringToVec2(vstr);
                                vstr = ((XmlElement)subnode).GetAttribute("point");
                                decalinfo.point = VariableConvert.stringToVec2(vstr);
                                break;
                            case "Scale":
                                vstr = ((XmlElement)subnode).GetAttribute("default");
                                decalinfo.scaleValue = VariableConvert.stringToVec2(vstr);
                                vstr = ((XmlElement)subnode).GetAttribute("min");
                                decalinfo.scaleMinValue = VariableConvert.stringToVec2(vstr);

                                vstr = ((XmlElement)subnode).GetAttribute("max");
                                decalinfo.scaleMaxValue = VariableConvert.stringToVec2(vstr);
                                break;
                            // Texture names are copied as plain strings, and any attribute the
                            // element lacks becomes an empty string.
                            case "DecalTexName":
                                decalinfo.decalName = ((XmlElement)subnode).GetAttribute("decalName");
                                decalinfo.normalName = ((XmlElement)subnode).GetAttribute("normalName");
                                decalinfo.specName = ((XmlElement)subnode).GetAttribute("specName");
                                decalinfo.oldName = ((XmlElement)subnode).GetAttribute("oldName");
                                break;
                            default:
                                break;
                        }
                    }
                }


                //PicColor输出颜色设置
                if (node.Name == "PicColor")
                {
                    // A fresh list is built for each PicColor node and replaces picColor, so
                    // colours from several nodes are not merged.
                    List<Color> picColorList = new List<Color>();
                    foreach (XmlNode subNode in node)
                    {
                        // Each child is cast to XmlElement, so PicColor is expected to hold only
                        // elements. Children with an empty color attribute are skipped, so list
                        // positions count only the coloured children.
                        string slotLayerValue = ((XmlElement)subNode).GetAttribute("color");
                        if (slotLayerValue.Length > 0)
                        {
                            Color color = VariableConvert.GetColorValue(slotLayerValue);
                            picColorList.Add(color);
                        }
                    }
                    decalinfo.picColor = picColorList;
                }

            }
            // Returned even when no DecalInfo node was found; it then holds only the values it was
            // constructed with.
            return (decalinfo);
        }

        public override void Release(DecalInfo? Resource)
        {
            Resource = null;
        }

    }
}
