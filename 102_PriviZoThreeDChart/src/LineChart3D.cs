/*
 * Builds a 3D line chart from a table of values and lets the user drag its points to edit the data
 * in place. GetChart maps every cell to a local position and adds a value label for each cell. It
 * draws each table column as one line plus a wider line in inverted colours, reusing existing
 * children under fixed named nodes and trimming the surplus. Clicks on segment colliders or
 * single-point spheres reach OnMouseDownDataColumn, which attaches the shared control object
 * through InitControl. Each drag step writes the value into the table and rebuilds the whole
 * chart; drag end rebuilds again and re-attaches the control.
 */
namespace PriviZo.ThreeDChart
{
	using FlyingText3D;
	using UnityEngine;

	/// <summary>
	/// 3D折线图
	/// </summary>
	public class LineChart3D : LineChartBase
	{
		public override GameObject GetChart(GameObject chartObj, ChartInfo chartInfo, LineChartType lineChartType)
		{
			// These container nodes keep their children between calls, so each section below
			// counts the children it uses instead of clearing the node first.
			Transform drawArea = ChartUtility.GetNode("DrawArea", chartObj.transform);
			Transform linNode = ChartUtility.GetNode("LineNode", drawArea);
			Transform lineControlNode = ChartUtility.GetNode("LineControlNode", drawArea);
			Transform DrawAreaTextNode = ChartUtility.GetNode("DrawAreaTextNode", drawArea);
			Transform lineSingleNode = ChartUtility.GetNode("LineSingleNode", drawArea);

			// Rows are the points along the x axis and columns are the separate lines; maxValue is
			// the axis range and divides every height below.
			float[,] values = chartInfo.table.GetTableValues();
			int valueRowNum = values.GetLength(0);
			int valueColNum = values.GetLength(1);
			float drawAreaWidth = chartInfo.DrawAreaWidth;
			float drawAreaHeight = chartInfo.DrawAreaHeight;
			float maxValue = chartInfo.chartVerticalAxisData.BoundaryRangeValue;
			float lineChartWidth = SingletonBase<ChartConfig>.Instance.lineChartWidth;

			Material[] categoryUnitMaterials = ChartUtility.GetCategoryDataColumnMaterial(chartInfo.chartId, chartInfo.chartType, chartInfo.materials, valueColNum);
			Material[] shadows = new Material[categoryUnitMaterials.Length];

			// Each shadow material is a copy of its line's material with the colour, or both
			// gradient colours, replaced by InverseColor; a shader lacking the named property
			// keeps the copied colour.
			for (int i = 0; i < shadows.Length; i++)
			{
				ChartMaterialInfo matInfo = chartInfo.materials[i];
				Material shadow = Object.Instantiate(categoryUnitMaterials[i]);
				if (matInfo.materialType == ChartMaterialType.Color)
				{
					if (shadow.HasProperty("_Color"))
					{
						shadow.SetColor("_Color", InverseColor(matInfo.color1));
					}
				}
				else if (matInfo.materialType == ChartMaterialType.Gradient)
				{
					if (shadow.HasProperty("_ColorTop"))
					{
						shadow.SetColor("_ColorTop", InverseColor(matInfo.color1));
					}
					if (shadow.HasProperty("_ColorBottom"))
					{
						shadow.SetColor("_ColorBottom", InverseColor(matInfo.color2));
					}
				}

				shadows[i] = shadow;
			}

			// The shadow materials replace whatever chartInfo.chartMat held before.
			chartInfo.chartMat = shadows;

			//添加点
			float pointWidth = drawAreaWidth / (valueRowNum + 1);
			// Points sit four grid-line radii short of the draw area's depth; the main line and
			// the segment colliders use this same depth.
			float pointDepth = chartInfo.DrawAreaDepth - SingletonBase<ChartConfig>.Instance.gridLineRadius * 4;
			int dataTextIndex = 0;
			Vector3[,] vec3Array = new Vector3[valueRowNum, valueColNum];
			for (int row = 0; row < valueRowNum; row++)
			{
				for (int col = 0; col < valueColNum; col++)
				{
					float pointHeight = 0;
					// A zero range leaves every point on the bottom edge instead of dividing by
					// zero.
					if (!Mathf.Approximately(maxValue, 0))
					{
						// Height is measured from the axis minimum: with BoundaryMinValue 10,
						// range 100, drawAreaHeight 5 and a value of 40, the point is 30 * 0.05 =
						// 1.5 up.
						pointHeight = (values[row, col] - chartInfo.chartVerticalAxisData.BoundaryMinValue) * (drawAreaHeight / maxValue);
					}

					// Positions start at the draw area's lower-left corner, and rows are spaced
					// evenly with a gap at both ends: drawAreaWidth 10 and 4 rows give pointWidth
					// 2 and x offsets 2, 4, 6, 8.
					vec3Array[row, col] = new Vector3((chartInfo.width - drawAreaWidth) * 0.5f, (chartInfo.height - drawAreaHeight) * 0.5f, 0) + new Vector3(pointWidth * (row + 1), pointHeight, 0f);

					GameObject dataText = ChartUtility.CreateTextTip(DrawAreaTextNode, ChartUtility.DecimalApproximation(values[row, col]), SingletonBase<ChartConfig>.Instance.chartDataColumnTextSize, dataTextIndex, FlyingText3D.Justify.Center, false, 0);
					// The label sits half its own height above the point and is pushed toward
					// negative z by half the point depth plus half the 3D text depth, so it is not
					// sunk into the line.
					dataText.transform.localPosition = vec3Array[row, col] + new Vector3(0, dataText.GetComponent<TextObjectInfo>().realHeight * 0.5f, -pointDepth * 0.5f - Text3DSetting.Depth * 0.5f);
					dataTextIndex++;
				}
			}

			// Every sphere is hidden first; only those the single-row branch reuses are shown
			// again, so spheres left from an earlier layout stay hidden.
			for (int i = 0, count = lineSingleNode.childCount; i < count; i++)
			{
				AppUtility.SetActive(lineSingleNode.GetChild(i), false);
			}

			//添加线
			int index = 0;
			int index2 = 0;
			// The shadow line is one third as deep as the main line and 0.5 wider.
			float lineHeight2 = pointDepth * (1f / 3f);
			for (int col = 0; col < valueColNum; col++)
			{
				Vector3[] apexes = new Vector3[valueRowNum];
				for (int row = 0; row < valueRowNum; row++)
				{
					apexes[row] = vec3Array[row, col];
				}

				// Each column adds two children to linNode in order, the main line and then its
				// shadow, so column c owns children 2c and 2c + 1.
				index = CrateLine(chartInfo, linNode, apexes, lineChartWidth, pointDepth, categoryUnitMaterials, index, col);
				index = CrateLine(chartInfo, linNode, apexes, lineChartWidth + 0.5f, lineHeight2, shadows, index, col);

				// With a single row there is no segment to click, so a sphere at the one point
				// serves as the click target instead of a collider.
				if (valueRowNum == 1)
				{
					float pointHeight = 0;
					if (!Mathf.Approximately(maxValue, 0))
					{
						pointHeight = (values[0, col] - chartInfo.chartVerticalAxisData.BoundaryMinValue) * (drawAreaHeight / maxValue);
					}
					Vector3 vec0 = new Vector3((chartInfo.width - drawAreaWidth) * 0.5f, (chartInfo.height - drawAreaHeight) * 0.5f, 0) + new Vector3(pointWidth, pointHeight, 0f);

					//创建控制球
					GameObject controlSphere = null;
					// Spheres are matched to columns by child index; a missing one is created as a
					// new primitive, which has no parent and is attached below.
					if (col < lineSingleNode.childCount)
					{
						controlSphere = lineSingleNode.GetChild(col).gameObject;
					}
					else
					{
						controlSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
					}

					if (controlSphere.transform.parent == null)
					{
						controlSphere.transform.SetParent(lineSingleNode, false);
					}

					AppUtility.SetActive(controlSphere, true);
					// The sphere's diameter is 3.5 line widths.
					controlSphere.transform.localScale = new Vector3(SingletonBase<ChartConfig>.Instance.lineChartWidth * 3.5f, SingletonBase<ChartConfig>.Instance.lineChartWidth * 3.5f, SingletonBase<ChartConfig>.Instance.lineChartWidth * 3.5f);
					controlSphere.transform.localPosition = vec0;

					MeshRenderer mr = controlSphere.GetComponent<MeshRenderer>();
					if (mr != null)
					{
						mr.material = categoryUnitMaterials[col];
					}

					DataColumn dataColumn = ChartUtility.GetComponent<DataColumn>(controlSphere);
					dataColumn.chartInfo = chartInfo;
					dataColumn.rowIndex = 0;
					dataColumn.columnIndex = col;
					dataColumn.value = values[0, col];
					dataColumn.valueLength = maxValue;
					dataColumn.width = 0;
					// Adding the minimum back makes the height value * drawAreaHeight / maxValue,
					// measured from zero: value 40, min 10, range 100 and height 5 give 1.5 + 0.5
					// = 2.
					dataColumn.height = pointHeight + chartInfo.chartVerticalAxisData.BoundaryMinValue * (drawAreaHeight / maxValue);
					dataColumn.depth = chartInfo.DrawAreaDepth;
					dataColumn.onMouseDown.RemoveAllListeners();
					dataColumn.onMouseDown.AddListener(OnMouseDownDataColumn);

					// The data labels are moved right by half the sphere's diameter.
					for (int childIndex = 0, childCount = DrawAreaTextNode.childCount; childIndex < childCount; childIndex++)
					{
						Transform tran = DrawAreaTextNode.GetChild(childIndex);
						tran.localPosition += new Vector3(SingletonBase<ChartConfig>.Instance.lineChartWidth * 3.5f * 0.5f, 0, 0);
					}
				}
				else
				{
					//添加子选择区域
					for (int row = 0; row < valueRowNum - 1; row++)
					{
						// There is one collider per segment between consecutive rows, so a column
						// with n rows gets n - 1 nodes; index2 counts them across all columns,
						// which keeps lineControlNode in column-major order.
						Vector3 vec0 = vec3Array[row, col];
						Vector3 vec1 = vec3Array[row + 1, col];

						GameObject node = null;
						if (index2 < lineControlNode.childCount)
						{
							node = lineControlNode.GetChild(index2).gameObject;
						}

						if (node == null)
						{
							node = new GameObject("Node", typeof(BoxCollider));
						}

						BoxCollider boxCollider = node.GetComponent<BoxCollider>();
						// The box spans the segment's length along its local y axis, the line
						// width across it and the point depth in z.
						boxCollider.size = new Vector3(lineChartWidth, Vector3.Distance(vec0, vec1), pointDepth);

						if (node.transform.parent == null)
						{
							node.transform.SetParent(lineControlNode, false);
						}

						// Vector3.Angle is unsigned, and rotating by its negative about z tilts
						// local up toward +x; this fits every segment because x always grows with
						// the row index.
						node.transform.localRotation = Quaternion.Euler(0, 0, -Vector3.Angle(Vector3.up, vec1 - vec0));
						node.transform.localPosition = (vec0 + vec1) * 0.5f;

						float nodeHeight = 0;
						if (!Mathf.Approximately(maxValue, 0))
						{
							// The collider carries its start point's row, so a click reports that
							// point's data; OnMouseDownDataColumn decides whether the user meant
							// the other end.
							nodeHeight = (values[row, col] - chartInfo.chartVerticalAxisData.BoundaryMinValue) * (drawAreaHeight / maxValue);
						}

						DataColumn dataColumn = ChartUtility.GetComponent<DataColumn>(node);
						dataColumn.chartInfo = chartInfo;
						dataColumn.rowIndex = row;
						dataColumn.columnIndex = col;
						dataColumn.value = values[row, col];
						dataColumn.valueLength = maxValue;
						dataColumn.width = 0;
						dataColumn.height = nodeHeight + chartInfo.chartVerticalAxisData.BoundaryMinValue * (drawAreaHeight / maxValue);
						dataColumn.depth = chartInfo.DrawAreaDepth;
						dataColumn.onMouseDown.RemoveAllListeners();
						dataColumn.onMouseDown.AddListener(OnMouseDownDataColumn);

						index2++;
					}
				}
			}

			// The counts of children used in this pass go to DestroyChildFrom so that leftovers
			// from a larger earlier table are removed; lineSingleNode is only hidden above, not
			// trimmed.
			ChartUtility.DestroyChildFrom(index, linNode);
			ChartUtility.DestroyChildFrom(index2, lineControlNode);
			ChartUtility.DestroyChildFrom(dataTextIndex, DrawAreaTextNode);

			ChartUtility.ToCenter(chartInfo, linNode);
			ChartUtility.ToCenter(chartInfo, lineControlNode);
			ChartUtility.ToCenter(chartInfo, DrawAreaTextNode);
			ChartUtility.ToCenter(chartInfo, lineSingleNode);

			return chartObj;
		}

