/*
 * Gathers the word-cloud items of each page passed to SwitchPage, plays them all when the page
 * starts recording, and stops and forgets them when it stops.
 */
using PriviZo.DataProvider.BaseData;
using PriviZo.WordCloud;
using GalroRo;
using System.Collections.Generic;

namespace EltaTix {
    public class RecordWordCloudComponent : IRecordComponent {

        private readonly List<ItemWordCloud> _workClouds = new List<ItemWordCloud>();

        public void InitRecordComponent() {
        }

        public void ReleaseRecordComponent() {
            // Stops any clouds still held.
            StopRecordPage();
        }

        /// <summary>
        /// A null page adds nothing; the list is emptied only by StopRecordPage.
        /// </summary>
        public void SwitchPage(PriviZo.PPTPage.PageInstance page) {
            page?.ListItems.ForEach((BaseInstance item) => {
                if(item is ItemWordCloud) {
                    _workClouds.Add(item as ItemWordCloud);
                }
            });
        }

        public void StartRecordPage() {
            _workClouds.ForEach((ItemWordCloud item) => {
                item.Play();
            });
        }

        public void StopRecordPage() {
            _workClouds.ForEach((ItemWordCloud item) => {
                item.Stop();
            });
            _workClouds.Clear();
        }
    }
}
