/*
 * Base for the line, area and scatter charts: declares GetChart and supplies default click, drag
 * and drag-end handlers that move a shared control object and edit the table. The default click
 * places the control above the clicked column and wires it to the drag handlers. Each drag step
 * writes the value and then adjusts the adjacent segments, the column and its label in place
 * without rebuilding. Drag end rebuilds the chart and syncs the control again, and subclasses may
 * override any of these handlers.
 */
namespace PriviZo.ThreeDChart
{
	using FlyingText3D;
	using UnityEngine;

	/// <summary>
	/// 曲线图基类
	/// </summary>
	public abstract class LineChartBase : ChartBase
	{
		/// <summary>
		/// 3D折线图/面积图/散点图
		/// </summary>
		/// <param name="chartObj">图表对象</param>
		/// <param name="chartInfo">图表数据</param>
		/// <param name="lineChartType">折线图/折线面积图/散点图</param>
		/// <returns></returns>
		public abstract GameObject GetChart(GameObject chartObj, ChartInfo chartInfo, LineChartType lineChartType);

		protected virtual void OnMouseDownDataColumn(DataColumn dataColumn)
		{
			GameObject controlObj = SingletonBase<ChartConfig>.Instance.ControlObject;
			controlObj.transform.SetParent(dataColumn.transform.parent.parent, false);
			controlObj.transform.localScale = Vector3.one * 100;
			controlObj.transform.localRotation = Quaternion.identity;
			// The control is lifted by half of 2.5 line widths plus its scaled height, divided by
			// the column's y scale because TransformPoint works in the column's local units.
			controlObj.transform.position = dataColumn.transform.TransformPoint(new Vector3(0, (SingletonBase<ChartConfig>.Instance.lineChartWidth * 2.5f + ChartControlHeight(controlObj.transform)) * 0.5f / dataColumn.transform.localScale.y, 0));

			ChartControl ctrl = ChartUtility.GetComponent<ChartControl>(controlObj);
			ctrl.CopyFrom(dataColumn);
			// Listeners are cleared first because the one control object is reused for every
			// click.
			ctrl.onMouseDrag.RemoveAllListeners();
			ctrl.onMouseDrag.AddListener(OnMouseDragControl);
			ctrl.onMouseDragEnd.RemoveAllListeners();
			ctrl.onMouseDragEnd.AddListener(OnMouseDragEndControl);

			AppUtility.SetActive(ctrl, true);

			RecordDragStart(dataColumn);
		}

		protected virtual void OnMouseDragControl(ChartControlInfo info)
		{
			info.chartInfo.table.SetData(info.rowIndex + 1, info.columnIndex + 1, ChartUtility.FloatToString(info.dragValue));

			float[,] values = info.chartInfo.table.GetTableValues();
			int rowNum = values.GetLength(0);

			//新线条位置
			Vector3 vec1 = info.dataColumnTran.localPosition;
			// The column moves only vertically, by the difference between the new and old heights
			// reported by the drag.
			Vector3 vec2 = vec1 + new Vector3(0, info.newHeight - info.oldHeight, 0);

			if (info.rowIndex > 0)
			{
				// Segments are expected in LineNode in column-major order, rowNum - 1 per column,
				// so the segment ending at (row, col) is child col * (rowNum - 1) + row - 1:
				// rowNum 4, col 1, row 2 gives child 4, and the following segment is child 5.
				int singleLineChildIndex = info.columnIndex * (rowNum - 1) + info.rowIndex;
				Transform lineNode = info.dataColumnTran.parent.parent.Find("LineNode");
				Transform lineTran = lineNode.GetChild(singleLineChildIndex - 1);
				// A segment's position is its midpoint, so doubling it and subtracting the dragged
				// point's old position gives the segment's other, fixed end.
				Vector3 lineV0 = lineTran.localPosition * 2 - vec1;
				// The segment is rebuilt as a cylinder with a radius of half a line width and the
				// new length, then rotated and centred between the fixed end and the new point.
				GenerateCylinder.GetModel(lineTran.gameObject, SingletonBase<ChartConfig>.Instance.lineChartWidth * 0.5f, Vector3.Distance(vec2, lineV0), null, false, 18, false);
				lineTran.localRotation = Quaternion.Euler(0, 0, -Vector3.Angle(Vector3.up, vec2 - lineV0));
				lineTran.localPosition = (lineV0 + vec2) * 0.5f;
			}
			// Only the first row has no segment before it, and only the last row has none after
			// it.
			if (info.rowIndex + 1 < rowNum)
			{
				int singleLineChildIndex = info.columnIndex * (rowNum - 1) + info.rowIndex + 1;
				Transform lineNode = info.dataColumnTran.parent.parent.Find("LineNode");
				Transform lineTran = lineNode.GetChild(singleLineChildIndex - 1);
				Vector3 lineV0 = lineTran.localPosition * 2 - vec1;
				GenerateCylinder.GetModel(lineTran.gameObject, SingletonBase<ChartConfig>.Instance.lineChartWidth * 0.5f, Vector3.Distance(vec2, lineV0), null, false, 18, false);
				lineTran.localRotation = Quaternion.Euler(0, 0, -Vector3.Angle(Vector3.up, lineV0 - vec2));
				lineTran.localPosition = (lineV0 + vec2) * 0.5f;
			}

			info.dataColumnTran.localPosition = vec2;

			//修改文字
			Transform drawAreaNode = ChartUtility.FindParent(info.dataColumnTran, "DrawArea");
			Transform drawAreaTextNode = ChartUtility.GetNode("DrawAreaTextNode", drawAreaNode);
			int siblingIndex = info.dataColumnTran.GetSiblingIndex();
			// The label is looked up at the column's sibling index, so the text children must stay
			// in the same order as the columns.
			Transform childNode = drawAreaTextNode.GetChild(siblingIndex);

			if (childNode != null)
			{
				TextObjectInfo textObjectInfo = childNode.GetComponent<TextObjectInfo>();
				// The label is rebuilt only when its rounded text changes; the replacement goes
				// back to the same sibling index so this lookup still holds.
				if (textObjectInfo.text != ChartUtility.DecimalApproximation(info.dragValue))
				{
					Object.DestroyImmediate(childNode.gameObject);
					childNode = null;
				}
			}

			if (childNode == null)
			{
				TextInfo ti = ChartUtility.GetTextInfo(SingletonBase<ChartConfig>.Instance.chartDataColumnTextSize, ChartUtility.DecimalApproximation(info.dragValue), FlyingText3D.Justify.Center, false);
				GameObject flyText = FlyingText.GetObject(null, null, ti);
				flyText.transform.SetParent(drawAreaTextNode, false);
				flyText.transform.SetSiblingIndex(siblingIndex);
				// The new label sits above the column's top by half its own height and 1.5 line
				// widths toward negative z.
				flyText.transform.localPosition = info.dataColumnTran.localPosition + new Vector3(0, info.dataColumnTran.localScale.y * 0.5f + flyText.GetComponent<TextObjectInfo>().realHeight * 0.5f, -SingletonBase<ChartConfig>.Instance.lineChartWidth * 0.5f * 3);
			}

			//移动控制器
			info.controlTran.position = info.dataColumnTran.TransformPoint(new Vector3(0, (SingletonBase<ChartConfig>.Instance.lineChartWidth * 2.5f + ChartControlHeight(info.controlTran, true)) * 0.5f / info.dataColumnTran.localScale.y, 0));
		}

