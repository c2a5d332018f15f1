/*
 * Plain data for one display template: the resource and thumbnail names that TemplateManager turns
 * into file paths, a default flag, and two position, rotation and scale sets, one labelled
 * template and one labelled page. Each property reads or writes its backing field with no checks,
 * so any value, including a null string, is stored as given.
 */
using UnityEngine;
namespace DisplayTemplate
{
    public class TemplateInfo
    {
        /// <summary>
        /// Key for TemplateManager's object dictionary and the base name of the bundle file it
        /// loads, so a value of "x" leads to "x.assetbundle" in AssetBundleFolder.
        /// </summary>
        private string resId = string.Empty;
        public string ResId
        {
            get
            {
                return resId;
            }
            set
            {
                resId = value;
            }
        }

        /// <summary>
        /// Base name of the preview image; TemplateManager appends ".png" and looks for it in
        /// PreviewFolder.
        /// </summary>
        private string thumbnailResId = string.Empty;
        public string ThumbnailResId
        {
            get
            {
                return thumbnailResId;
            }
            set
            {
                thumbnailResId = value;
            }
        }

        /// <summary>
        /// GetDefaultTemplateInfo returns the first info in a track's list with this set, so later
        /// flagged entries in the same list are not returned.
        /// </summary>
        private bool isDefault = false;
        public bool IsDefault
        {
            get
            {
                return isDefault;
            }
            set
            {
                isDefault = value;
            }
        }

        private Vector3 templatePosition = Vector3.zero;
        public Vector3 TemplatePosition
        {
            get
            {
                return templatePosition;
            }
            set
            {
                templatePosition = value;
            }
        }

        /// <summary>
        /// Euler angles in degrees, turned into a rotation with Quaternion.Euler when the template
        /// is placed.
        /// </summary>
        private Vector3 templateRotation = Vector3.zero;
        public Vector3 TemplateRotation
        {
            get
            {
                return templateRotation;
            }
            set
            {
                templateRotation = value;
            }
        }

        /// <summary>
        /// Starts at one rather than zero, so an info whose scale is never set keeps the asset at
        /// its authored size.
        /// </summary>
        private Vector3 templateScale = Vector3.one;
        public Vector3 TemplateScale
        {
            get { return templateScale; }
            set
            {
                templateScale = value;
            }
        }

        private Vector3 pagePosition = Vector3.zero;
        public Vector3 PagePosition
        {
            get
            {
                return pagePosition;
            }
            set
            {
                pagePosition = value;
            }
        }

        private Vector3 pageRotation = Vector3.zero;
        public Vector3 PageRotation
        {
            get
            {
                return pageRotation;
            }
            set
            {
                pageRotation = value;
            }
        }

        private Vector3 pageScale = Vector3.one;
        public Vector3 PageScale
        {
            get { return pageScale; }
            set
            {
                pageScale = value;
            }
        }
    }
}
