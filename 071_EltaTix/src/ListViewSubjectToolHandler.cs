/*
 * Builds list cells for subject-tool resources and routes their buttons to insertion or preview.
 * GetItem instantiates the shared template, records the cell's Node under the entry's Identifier,
 * fills title, tag icons and a thumbnail that arrives later, and wires buttons by Identifier.
 * Insert requests either insert a word card for GroupLiteracy entries or, once the data manager
 * reports a local tool path, insert that path as a 700 by 500 embedded browser item.
 */
using System;
using System.Collections.Generic;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using PriviZo;
using PriviZo.DataProvider.BaseData;
using PriviZo.Network.ContentManager;
using GalroRo;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    public class ListViewSubjectToolHandler : BaseListViewHandler
    {
        public Action onExpandWordcard;
        
        public override string GetTemplatePath()
        {
            return "CommonListItem.prefab";
        }
        
        /// <summary>
        /// Cells are 140 wide when shown in the search list and 168 wide otherwise; the height
        /// stays 126 in both cases.
        /// </summary>
        public override Vector2 getItemSize()
        {
            if (IsShowAtSearchList)
            {
                return new Vector2(140, 126);
            }
            return new Vector2(168, 126);
        }
        
        public override void ClearAll()
        {
            base.ClearAll();
            _nodes.Clear();
        }
        
        public override Transform GetItem(int index, Transform parent = null)
        {
            var entity = _data.Items[index];
            var root = GameObject.Instantiate(Template).transform;
            
            var node = new Node(root);
            // Dictionary.Add throws when an Identifier is added a second time, so each entry may
            // appear once until ClearAll empties the map.
            _nodes.Add(entity.Identifier, node);
            
            node.nameText.text = entity.Title;
            var itemEvent = node.root.AddComponent<ResourceCenterItemEvent>();
            // The array order, node then entity, must match the casts in OnItemInsertCallBack,
            // which routes the item event back into OnItemInsert.
            itemEvent.SetData(new object[] { node, entity }, OnItemInsertCallBack);
            // The thumbnail arrives later through this callback. Its pixel size and the mask size
            // go to RCUtil.ContentSizeCover to size the image, and the texture is also handed to
            // the item event.
            ResourcesCenterDataMgr.Instance.LoadThumbnail(entity.CoverUrl, t2d =>
            {
                node.thumImg.rectTransform.sizeDelta =
                    RCUtil.ContentSizeCover(new Vector2(t2d.width, t2d.height), node.mask.sizeDelta);
                node.thumImg.texture = t2d;
                itemEvent.SetTexture(t2d);
            });

            node.newIcon.gameObject.SetActive(entity.IsNewTag);
            node.hotIcon.gameObject.SetActive(entity.IsHotTag);
            node.essenceIcon.gameObject.SetActive(entity.IsFineTag);
            
            // The WordCard entry swaps the insert and preview pair for one button that only raises
            // onExpandWordcard. Its insert and preview buttons get no listeners.
            if (entity.Identifier == "WordCard")
            {
                node.insertBtn.gameObject.SetActive(false);
                node.previewBtn.gameObject.SetActive(false);
                node.splitLine.gameObject.SetActive(false);
                node.singleBtn.gameObject.SetActive(true);
                
                node.singleBtn.onClick.AddListener(() =>
                {
                    onExpandWordcard?.Invoke();
                });
            }
            else
            {
                node.insertBtn.onClick.AddListener(() =>
                {
                    OnItemInsert(node, entity);
                });
                node.previewBtn.onClick.AddListener(() =>
                {
                    OnItemPreView(node, entity);
                });
            }
            

            var toogle = node.mask.GetComponent<Toggle>();
            // Joining the parent's ToggleGroup keeps at most one cell's toggle on at a time, so
            // the parent must carry a ToggleGroup.
            toogle.group = parent.GetComponent<ToggleGroup>();
            return node.root;
        }
        
        private void OnItemInsertCallBack(object[] objs)
        {
            Node node = (Node)objs[0];
            ResourceEntity entity = (ResourceEntity)objs[1];
            OnItemInsert(node, entity);
        }
        
        private void OnItemInsert(Node node, ResourceEntity entity)
        {
            // GroupLiteracy entries refresh their data first, then insert the word card at
            // WordcardResPath without going through the path loader.
            if (entity.Identifier == "GroupLiteracy")
            {
                ResourcesCenterDataMgr.Instance.RefreshGroupLiteracyData(entity);
                new InsertItemWordCard().Insert(entity.WordcardResPath, null);
            }
            else
                ResourcesCenterDataMgr.Instance.LoadSubjectToolPath(entity, OnLoadResEnd);
        }
        
        private void OnLoadResEnd(ResourceEntity entity)
        {
            Debug.LogFormat("SubjectToolLocalPath:{0}", entity.SubjectToolLocalPath);
            
            if (FileManager.Instance.CurrentFile.PageCount == 0)
            {
                RCUtil.AddPage();
            }

            InsertItemCef insert = new InsertItemCef();
            insert.SetCefWidth(700);
            insert.SetCefHeight(500);
            insert.Insert(entity.SubjectToolLocalPath, null);
        }
        
        private void OnItemPreView(Node node, ResourceEntity entity)
        {
            // The preview is told whether the entry is GroupLiteracy, and that entry's data is
            // refreshed just as it is before insertion.
            bool isGroupLiteracy = false;
            if (entity.Identifier == "GroupLiteracy")
            {
                isGroupLiteracy = true;
                ResourcesCenterDataMgr.Instance.RefreshGroupLiteracyData(entity);
            }

            var preview = UIManager.Instance.Open<SubjectToolPreview>();
            preview.SetData(entity, isGroupLiteracy);
        }

        private void InsertSubjectTool(string path)
        {
        }
        
        private Dictionary<string, Node> _nodes = new Dictionary<string, Node>();
    }
}