		protected override void OnMouseDownDataColumn(DataColumn dataColumn)
		{
			if (IsSingleLine(dataColumn.chartInfo))
			{
				//单线点击控制点
				dataColumn.realRowIndex = dataColumn.rowIndex;

				InitControl(SingletonBase<ChartConfig>.Instance.ControlObject, dataColumn, new Vector3(0, 0, 0), true);
			}
			else
			{
				//判断是往上还是往下转移
				Vector2 p0 = CameraManager.MainCamera.WorldToScreenPoint(dataColumn.transform.position);
				// The collider's local up, seen on screen, points from the segment's centre toward
				// the next row's point; a positive dot product with the mouse offset means the
				// click was on that half.
				Vector3 upVector3 = dataColumn.transform.TransformPoint(Vector3.up);
				Vector2 p1 = CameraManager.MainCamera.WorldToScreenPoint(upVector3);
				Vector2 p2 = Input.mousePosition;
				//兼容横竖屏鼠标位置获取
				p2 = AppUtility.ConvertMousePosition(p2);

				bool isUp = Vector2.Dot(p1 - p0, p2 - p0) > 0;
				BoxCollider boxCollider = dataColumn.GetComponent<BoxCollider>();
				// size.y is the segment's length, so half of it reaches either endpoint.
				float scaleY = boxCollider.size.y;

				if (isUp)
				{
					InitControl(SingletonBase<ChartConfig>.Instance.ControlObject, dataColumn, new Vector3(0, scaleY * 0.5f, 0), false);

					ChartControl ctrl = ChartUtility.GetComponent<ChartControl>(SingletonBase<ChartConfig>.Instance.ControlObject);
					float[,] valueArray = dataColumn.chartInfo.table.GetTableValues();
					// The control then edits the next row, so the row index, value and height
					// copied in InitControl are replaced; the height here is value *
					// DrawAreaHeight / range, measured from zero like DataColumn.height.
					ctrl.rowIndex = dataColumn.rowIndex + 1;
					dataColumn.realRowIndex = dataColumn.rowIndex + 1;
					ctrl.value = valueArray[ctrl.rowIndex, ctrl.columnIndex];
					ctrl.height = ctrl.value * (dataColumn.chartInfo.DrawAreaHeight / dataColumn.chartInfo.chartVerticalAxisData.BoundaryRangeValue);
				}
				else
				{
					dataColumn.realRowIndex = dataColumn.rowIndex;
					// isLeft true marks the start point; OnMouseDragControl uses it to choose
					// which end the control follows.
					InitControl(SingletonBase<ChartConfig>.Instance.ControlObject, dataColumn, new Vector3(0, -scaleY * 0.5f, 0), true);
				}
			}

			// For the upper end, realRowIndex names the next row while rowIndex stays the
			// segment's start row.
			RecordDragStart(dataColumn);
		}

