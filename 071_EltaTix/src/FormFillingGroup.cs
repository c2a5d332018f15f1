/*
 * Base for a row of fill choices holding values of type W. It supplies the preview, cancel-preview
 * and select events that items are wired to through the protected forwarders. It also provides a
 * config loader and a grid row/column calculation used when a row works out its height. Subclasses
 * implement Init, GetHeight and Highlight.
 */
namespace EltaTix
{
    using SylaTec;
    using Newtonsoft.Json;
    using System;
    using System.IO;
    using UnityEngine;
    using UnityEngine.UI;

    internal abstract class FormFillingGroup<W> 
    {
        /// <summary>
        /// 预览回调
        /// </summary>
        public Action<W> onPreview;
        /// <summary>
        /// 取消预览回调
        /// </summary>
        public Action<W> onCancelPreview;
        /// <summary>
        /// 选中回调
        /// </summary>
        public Action<W> onSelect;

        /// <summary>
        /// Init must run before GetHeight or Highlight, since those depend on the root and items it
        /// sets up.
        /// </summary>
        public abstract void Init(RectTransform root);
        /// <summary>
        /// 获取Group的高度
        /// </summary>
        /// <returns></returns>
        public abstract float GetHeight();
        /// <summary>
        /// 标记当前
        /// </summary>
        /// <param name="data"></param>
        public abstract void Highlight(W data);

        /// <summary>
        /// 读取配置
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName"></param>
        /// <returns></returns>
        protected T ReadConfig<T>(string fileName) where T : new()
        {
            // Loads "ThirdPlugins/Form/<fileName>.ini" under the streaming assets folder. The file
            // holds JSON text for T.
            var url = System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/Form/" + fileName + ".ini");
            if (PlatformUtility.IsWindows)
            {
                // On Windows, backslashes are turned into forward slashes, and the file is read
                // directly from disk.
                url = url.Replace('\\', '/');
                if (!System.IO.File.Exists(url))
                {
                    // A missing file is logged as an error and gives default(T), which is null for
                    // the list types used here.
                    LogHelper.Log(string.Format("File:[{0}] not exist!!", url), LogHelper.LogType.Error);
                    return default(T);
                }

                try
                {
                    string jsonData = string.Empty;
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(url))
                    {
                        jsonData = sr.ReadToEnd();
                        sr.Close();
                    }

                    // An empty file gives default(T) without logging.
                    if (jsonData == string.Empty)
                    {
                        return default(T);
                    }

                    return JsonConvert.DeserializeObject<T>(jsonData);
                }
                catch (Exception e)
                {
                    // Read or parse failures are logged and give default(T).
                    LogHelper.LogError(e);
                    return default(T);
                }
            }
            else
            {
                // On other platforms the text is loaded through WWWUtility. Empty or null text
                // falls through to default(T).
                var jsonData = WWWUtility.LoadTextSync(url);
                if (!string.IsNullOrEmpty(jsonData))
                {
                    return JsonConvert.DeserializeObject<T>(jsonData);
                }
            }
            return default(T);
        }

        /// <summary>
        /// 计算GridLayout行列数
        /// </summary>
        /// <param name="size"></param>
        /// <param name="itemCount"></param>
        /// <param name="grid"></param>
        /// <param name="cellCountX"></param>
        /// <param name="cellCountY"></param>
        protected void CalcGridLayoutItems(Vector2 size, int itemCount, GridLayoutGroup grid, out int cellCountX, out int cellCountY)
        {
            // Counts start at 1 and are replaced according to the grid's constraint mode.
            float width = size.x;
            float height = size.y;

            cellCountX = 1;
            cellCountY = 1;
            if (grid.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
            {
                cellCountX = grid.constraintCount;
                // The small epsilon keeps exact divisions from rounding up. With 4 columns, 8
                // items give rows ceil(1.999) = 2 and 9 items give ceil(2.249) = 3. 0 items give 0
                // rows.
                cellCountY = Mathf.CeilToInt(itemCount / (float)cellCountX - 0.001f);
            }
            else if (grid.constraint == GridLayoutGroup.Constraint.FixedRowCount)
            {
                cellCountY = grid.constraintCount;
                // This mirrors the fixed-column case, giving column count from item count and
                // fixed rows.
                cellCountX = Mathf.CeilToInt(itemCount / (float)cellCountY - 0.001f);
            }
            else
            {
                // In flexible mode the counts depend only on how many cells fit in the given size;
                // itemCount is not used. A non-positive cell-plus-spacing step means int.MaxValue.
                if (grid.cellSize.x + grid.spacing.x <= 0)
                    cellCountX = int.MaxValue;
                else
                    cellCountX = Mathf.Max(1, Mathf.FloorToInt((width - grid.padding.horizontal + grid.spacing.x + 0.001f) / (grid.cellSize.x + grid.spacing.x)));

                if (grid.cellSize.y + grid.spacing.y <= 0)
                    cellCountY = int.MaxValue;
                else
                    cellCountY = Mathf.Max(1, Mathf.FloorToInt((height - grid.padding.vertical + grid.spacing.y + 0.001f) / (grid.cellSize.y + grid.spacing.y)));
            }
        }

        /// <summary>
        /// Items call these forwarders, which read the public callback fields at the moment of the
        /// event.
        /// </summary>
        protected void OnPreview(W value)
        {
            onPreview?.Invoke(value);
        }
        protected void OnCancelPreview(W value)
        {
            onCancelPreview?.Invoke(value);
        }
        protected void OnSelect(W value)
        {
            onSelect?.Invoke(value);
        }

    }
}
