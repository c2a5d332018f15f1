/*
 * Builds the runtime instance for a piece of item data by testing its concrete type against a
 * fixed chain of data classes and calling the matching instance constructor. Only the model branch
 * uses the extra arguments, and it writes them into the data object before the ItemModel is
 * created.
 */
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.DataProvider;
using PriviZo.ThreeDChart;
using PriviZo.ShapeComponent;
using PriviZo.Form;
using _3DPPT_IMAGE;
using PriviZo.WordCloud;
using PriviZo.ExtendFileData;
using PriviZo.Model;
using PriviZo.MediaComponent;
using PriviZo.DynamicNumber;

namespace EltaTix
{
    class ItemInstanceFactory
    {
        /// <summary>
        /// Returns null when itemData is null or of a type no branch matches, so callers must check
        /// the result. The branches are tested in order and the first match wins, which matters if
        /// one data class derives from another.
        /// </summary>
        public static BaseInstance CreateItemInstanceByItemData(BaseData itemData, int itemCount = 1, bool modelProcess=false)
        {
            BaseInstance item = null;
            if (itemData is ItemDataText)
            {
                item = new ItemText(itemData as ItemDataText);
            }
            else if (itemData is ItemDataMath)
            {
                item = new ItemMathComp(itemData as ItemDataMath);
            }
            else if (itemData is ItemDataImage)
            {
                item = new ItemImageComp(itemData as ItemDataImage);
            }
            else if (itemData is ItemDataPhotoWall)
            {
                // The photo wall instance is built without arguments, so its data is attached
                // afterwards, both through the Data property and through its own itemDataPhotoWall
                // field.
                item = new PhotoWallComp();
                item.Data = itemData;
                (item as PhotoWallComp).itemDataPhotoWall = itemData as ItemDataPhotoWall;
            }
            else if (itemData is ItemDataModel)
            {
                // itemCount defaults to 1 and is stored as nTotalNum on the data object itself, so
                // anything else holding that object sees the new value.
                ItemDataModel modelData = itemData as ItemDataModel;
                // Writes into the caller's data object before the model is built. modelProgres is
                // reset to NO on every call unless modelProcess is true.
                modelData.nTotalNum = itemCount;
                modelData.modelProgres = ItemDataModel.ModelProgres.NO;

                if (modelProcess)
                {
                    modelData.modelProgres = ItemDataModel.ModelProgres.YES;
                }

                item = new ItemModel(modelData);
                // Data is assigned again after construction, to the same modelData that was passed
                // to the constructor.
                item.Data = modelData;
            }
            else if (itemData is ItemDataVideo)
            {
                item = new ItemVideo(itemData as ItemDataVideo);
            }
            else if (itemData is ItemDataAudio)
            {
                item = new ItemAudio(itemData as ItemDataAudio);
            }
            else if (itemData is ItemDataChart)
            {
                item = new ItemChart(itemData as ItemDataChart);
            }
            else if (itemData is ItemDataShape2D)
            {
                item = new ItemShape2D(itemData as ItemDataShape2D);
            }
            else if (itemData is ItemDataForm)
            {
                item = new ItemFormComp(itemData as ItemDataForm);
            }
            else if (itemData is ItemDataWordCloud)
            {
                item = new ItemWordCloud(itemData as ItemDataWordCloud);
            }
            else if (itemData is ItemDataExtendFile)
            {
                item = new ItemExtendFile(itemData as ItemDataExtendFile);
            }
            else if (itemData is ItemDynamicNumberData)
            {
                item = new ItemDynamicNumber(itemData as ItemDynamicNumberData);
            }
            else if (itemData is AIAssistantComponent.ItemDataAIAssistant)
            {
                item = new AIAssistantComponent.ItemAIAssistant(itemData as AIAssistantComponent.ItemDataAIAssistant);
            }

            // item is still null here when no branch matched.
            return item;
        }
    }
}