		/// <summary>
		/// Parents the shared control to the column's grandparent, scales it by 100, places it on
		/// the given local point of the column and wires its drag events.
		/// </summary>
		void InitControl(GameObject controlObj, DataColumn dataColumn, Vector3 localPosition, bool isLeft)
		{
			controlObj.transform.SetParent(dataColumn.transform.parent.parent, false);
			controlObj.transform.localScale = Vector3.one * 100;
			controlObj.transform.localRotation = Quaternion.identity;
			controlObj.transform.position = dataColumn.transform.TransformPoint(localPosition);
			// This step works in the control's own space, so the line-width term is divided by its
			// y scale: half the unscaled collider height puts the control's bottom on the point,
			// and half a line width clears the line.
			controlObj.transform.position = controlObj.transform.TransformPoint(new Vector3(0, ChartControlHeight(controlObj.transform, false) * 0.5f + SingletonBase<ChartConfig>.Instance.lineChartWidth * 0.5f / controlObj.transform.localScale.y, 0));

			ChartControl ctrl = ChartUtility.GetComponent<ChartControl>(controlObj);
			ctrl.CopyFrom(dataColumn);
			// Listeners are cleared before adding because the one control object is reused for
			// every click; otherwise each click would stack another handler.
			ctrl.onMouseDrag.RemoveAllListeners();
			ctrl.onMouseDrag.AddListener(OnMouseDragControl);
			ctrl.onMouseDragEnd.RemoveAllListeners();
			ctrl.onMouseDragEnd.AddListener(OnMouseDragEndControl);
			ctrl.isLeftControl = isLeft;

			AppUtility.SetActive(controlObj, true);
		}

