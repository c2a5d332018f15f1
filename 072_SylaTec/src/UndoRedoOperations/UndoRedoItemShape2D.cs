/*
 * Captures a 2D shape item's state when an edit starts and when it ends, so Undo restores the
 * first capture and Redo the second. StartRecord must run before EndRecord, which reuses its mode
 * flag. In SVG-change mode a capture holds the SVG document, shape type, size, scale and a cloned
 * SVG asset; otherwise it holds a cloned style property and the style id. Restoring pushes the
 * values back through the item's own update methods and then snapshots the current page.
 */
using PriviZo.DataProvider.BaseData;
using PriviZo.ShapeComponent;
using PriviZo.UndoRedo;
using GalroRo;
using SVGImporter;
using SVGImporter.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace SylaTec.UndoRedoOperations
{
    /// <summary>
    /// 形状2D撤销重做
    /// </summary>
    public class UndoRedoItemShape2D : UndoRedoOperation, IUndoRedoItemOperation
    {
        /// <summary>
        /// RecordInfo is a struct, so before recording its item field is null, which is what
        /// IsVaild tests.
        /// </summary>
        private RecordInfo _startRecordInfo;// 开始编辑记录信息
        private RecordInfo _endRecordInfo;// 结束编辑记录信息

        /// <summary>
        /// Built from the start record, and null rather than empty before StartRecord has run.
        /// </summary>
        public List<BaseInstance> RedoEditItems
        {
            get
            {
                if (_startRecordInfo.itemShape2D != null)
                {
                    var list = new List<BaseInstance>();
                    list.Add(_startRecordInfo.itemShape2D);
                    return list;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Built from the end record, and null until EndRecord has run.
        /// </summary>
        public List<BaseInstance> UndoEditItems
        {
            get
            {
                if (_endRecordInfo.itemShape2D != null)
                {
                    var list = new List<BaseInstance>();
                    list.Add(_endRecordInfo.itemShape2D);
                    return list;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// 设置开始编辑记录信息
        /// </summary>
        /// <param name="svgChange">svg文件切换</param>
        public void StartRecord(ItemShape2D itemShape2D, bool svgChange)
        {
            _startRecordInfo = GetRecordInfo(itemShape2D, svgChange);
        }

        /// <summary>
        /// 设置结束编辑记录信息
        /// </summary>
        public void EndRecord(ItemShape2D itemShape2D)
        {
            // Reusing the start flag keeps both records holding the same set of fields; without a
            // prior StartRecord the flag is false.
            _endRecordInfo = GetRecordInfo(itemShape2D, _startRecordInfo.svgChange);
        }

        /// <summary>
        /// 是否有效（标准：开始编辑记录信息不为空，结束编辑记录信息不为空）
        /// </summary>
        public bool IsVaild()
        {
            return _startRecordInfo.itemShape2D != null && _endRecordInfo.itemShape2D != null;
        }

        private RecordInfo GetRecordInfo(ItemShape2D itemShape2D, bool svgChange)
        {
            if (svgChange)
            {
                var value = new RecordInfo()
                {
                    itemShape2D = itemShape2D,
                    svgChange = svgChange,
                    svgFile = (itemShape2D.CurrentType.SvgAssets as SVGAssetNew).SvgFile.Clone() as SVGAssetNew,
                    svgContent = itemShape2D.ItemDataShape2D.SvgDoc,
                    shapeType = itemShape2D.ItemDataShape2D.CurrentShape,
                    width = (itemShape2D as BaseInstance).Data.Width,
                    height = (itemShape2D as BaseInstance).Data.Height,
                    scale = (itemShape2D as BaseInstance).Data.LocalScale
                };
                return value;
            }
            else
            {
                var value = new RecordInfo()
                {
                    itemShape2D = itemShape2D,
                    svgChange = svgChange,
                    property = itemShape2D.CurrentType.Property.Clone(),
                    shapeStyleId = itemShape2D.ItemDataShape2D.shapeStyleId
                };
                return value;
            }
        }

        public override void Undo()
        {
            base.Undo();

            if (IsVaild())
            {
                SetUndoRedoData(_startRecordInfo);
            }
        }

        public override void Redo()
        {
            base.Redo();

            if (IsVaild())
            {
                SetUndoRedoData(_endRecordInfo);
            }
        }

        private void SetUndoRedoData(RecordInfo recordInfo)
        {
            // In SVG mode, size and scale are restored first, and then the SVG content and shape
            // type are applied with needrecode and isChanged set to false.
            if (recordInfo.svgChange)
            {
                (recordInfo.itemShape2D as BaseInstance).Root.GetComponent<RectTransform>().sizeDelta = new Vector2(recordInfo.width, recordInfo.height);
                (recordInfo.itemShape2D as BaseInstance).Root.transform.localScale = recordInfo.scale;

                recordInfo.itemShape2D.OnUpdateSvgFile(recordInfo.svgContent, recordInfo.shapeType, needrecode: false, isChanged: false);
            }
            else
            {
                recordInfo.itemShape2D.ItemDataShape2D.shapeStyleId = recordInfo.shapeStyleId;
                // The stored property is cloned again so that repeated undo and redo always start
                // from the unchanged record.
                recordInfo.itemShape2D.OnUpdateProperty(recordInfo.property.Clone(), recordInfo.shapeStyleId, needRecord: false, needCaptureSnap: true);
            }
            // The snapshot targets the current page of the current file, not a page stored in the
            // record.
            SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
        }

        private struct RecordInfo
        {
            public ItemShape2D itemShape2D;
            public bool svgChange;
            public Shape2DProperty property;
            public int shapeStyleId;
            public SVGAssetNew svgFile;
            public string svgContent;
            public ShapeBasicType shapeType;
            public float width;
            public float height;
            public Vector3 scale;
        }
    }
}
