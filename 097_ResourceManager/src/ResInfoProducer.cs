/*
 * Builds default upload metadata for CommitToNDR: a titled ResourceInfoData with language, a tag,
 * a category path, life-cycle details and one owner coverage entry. The two producers differ only
 * in the CommitAssetsCategory subclass used, which picks the fourth category ID: CustomTextureID
 * for textures and ProductsId for products. Both read CommitToNDR.userId and the
 * NDR_CategoryUtility config at call time.
 */
using System.Collections.Generic;
using ResTransfer;

namespace ResourceManager
{
    static class ResInfoProducer
    {
        public static ResourceInfoData GiveMeTheTextureInfo(string title)
        {
            var resData = new ResourceInfoData();
            resData.title = title;
            resData.language = "zh-CN";

            resData.tags.Add("AppID_YOUR_APP_ID");

            // The field initializers run here and read NDR_CategoryUtility IDs, so construction
            // fails while config is still null.
            var commitObj = new CommitTex();
            resData.categoryInfo["assets_type"] = commitObj.MakeCommit();
            //多管辖内容：个人库 
            resData.lifeCycle = new LifeCycleItem("1.0", CommitToNDR.userId);
            commitObj.FillTheLifeCircle(ref resData);
            // The coverage starts from CommitCoverRange and is then marked as owned by the current
            // user.
            var item = new CoverageItem(CommitToNDR.CommitCoverRange);
            commitObj.FillCoverage(ref item);
            resData.coverages.Add(item);
            return resData;
        }

        public static ResourceInfoData GiveMeTheProductInfo(string title)
        {
            var resData = new ResourceInfoData();
            resData.title = title;
            resData.language = "zh-CN";

            resData.tags.Add("AppID_YOUR_APP_ID");

            var commitObj = new CommitProduct();
            resData.categoryInfo["assets_type"] = commitObj.MakeCommit();
            //多管辖内容：个人库 
            resData.lifeCycle = new LifeCycleItem("1.0", CommitToNDR.userId);
            commitObj.FillTheLifeCircle(ref resData);
            var item = new CoverageItem(CommitToNDR.CommitCoverRange);
            commitObj.FillCoverage(ref item);
            resData.coverages.Add(item);
            return resData;
        }
    }

    class CommitAssetsCategory
    {
        /// <summary>
        /// Evaluated when each object is constructed, so the IDs are whatever the config held at
        /// that moment.
        /// </summary>
        CategoryItem head = new CategoryItem("$RA0106");
        CategoryItem modelId = new CategoryItem(NDR_CategoryUtility.ModelRootID);
        CategoryItem EditorId = new CategoryItem(NDR_CategoryUtility.EditorId);
        CategoryItem defaultEnd = new CategoryItem("RT001");

        /// <summary>
        /// Fourth entry in the category path; each subclass overrides it to pick its asset
        /// category.
        /// </summary>
        protected virtual CategoryItem assetsId=> new CategoryItem(NDR_CategoryUtility.CustomTextureID);

        /// <summary>
        /// Builds a new list on each call, in fixed order: head, model root, editor root, asset
        /// category, end marker.
        /// </summary>
        public List<CategoryItem> MakeCommit()
        {
            var item = new List<CategoryItem>();
            item.Add(head);
            item.Add(modelId);
            item.Add(EditorId);
            item.Add(assetsId);
            item.Add(defaultEnd);

            return item;
        }

        public void FillTheLifeCircle(ref ResourceInfoData resData)
        {
            // Status is always written as PUBLISHED's name, whatever config.ResStatus holds.
            resData.lifeCycle.status = ResLifeCycleStatus.PUBLISHED.ToString();
            resData.lifeCycle.provider = "示例科技公司";
            resData.lifeCycle.providerSource = "自创生产";
            resData.lifeCycle.publisher = "PriviZo";
            resData.lifeCycle.providermode = "3DP";
        }

        /// <summary>
        /// Targets the current user with the "OWNER" strategy, matching the owner path that
        /// CommitToNDR passes to CreateResource.
        /// </summary>
        public void FillCoverage(ref CoverageItem item)
        {
            item.targetType = "User";
            item.target = CommitToNDR.userId;
            item.strategy = "OWNER";
        }
    }

    class CommitTex : CommitAssetsCategory
    {
        protected override CategoryItem assetsId => new CategoryItem(NDR_CategoryUtility.CustomTextureID); 
    }

    class CommitProduct : CommitAssetsCategory
    {
        protected override CategoryItem assetsId => new CategoryItem(NDR_CategoryUtility.ProductsId);
    }
}
