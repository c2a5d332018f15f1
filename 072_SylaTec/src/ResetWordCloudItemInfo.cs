/*
 * Resets a word-cloud item through the base ResetItem, then has the ItemWordCloud refresh its
 * transform; a null Item does nothing.
 */
using PriviZo.WordCloud;
using UnityEngine;

namespace SylaTec
{
    public class ResetWordCloudItemInfo : ResetItemInfo
    {

        public override void ResetItem()
        {
            if (Item != null)
            {
                base.ResetItem();
                (Item as ItemWordCloud).RefreshTransfrom();
            }
        }
    }
}