		protected override void OnMouseDragControl(ChartControlInfo info)
		{
			// Table cells are offset by one row and one column from the value indices.
			info.chartInfo.table.SetData(info.rowIndex + 1, info.columnIndex + 1, ChartUtility.FloatToString(info.dragValue));
			Transform chartTran = ChartUtility.FindParent(info.dataColumnTran, "LineChart");
			// The whole chart is rebuilt on every drag step; because children are reused by index,
			// info.dataColumnTran still refers to the same collider or sphere, now moved.
			GetChart(chartTran.gameObject, info.chartInfo, LineChartType.LineChart3D);
			ChartUtility.ClearTempMaterial();
			//如果是单线拖动，则拖动点之上
			if (IsSingleLine(info.chartInfo))
			{
				// For a single line the control goes above the sphere by half of 2.5 line widths
				// plus the control's scaled height, divided by the sphere's y scale to convert
				// into its local units.
				info.controlTran.position = info.dataColumnTran.TransformPoint(new Vector3(0, (SingletonBase<ChartConfig>.Instance.lineChartWidth * 2.5f + ChartControlHeight(info.controlTran, true)) * 0.5f / info.dataColumnTran.localScale.y, 0));
			}
			else
			{
				BoxCollider boxCollider = info.dataColumnTran.GetComponent<BoxCollider>();
				float scaleY = boxCollider.size.y;

				// The control follows the start point when isLeftControl is set and the end point
				// otherwise, then gets the same lift as in InitControl.
				if (info.isLeftControl)
				{
					info.controlTran.position = info.dataColumnTran.TransformPoint(new Vector3(0, -scaleY * 0.5f, 0));
				}
				else
				{
					info.controlTran.position = info.dataColumnTran.TransformPoint(new Vector3(0, scaleY * 0.5f, 0));
				}

				info.controlTran.position = info.controlTran.TransformPoint(new Vector3(0, ChartControlHeight(info.controlTran, false) * 0.5f + SingletonBase<ChartConfig>.Instance.lineChartWidth * 0.5f / info.controlTran.localScale.y, 0));
			}
		}