		protected virtual void OnMouseDragEndControl(ChartControlInfo info)
		{
			info.chartInfo.table.SetData(info.rowIndex + 1, info.columnIndex + 1, ChartUtility.FloatToString(info.dragValue));

			GraphAndChart chartObj = AppUtility.GetComponentInParentDeep<GraphAndChart>(info.dataColumnTran);
			GameObject chartTran= null;
			if (chartObj != null)
			{
				chartTran = chartObj.gameObject;
			}
			ChartUtility.CreateChart(chartTran, info.chartInfo);

			//防止数值重置
			DataColumn data = info.dataColumnTran.GetComponent<DataColumn>();
			// The control is placed above the rebuilt column and copies its data again, so the
			// values it holds match that column.
			info.controlTran.position = info.dataColumnTran.TransformPoint(new Vector3(0, (SingletonBase<ChartConfig>.Instance.lineChartWidth * 2.5f + ChartControlHeight(info.controlTran, true)) * 0.5f / data.transform.localScale.y, 0));
			info.controlTran.GetComponent<ChartControl>().CopyFrom(data);

			RecordDragEnd(data);
		}

		/// <summary>
		/// Returns the control collider's height, multiplied by the local y scale unless
		/// includeLocalScale is false; for example, 0.4 at scale 100 gives 40.
		/// </summary>
		protected float ChartControlHeight(Transform controlTran, bool includeLocalScale = true)
		{
			BoxCollider boxCollider = controlTran.GetComponent<BoxCollider>();
			return (includeLocalScale) ? boxCollider.size.y * controlTran.localScale.y : boxCollider.size.y;
		}

		/// <summary>
		/// Reuses the label at index while its text still matches and replaces it otherwise; it
		/// then sits right of the column by half the column's x scale plus half the label's width,
		/// and half its z scale toward negative z.
		/// </summary>
		protected void CreateTextTip(Transform histogramTextParent, float dataColumnValue, int index, GameObject dataColumnObj)
		{
			GameObject textObj = null;
			if (index < histogramTextParent.childCount)
			{
				textObj = histogramTextParent.GetChild(index).gameObject;
			}

			TextInfo ti = ChartUtility.GetTextInfo(SingletonBase<ChartConfig>.Instance.chartDataColumnTextSize, ChartUtility.DecimalApproximation(dataColumnValue), FlyingText3D.Justify.Center, false);

			if (textObj == null)
			{
				textObj = FlyingText.GetObject(null, null, ti);
				textObj.transform.SetParent(histogramTextParent, false);
			}
			else
			{
				TextObjectInfo toi = textObj.GetComponent<TextObjectInfo>();
				if (toi.text != ti.text)
				{
					Object.DestroyImmediate(textObj);
					textObj = FlyingText.GetObject(null, null, ti);
					textObj.transform.SetParent(histogramTextParent, false);

					// Only a replaced label is moved back to index; a new label is appended after
					// the existing children.
					textObj.transform.SetSiblingIndex(index);
				}
			}

			textObj.transform.localPosition = dataColumnObj.transform.localPosition + new Vector3(dataColumnObj.transform.localScale.x * 0.5f + textObj.GetComponent<TextObjectInfo>().realWidth * 0.5f, 0, -dataColumnObj.transform.localScale.z * 0.5f);
		}
	}
}
