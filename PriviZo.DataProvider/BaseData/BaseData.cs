// The project's own base of every saved slide data (files, pages and items): what is written to a deck and read back.
using System;
using System.Collections.Generic;
using UnityEngine;
using PriviZo.DataProvider.DataConvert;

namespace PriviZo.DataProvider.BaseData
{
    /// <summary>
    /// Saved data of one file, page or item: its id, resource file and place on the slide, plus free
    /// extra properties. Subclasses add their own fields; all public ones are saved as JSON.
    /// </summary>
    public class BaseData : ICloneable
    {
        public string Id = string.Empty;

        public string AbsolutePath = string.Empty;

        public string ResFile = string.Empty;

        public float Width;

        public float Height;

        public Vector3 LocalPosition = Vector3.zero;

        public Vector3 LocalRotation = Vector3.zero;

        public Vector3 LocalScale = Vector3.one;

        public Vector3 OriginRotation = Vector3.zero;

        public Dictionary<string, object> ExtraPropDic = new Dictionary<string, object>();

        /// <summary>
        /// False for an item drawn from an imported slide's picture (e.g. a chart or table kept as
        /// SVG) rather than built as an editable item.
        /// </summary>
        public bool IsRealItem = true;

        /// <summary>
        /// Called after the data is read from a deck, to bring older saved forms up to date.
        /// </summary>
        public virtual void ForwardAdapt()
        {
        }

        /// <summary>
        /// Called before the data is written, to keep the saved form readable by older versions.
        /// </summary>
        public virtual void BackwardAdapt()
        {
        }

        /// <summary>
        /// A class that keeps this Clone gets a full deep copy. A class that overrides it gets from
        /// here a new object of its own type holding only the base fields, and copies its own
        /// fields itself. Extra properties are copied one by one; null values are dropped.
        /// </summary>
        public virtual object Clone()
        {
            if (GetType().GetMethod("Clone", Type.EmptyTypes).DeclaringType == typeof(BaseData))
            {
                return DataConvertUtility.ConvertToInstance(this);
            }
            BaseData copy = (BaseData)Activator.CreateInstance(GetType());
            copy.Id = Id;
            copy.AbsolutePath = AbsolutePath;
            copy.ResFile = ResFile;
            copy.Width = Width;
            copy.Height = Height;
            copy.LocalPosition = LocalPosition;
            copy.LocalRotation = LocalRotation;
            copy.LocalScale = LocalScale;
            copy.OriginRotation = OriginRotation;
            copy.IsRealItem = IsRealItem;
            copy.ExtraPropDic = new Dictionary<string, object>();
            if (ExtraPropDic != null)
            {
                foreach (KeyValuePair<string, object> item in ExtraPropDic)
                {
                    if (item.Value != null)
                    {
                        copy.ExtraPropDic[item.Key] = DataConvertUtility.ConvertToInstance(item.Value);
                    }
                }
            }
            return copy;
        }
    }
}