		protected override void OnMouseDragEndControl(ChartControlInfo info)
		{
			info.chartInfo.table.SetData(info.rowIndex + 1, info.columnIndex + 1, ChartUtility.FloatToString(info.dragValue));
			GraphAndChart chartObj = AppUtility.GetComponentInParentDeep<GraphAndChart>(info.dataColumnTran);
			GameObject chartTran = null;
			if (chartObj != null)
			{
				chartTran = chartObj.gameObject;
			}
			// CreateChart receives null when no GraphAndChart ancestor is found.
			ChartUtility.CreateChart(chartTran, info.chartInfo);

			DataColumn data = info.dataColumnTran.GetComponent<DataColumn>();

			RecordDragEnd(data);

			// Running the click handler again re-attaches the control to the rebuilt geometry, and
			// this also records a new drag start.
			OnMouseDownDataColumn(data);
		}

		/// <summary>
		/// Reuses lineParent's child at index, or passes null so GenerateLine.GetModel builds a new
		/// one; shapes it from points with material i and returns index + 1 so calls can be
		/// chained.
		/// </summary>
		static int CrateLine(ChartInfo chartInfo, Transform lineParent, Vector3[] points, float lineHeight, float depth, Material[] categoryUnitMaterials, int index, int i)
		{
			GameObject line = null;
			if (index < lineParent.childCount)
			{
				line = lineParent.GetChild(index).gameObject;
			}

			line = GenerateLine.GetModel(line, points, lineHeight, depth, categoryUnitMaterials[i], true);

			if (line.transform.parent == null)
			{
				line.transform.SetParent(lineParent, false);
			}

			line.transform.localPosition = Vector3.zero;
			index++;

			return index;
		}

		/// <summary>
		/// Inverts RGB and keeps alpha: (200, 100, 0, 255) becomes (55, 155, 255, 255).
		/// </summary>
		Color32 InverseColor(Color32 color)
		{
			color = new Color32((byte)(255 - color.r), (byte)(255 - color.g), (byte)(255 - color.b), color.a);
			return color;
		}

		/// <summary>
		/// The click and drag handlers choose between sphere handling and segment handling from
		/// this test alone.
		/// </summary>
		bool IsSingleLine(ChartInfo chartInfo)
		{
			return chartInfo.table.rowCount == 2;
		}
	}
}
