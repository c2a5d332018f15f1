/*
 * Flattens a SharpFont glyph outline into a list of points plus the index of the last point of
 * each contour. Decompose hands four static callbacks to FreeType's outline walker; they share
 * static fields for the pen position, the step size and the lists being filled, so only one
 * decomposition can run at a time. Lines add their end point, while curves are sampled at
 * multiples of t before their end point.
 */
using System.Collections.Generic;
using SharpFont;
using PriviZo.FlyingText3D.Triangulation;
using System;

namespace PriviZo.FlyingText3D
{
	/// <summary>
	/// Decompose outline.
	/// </summary>
	class DecomposeOutline
	{
		static Vertex from;
		static List<Vertex> tempBezierPoints;
		static List<int> tempContours;
		static float tempT;
		static float progress;

		public static bool Decompose(Outline outline, float t, out Vertex[] bezierPoints, out int[] contours)
		{
			// t is the curve sampling step, not a count; values outside (0, 1) fall back to 0.5,
			// one midpoint per curve.
			if (t <= 0 || t >= 1)
			{
				t = 0.5f;
			}
			tempT = t;
			if (tempBezierPoints == null)
			{
				tempBezierPoints = new List<Vertex>(outline.Points.Length);
			}
			if (tempContours == null)
			{
				tempContours = new List<int>(outline.ContoursCount);
			}
			try
			{
				OutlineFuncs outlineFuncs = new OutlineFuncs(MoveToFunc, LineToFunc, ConicToFunc, CubicToFunc, 1, 1);
				outline.Decompose(outlineFuncs, IntPtr.Zero);
			}
			catch
			{
				// On an exception the points gathered so far are returned with false.
				bezierPoints = tempBezierPoints.ToArray();
				contours = tempContours.ToArray();
				return false;
			}
			// No MoveTo follows the last contour, so its end index is added here unless already
			// recorded.
			if (tempContours.Count == 0 || tempContours[tempContours.Count - 1] < tempBezierPoints.Count - 1)
			{
				tempContours.Add(tempBezierPoints.Count - 1);
			}
			bezierPoints = tempBezierPoints.ToArray();
			contours = tempContours.ToArray();
			tempBezierPoints.Clear();
			tempContours.Clear();
			return true;
		}

		[MonoPInvokeCallback]
		static int MoveToFunc(ref FTVector to, IntPtr user)
		{
			from = FTVectorToVector(to);
			int count = tempBezierPoints.Count - 1;
			// Before a new contour starts, the index of the previous contour's last point is
			// recorded.
			if (count > 0)
			{
				tempContours.Add(count);
			}
			AddDecomposePoint(tempBezierPoints, from);
			return 0; // 新轮廓起点
		}

		[MonoPInvokeCallback]
		static int LineToFunc(ref FTVector to, IntPtr user)
		{
			from = FTVectorToVector(to);
			AddDecomposePoint(tempBezierPoints, from);
			return 0; // 线段
		}

		[MonoPInvokeCallback]
		static int ConicToFunc(ref FTVector control, ref FTVector to, IntPtr user)
		{
			var c = FTVectorToVector(control); // 控制点
			var point = FTVectorToVector(to);
			progress = tempT;
			// With t = 0.25, samples at 0.25, 0.5 and 0.75 are added, then the end point itself.
			while (progress < 1f)
			{
				AddDecomposePoint(tempBezierPoints, FontMath.Bezier(from, point, c, progress));
				progress += tempT;
			}
			AddDecomposePoint(tempBezierPoints, point);
			from = point;
			return 0; // 二次曲线
		}

		[MonoPInvokeCallback]
		static int CubicToFunc(ref FTVector control1, ref FTVector control2, ref FTVector to, IntPtr user)
		{
			var c1 = FTVectorToVector(control1); // 控制点1
			var c2 = FTVectorToVector(control2); // 控制点2
			var point = FTVectorToVector(to);
			progress = tempT;
			while (progress < 1f)
			{
				AddDecomposePoint(tempBezierPoints, FontMath.Bezier(from, point, c1, c2, progress));
				progress += tempT;
			}
			AddDecomposePoint(tempBezierPoints, point);
			from = point;
			return 0; // 三次曲线
		}

		static void AddDecomposePoint(List<Vertex> bezierPoints, Vertex point)
		{
			bezierPoints.Add(point);
		}

		static Vertex FTVectorToVector(FTVector ftVector)
		{
			return new Vertex(ftVector.X.ToDouble(), ftVector.Y.ToDouble());
		}
	}
}
