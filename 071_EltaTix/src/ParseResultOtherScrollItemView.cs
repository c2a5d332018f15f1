/*
 * Renders one row of a list of unsupported items. OnRefresh takes a ParseResultOtherItemData,
 * writes its page, property, alternative and localized type label into child Text components, and
 * fills the "SignFrame" preview area. Text items show their string in an input field, shortened
 * with an ellipsis by GetAdaptString to what fits. Other items show either an icon loaded from an
 * asset bundle by LoadAssetTexture, or a preview copied from the item's own scene objects (a
 * texture, a panel cloned by CreateImagePanel, or an SVG asset), which is then scaled to the
 * frame. Child objects are looked up by name on every refresh and must exist, or a
 * NullReferenceException follows.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 非轨道的其他不支持的item项
    /// </summary>
    internal class ParseResultOtherScrollItemView : UI.CustomScrollItemView
    {
        protected override void OnRefresh(UI.IScrollItemData viewData)
        {
            base.OnRefresh(viewData);

            // The base refresh runs first; a null or differently typed viewData makes this cast
            // yield null and raises ArgumentNullException.
            ParseResultOtherItemData itemData = viewData as ParseResultOtherItemData;
            if (itemData == null)
            {
                throw new System.ArgumentNullException(nameof(itemData));
            }

            // SignFrame holds both preview forms: SignText for text items and SignImg for every
            // other type, and the branches below activate one and hide the other.
            RectTransform signImgFrame = transform.Find("SignFrame") as RectTransform;
            InputField signText = signImgFrame.Find("SignText").GetComponent<InputField>();
            RectTransform signImage = signImgFrame.Find("SignImg").GetComponent<RectTransform>();
            Text pageText = transform.Find("Page").GetComponent<Text>();
            // Header and footer rows show a localized all-pages label instead of a page number.
            pageText.text = GetPage(itemData);

            Text propertyText = transform.Find("Property").GetComponent<Text>();
            propertyText.text = itemData.property;

            Text alternativeText = transform.Find("Alternative").GetComponent<Text>();
            alternativeText.text = itemData.alternative;

            Text itemType = transform.Find("ItemType").GetComponent<Text>();
            itemType.text = GetItemType(itemData.itemType);


            PriviZo.DataProvider.BaseData.BaseInstance itemIns = itemData.itemInstance;
            // Text items show their content in the input field, fitted to the field's Text
            // component so long content ends in an ellipsis.
            if (itemData.itemType == UnsupportedItemType.Text)
            {
                signText.gameObject.SetActive(true);
                signImage.gameObject.SetActive(false);
                if (itemIns != null && itemIns is PriviZo.FlyingText3D.ItemText.ItemText)
                {
                    PriviZo.FlyingText3D.ItemText.ItemText itemText = itemIns as PriviZo.FlyingText3D.ItemText.ItemText;
                    if (itemText != null)
                    {
                        // GetAdaptString returns null when the content is null or empty.
                        string adaptStr = GetAdaptString(signText.GetComponent<Text>(), itemText.itemDataText.Text);
                        signText.text = adaptStr;
                    }
                }
            }
            else
            {
                // The image path rebuilds SignImg from scratch on each refresh: scale back to 1,
                // remove the previous Graphic and remove old child objects.
                signText.gameObject.SetActive(false);
                signImage.gameObject.SetActive(true);
                // Reset so that rows which skip the fitting step below do not keep a scale set by
                // an earlier refresh.
                signImage.localScale = Vector3.one;
                Graphic oldGraphic = signImage.GetComponent<Graphic>();
                if (oldGraphic != null)
                {
                    // DestroyImmediate rather than Destroy: a GameObject can carry only one
                    // Graphic, and a deferred destroy would leave the old one in place, so the
                    // RawImage or SVGImage added below could not be attached in this same frame.
                    UnityEngine.Object.DestroyImmediate(oldGraphic);
                }
                for (int i = signImage.childCount - 1; i >= 0; i--)
                {
                    // Children, such as a panel cloned by CreateImagePanel, are removed with a
                    // deferred Destroy, so they stay under SignImg until the end of the frame.
                    UnityEngine.Object.Destroy(signImage.GetChild(i).gameObject);
                }
                if (itemData.itemType == UnsupportedItemType.Audio)
                {
                    RawImage rawImage = GetOrAddComponent<RawImage>(signImage.gameObject);
                    // The icon texture comes from the report-detail asset bundle, and
                    // SetNativeSize then sizes SignImg to the texture's pixel size.
                    LoadAssetTexture(rawImage, "icon_audio");
                }
                // Video, OLE, header and footer rows each get a fixed icon at native size and are
                // not fitted to the frame.
                if (itemData.itemType == UnsupportedItemType.Video)
                {
                    RawImage rawImage = GetOrAddComponent<RawImage>(signImage.gameObject);
                    LoadAssetTexture(rawImage, "icon_video");
                }
                else if (itemData.itemType == UnsupportedItemType.OLE)
                {
                    RawImage rawImage = GetOrAddComponent<RawImage>(signImage.gameObject);
                    LoadAssetTexture(rawImage, "icon_obj");
                }
                else if (itemData.itemType == UnsupportedItemType.Head)
                {
                    RawImage rawImage = GetOrAddComponent<RawImage>(signImage.gameObject);
                    LoadAssetTexture(rawImage, "icon_head");
                }
                else if (itemData.itemType == UnsupportedItemType.Foot)
                {
                    RawImage rawImage = GetOrAddComponent<RawImage>(signImage.gameObject);
                    LoadAssetTexture(rawImage, "icon_foot");
                }
                else
                {
                    // Scales the sign image so it fits the frame. If both frame/image ratios
                    // exceed 1 the image is smaller on both axes and grows by the smaller ratio;
                    // otherwise the smaller ratio is used as well. Example: frame 100x50 and image
                    // 200x50 give ratios 0.5 and 1, so the scale is 0.5.
                    System.Action adaptAction = new System.Action(() =>
                    {
                        // Reads sizeDelta when invoked, so callers must size SignImg first (native
                        // size, the copied panel size or the SVG bounds); a zero or negative width
                        // or height skips scaling.
                        float signImgWidth = signImage.sizeDelta.x;
                        float signImgHeight = signImage.sizeDelta.y;

                        if (signImgWidth > 0 && signImgHeight > 0)
                        {
                            float widthRatio = signImgFrame.sizeDelta.x / signImgWidth;
                            float heightRatio = signImgFrame.sizeDelta.y / signImgHeight;

                            float minRatio;
                            if (widthRatio > 1f && heightRatio > 1f)
                            {
                                minRatio = Mathf.Min(widthRatio, heightRatio);
                            }
                            else
                            {
                                minRatio = Mathf.Min(widthRatio, heightRatio);
                            }
                            signImage.localScale = new Vector3(minRatio, minRatio, 1f);
                        }
                    });
                    // Image items reuse the texture of the RawImage on the item's root; when there
                    // is no texture, SignImg is left empty.
                    if (itemIns is _3DPPT_IMAGE.ItemImageComp)
                    {
                        RawImage rawImage = itemIns.Root.GetComponent<RawImage>();
                        Texture texture = rawImage?.texture;
                        if (texture != null)
                        {
                            RawImage newImg = GetOrAddComponent<RawImage>(signImage.gameObject);
                            newImg.texture = texture;
                            // Native size gives SignImg the texture's pixel dimensions, which the
                            // ratios below compare with the frame.
                            newImg.SetNativeSize();
                            // With oleShowIcon set, an image smaller than the frame on both axes
                            // grows by the larger ratio, so it matches one axis and extends past
                            // the other unless the ratios are equal; otherwise the smaller ratio
                            // is used, as in adaptAction. Example: frame 100x50 and image 50x40
                            // give ratios 2 and 1.25, the scale is 2, and the image becomes
                            // 100x80.
                            if (itemData.oleShowIcon)
                            {
                                float signImgWidth = signImage.sizeDelta.x;
                                float signImgHeight = signImage.sizeDelta.y;
                                
                                if (signImgWidth > 0 && signImgHeight > 0)
                                {
                                    float widthRatio = signImgFrame.sizeDelta.x / signImgWidth;
                                    float heightRatio = signImgFrame.sizeDelta.y / signImgHeight;

                                    float minRatio;
                                    if (widthRatio > 1f && heightRatio > 1f)
                                    {
                                        minRatio = Mathf.Max(widthRatio, heightRatio);
                                    }
                                    else
                                    {
                                        minRatio = Mathf.Min(widthRatio, heightRatio);
                                    }
                                    signImage.localScale = new Vector3(minRatio, minRatio, 1f);
                                }
                            }
                            else
                            {
                                adaptAction();
                            }
                        }
                    }
                    else
                    {
                        // Chart, table and formula items get a preview only when their item data
                        // reports IsRealItem as false; otherwise SignImg stays empty.
                        if (itemData.itemType == UnsupportedItemType.Chart)
                        {
                            if (itemIns is PriviZo.ThreeDChart.ItemChart)
                            {
                                PriviZo.ThreeDChart.ItemChart itemChart = itemIns as PriviZo.ThreeDChart.ItemChart;
                                PriviZo.ThreeDChart.ItemDataChart itemDataBase = itemChart.ItemDataChart;
                                if (!itemDataBase.IsRealItem)
                                {
                                    // Clones the chart's "parent" panel into SignImg, sizes
                                    // SignImg to it and fits it to the frame.
                                    CreateImagePanel(itemChart.Root, signImage, adaptAction);
                                }
                            }
                        }
                        else if (itemData.itemType == UnsupportedItemType.Table)
                        {
                            if (itemIns is PriviZo.Form.ItemFormComp)
                            {
                                PriviZo.Form.ItemFormComp itemFormComp = itemIns as PriviZo.Form.ItemFormComp;
                                PriviZo.Form.ItemDataForm itemDataForm = itemFormComp.itemDataForm;
                                if (!itemDataForm.IsRealItem)
                                {
                                    // Same cloning and fitting as for charts, using the form
                                    // component's root.
                                    CreateImagePanel(itemFormComp.Root, signImage, adaptAction);
                                }
                            }
                        }
                        else if (itemData.itemType == UnsupportedItemType.Formula)
                        {
                            if (itemIns is _3DPPT_IMAGE.ItemMathComp)
                            {
                                _3DPPT_IMAGE.ItemMathComp math = itemIns as _3DPPT_IMAGE.ItemMathComp;

                                _3DPPT_IMAGE.ItemDataMath itemDataMath = math.itemDataMath as _3DPPT_IMAGE.ItemDataMath;
                                if (!itemDataMath.IsRealItem)
                                {
                                    // Takes the vector asset from the first SVGImage found under
                                    // the formula root and shows the same asset in SignImg, sized
                                    // to the asset's bounds before fitting.
                                    SVGImporter.SVGAsset asset = math.Root.GetComponentInChildren<SVGImporter.SVGImage>()?.vectorGraphics;
                                    if (asset != null)
                                    {
                                        var fomCom = GetOrAddComponent<SVGImporter.SVGImage>(signImage.gameObject);
                                        fomCom.vectorGraphics = asset;
                                        fomCom.rectTransform.sizeDelta = asset.bounds.size;

                                        adaptAction();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the value fitted to the Text component's rect: null when the component is null
        /// or the value is empty, the value unchanged when it all fits, and otherwise a shortened
        /// copy ending in an ellipsis. Spaces in any non-null result are non-breaking.
        /// </summary>
        private string GetAdaptString(Text textComponent, string value)
        {
            if (textComponent == null || string.IsNullOrEmpty(value))
            {
                return null;
            }
            // 将ASCII空格 (0x20)替换为Unicode不间断空格 (0xA0)，阻止Unity底层自动断单词折行
            value = value.Replace(" ", "\u00A0");
            UnityEngine.TextGenerator generator = new TextGenerator();
            RectTransform rect = textComponent.GetComponent<RectTransform>();
            // The settings use the rect's current size, so the result depends on the row layout at
            // the moment of the call.
            var settings = textComponent.GetGenerationSettings(rect.rect.size);
            generator.Populate(value, settings);
            // 调用完Populate方法后，TextGenerator.characterCountVisible属性即为该内容在限定区域内能显示的字符数量
            int cnt = generator.characterCountVisible;
            string retValue = value;
            // Example: 30 characters of which 12 are visible give the first 11 characters followed
            // by the ellipsis.
            if (value.Length > cnt)
            {
                // Keeps cnt - 1 characters and adds the ellipsis so the result stays within cnt
                // visible characters. If cnt is 0, only the ellipsis is kept.
                retValue = value.Substring(0, Mathf.Max(cnt - 1, 0));
                retValue += "…";
            }

            return retValue;
        }

        /// <summary>
        /// 设置UI资源
        /// </summary>
        /// <param name="rawImage"></param>
        private void LoadAssetTexture(RawImage rawImage, string texName)
        {
            // Invalid arguments, or a texture missing from the bundle, return early and leave the
            // RawImage's current texture as it is.
            if (rawImage == null || string.IsNullOrEmpty(texName))
            {
                return;
            }
            // Every icon comes from this one asset bundle under the streaming assets folder and is
            // looked up by texture name.
            string abPath = System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/dlgparsereportdetail.ab");
            Texture tex = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAsset<UnityEngine.Texture>(abPath, texName);
            if (tex == null)
            {
                return;
            }
            rawImage.texture = tex;
            // Resizes the RawImage's RectTransform to the texture's pixel size, which is the size
            // the icon is shown at.
            rawImage.SetNativeSize();
        }

        /// <summary>
        /// 创建根节点下级的parentTrans的副本
        /// </summary>
        /// <param name="root"></param>
        /// <param name="image"></param>
        /// <param name="adaptAction"></param>
        private void CreateImagePanel(UnityEngine.GameObject root, UnityEngine.RectTransform image, System.Action adaptAction)
        {
            // Only a direct child named "parent" is looked up; if it is missing, the method
            // returns without cloning and without calling adaptAction.
            UnityEngine.Transform parentTrans = root.transform.Find("parent");
            if (parentTrans == null)
            {
                return;
            }
            UnityEngine.RectTransform source = parentTrans as UnityEngine.RectTransform;
            UnityEngine.RectTransform copy = UnityEngine.Object.Instantiate(source);
            // The copy's Canvas is removed so that the copy draws as part of the row's canvas;
            // Destroy is deferred, so the component remains until the end of the frame.
            UnityEngine.Object.Destroy(copy.GetComponent<UnityEngine.Canvas>());
            // Passing false keeps the copy's local values; the next two lines then set a zero
            // anchored position and unit scale inside SignImg.
            copy.SetParent(image, false);
            copy.anchoredPosition3D = UnityEngine.Vector3.zero;
            copy.localScale = UnityEngine.Vector3.one;

            // SignImg takes the panel's size so that adaptAction computes the ratios for the
            // panel, and the whole of SignImg is scaled while the copy stays at scale 1.
            image.sizeDelta = copy.sizeDelta;
            adaptAction?.Invoke();
        }

        /// <summary>
        /// 获取或者添加组件
        /// </summary>
        private T GetOrAddComponent<T>(GameObject g) where T : Component
        {
            // Returns the existing component when there is one, so repeated refreshes reuse it
            // instead of adding another.
            T component = g.GetComponent<T>();
            if (component == null)
            {
                component = g.AddComponent<T>();
            }
            return component;
        }

        /// <summary>
        /// Returns the localized all-pages text for header and footer rows and the page number as
        /// text for every other type; for example, page 3 gives "3".
        /// </summary>
        private string GetPage(ParseResultOtherItemData itemData)
        {
            string page = "";
            switch (itemData.itemType)
            {
                case UnsupportedItemType.Head:
                case UnsupportedItemType.Foot:
                    {
                        page = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ParseReport_AllPages");
                    }
                    break;
                default:
                    {
                        page = itemData.page.ToString();
                    }
                    break;
            }
            return page;
        }

        /// <summary>
        /// 获取 item类型
        /// </summary>
        /// <param name="itemType"></param>
        /// <returns></returns>
        private string GetItemType(UnsupportedItemType itemType)
        {
            // Maps each listed type to its localized menu label; any type without a case stays
            // null, which leaves the ItemType label without text.
            string str = null;
            switch (itemType)
            {
                case UnsupportedItemType.Shape:
                    {
                        str = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ExpandRightHand_Shape");
                    }
                    break;
                case UnsupportedItemType.Image:
                    {
                        str = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("MenuBar_Image");
                    }
                    break;
                case UnsupportedItemType.Text:
                    {
                        str = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("MenuBar_Text");
                    }
                    break;
                case UnsupportedItemType.Video:
                    {
                        str = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("MenuBar_Movie");
                    }
                    break;
                case UnsupportedItemType.Audio:
                    {
                        str = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("MenuBar_Audio");
                    }
                    break;
                case UnsupportedItemType.Head:
                    {
                        str = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Office_PPTHeader");   //页眉
                    }
                    break;
                case UnsupportedItemType.Foot:
                    {
                        str = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Office_PPTFooter");    //页脚
                    }
                    break;
                case UnsupportedItemType.OLE:
                    {
                        str = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Office_Object");
                    }
                    break;
                case UnsupportedItemType.Smartart:
                    {
                        str = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Office_Smartart");
                    }
                    break;
                case UnsupportedItemType.Chart:
                    {
                        str = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("MenuBar_Chart");
                    }
                    break;
                case UnsupportedItemType.Table:
                    {
                        str = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("MenuBar_Table");
                    }
                    break;
                case UnsupportedItemType.Formula:
                    {
                        str = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("MenuBar_Formula");
                    }
                    break;
                default:
                    break;
            }
            return str;
        }
    }
}
