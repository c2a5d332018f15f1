/*
 * Holds the settings of one DynamicBone chain as plain data keyed by object names, so they can be
 * saved to XML, loaded back and later applied to an avatar hierarchy. SerializeToXmlNode writes
 * each field as its own child element under a DynamicBoneConfig element, and
 * DeserializeFromXmlNode reads those elements back by name, so the two must agree on element and
 * attribute names. Copy clones one config into another, giving the key arrays and name lists their
 * own storage. ConfigureComponent is the step that touches the scene: it resolves every stored
 * name against the transforms and colliders under a root bone and fills a DynamicBone component
 * from the fields.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Xml;


namespace HDAvatarEditer
{
	/// <summary>
	/// Scene references are kept as names rather than Transform objects, so a config can be applied
	/// to any hierarchy whose names match. The Range marks below only shape inspector sliders;
	/// values set by Copy or read from XML are not clamped.
	/// </summary>
	public class DynamicBoneConfig
	{
		/// <summary>
		/// Name of the transform that receives the DynamicBone; ConfigureComponent takes the first
		/// active transform under the root bone, the root included, with exactly this name.
		/// </summary>
		public string m_object = "";
		/// <summary>
		/// Name of the chain's start transform, matched against the root bone first and then
		/// against its descendants.
		/// </summary>
		public string m_Root = "";

		//运行刷新率
		public float m_UpdateRate = 60.0f;

		//阻尼
		[Range(0, 1)]
		public float m_Damping = 0.1f;
		/// <summary>
		/// Keys for the damping curve along the chain. It stays null until set or loaded, while
		/// Copy and SerializeToXmlNode read its Length and elements, so each of the five key arrays
		/// needs a value, even an empty array, before those calls.
		/// </summary>
		public Keyframe[] m_DampingDistrib = null;

		//弹性
		[Range(0, 1)]
		public float m_Elasticity = 0.1f;
		/// <summary>
		/// Keys for the elasticity curve, under the same null rule as the damping keys.
		/// </summary>
		public Keyframe[] m_ElasticityDistrib = null;

		//刚度
		[Range(0, 1)]
		public float m_Stiffness = 0.1f;
		/// <summary>
		/// Keys for the stiffness curve, under the same null rule.
		/// </summary>
		public Keyframe[] m_StiffnessDistrib = null;

		//惯性系数
		[Range(0, 1)]
		public float m_Inert = 0;
		/// <summary>
		/// Keys for the inertia curve, under the same null rule.
		/// </summary>
		public Keyframe[] m_InertDistrib = null;

		//碰撞半径
		public float m_Radius = 0;
		/// <summary>
		/// Keys for the radius curve, under the same null rule.
		/// </summary>
		public Keyframe[] m_RadiusDistrib = null;

		//末端长度
		public float m_EndLength = 0;
		//末端偏移
		public Vector3 m_EndOffset = Vector3.zero;
		//重力
		public Vector3 m_Gravity = Vector3.zero;
		//外力
		public Vector3 m_Force = Vector3.zero;

		//碰撞体索引
		public List<string> m_Colliders = new List<string>();
		//排除的显隐体
		public List<string> m_Exclusions = new List<string>();

		//冻结轴
		public DynamicBone.FreezeAxis m_FreezeAxis = DynamicBone.FreezeAxis.None;
		//开启超距禁用
		public bool m_DistantDisable = false;
		//参考物体
		public string m_ReferenceObject = "None";
		//禁用距离
		public float m_DistanceToObject = 20;


		/// <summary>
		/// Makes this config a copy of another that shares no arrays or lists with it: each key
		/// array is reallocated and filled by CopyTo, and GetRange over the full count returns new
		/// lists. Keyframe and Vector3 are structs and strings are immutable, so plain assignment
		/// covers the rest. The source's key arrays and name lists must be non-null, since their
		/// Length and Count are read.
		/// </summary>
		public void Copy(DynamicBoneConfig config)
		{
			m_object = config.m_object;
			m_Root = config.m_Root;
			m_UpdateRate = config.m_UpdateRate;
			m_Damping = config.m_Damping;
			m_DampingDistrib = new Keyframe[config.m_DampingDistrib.Length];
			config.m_DampingDistrib.CopyTo(m_DampingDistrib, 0);
			m_Elasticity = config.m_Elasticity;
			m_ElasticityDistrib = new Keyframe[config.m_ElasticityDistrib.Length];
			config.m_ElasticityDistrib.CopyTo(m_ElasticityDistrib, 0);
			m_Stiffness = config.m_Stiffness;
			m_StiffnessDistrib = new Keyframe[config.m_StiffnessDistrib.Length];
			config.m_StiffnessDistrib.CopyTo(m_StiffnessDistrib, 0);
			m_Inert = config.m_Inert;
			m_InertDistrib = new Keyframe[config.m_InertDistrib.Length];
			config.m_InertDistrib.CopyTo(m_InertDistrib, 0);
			m_Radius = config.m_Radius;
			m_RadiusDistrib = new Keyframe[config.m_RadiusDistrib.Length];
			config.m_RadiusDistrib.CopyTo(m_RadiusDistrib, 0);
			m_EndLength = config.m_EndLength;
			m_EndOffset = config.m_EndOffset;
			m_Gravity = config.m_Gravity;
			m_Force = config.m_Force;
			// GetRange(0, Count) on an empty list still yields a new empty list, so even then no
			// storage is shared with the source.
			m_Colliders = config.m_Colliders.GetRange(0,config.m_Colliders.Count);
			m_Exclusions = config.m_Exclusions.GetRange(0, config.m_Exclusions.Count);
			m_FreezeAxis = config.m_FreezeAxis;
			m_DistantDisable = config.m_DistantDisable;
			m_ReferenceObject = config.m_ReferenceObject;
			m_DistanceToObject = config.m_DistanceToObject;
		}
		/// <summary>
		/// Appends one DynamicBoneConfig element to parentnode, using doc only to create nodes.
		/// Scalars go into an attribute named like their element, vectors get X, Y and Z
		/// attributes, and key arrays become KeyFrame children, the layout DeserializeFromXmlNode
		/// expects.
		/// </summary>
		public void SerializeToXmlNode(ref XmlDocument doc, XmlNode parentnode)
		{
			// All nodes are built first and attached to parentnode only at the very end, so a
			// throw part-way through leaves parentnode unchanged.
			XmlNode root = doc.CreateElement("DynamicBoneConfig");
			XmlNode obj = doc.CreateElement("Object");
			XmlNode Rt = doc.CreateElement("Root");
			//刷新率
			XmlNode rate = doc.CreateElement("UpdateRate");
			//阻尼
			XmlNode D = doc.CreateElement("Damping");
			XmlNode Dd = doc.CreateElement("DampingDistrib");
			//弹性
			XmlNode E = doc.CreateElement("Elasticity");
			XmlNode Ed = doc.CreateElement("ElasticityDistrib");
			//刚度
			XmlNode S = doc.CreateElement("Stiffness");
			XmlNode Sd = doc.CreateElement("StiffnessDistrib");
			//惯性
			XmlNode It = doc.CreateElement("Inert");
			XmlNode Id = doc.CreateElement("InertDistrib");
			//碰撞半径
			XmlNode R = doc.CreateElement("Radius");
			XmlNode Rd = doc.CreateElement("RadiusDistrib");
			//末端长度与偏移
			XmlNode EL = doc.CreateElement("EndLength");
			XmlNode EO = doc.CreateElement("EndOffset");
			//重力
			XmlNode G = doc.CreateElement("Gravity");
			XmlNode F = doc.CreateElement("Force");
			//碰撞体
			XmlNode Cols = doc.CreateElement("Colliders");
			//排除体
			XmlNode Ex = doc.CreateElement("Exclusions");
			//冻结轴
			XmlNode Fre = doc.CreateElement("FreezeAxis");
			//开启超距禁用
			XmlNode DisD = doc.CreateElement("DistantDisable");
			//参考位置
			XmlNode RefObj = doc.CreateElement("ReferenceObject");
			//禁用距离
			XmlNode Dist = doc.CreateElement("DistanceToObject");


			(obj as XmlElement).SetAttribute("Object", m_object);
			(Rt as XmlElement).SetAttribute("Root", m_Root);
			(rate as XmlElement).SetAttribute("UpdateRate", m_UpdateRate.ToString(CultureInfo.InvariantCulture));
			(D as XmlElement).SetAttribute("Damping", m_Damping.ToString(CultureInfo.InvariantCulture));
			// Numbers are written and read in the invariant culture, so a file reads back the same
			// under any decimal-separator setting. A key array that is null throws here.
			foreach (Keyframe kf in m_DampingDistrib)
			{
				// Each key keeps its time, value, both tangents and tangentMode; a key at time 0.5
				// with value 0.2 becomes a KeyFrame with Time="0.5" and Value="0.2" beside its
				// tangent attributes.
				XmlNode kfnode = doc.CreateElement("KeyFrame");
				(kfnode as XmlElement).SetAttribute("InTangent", kf.inTangent.ToString(CultureInfo.InvariantCulture));
				(kfnode as XmlElement).SetAttribute("OutTangent", kf.outTangent.ToString(CultureInfo.InvariantCulture));
				(kfnode as XmlElement).SetAttribute("TangentMode", kf.tangentMode.ToString());
				(kfnode as XmlElement).SetAttribute("Time", kf.time.ToString(CultureInfo.InvariantCulture));
				(kfnode as XmlElement).SetAttribute("Value", kf.value.ToString(CultureInfo.InvariantCulture));
				Dd.AppendChild(kfnode);
			}

			(E as XmlElement).SetAttribute("Elasticity", m_Elasticity.ToString(CultureInfo.InvariantCulture));
			foreach (Keyframe kf in m_ElasticityDistrib)
			{
				XmlNode kfnode = doc.CreateElement("KeyFrame");
				(kfnode as XmlElement).SetAttribute("InTangent", kf.inTangent.ToString(CultureInfo.InvariantCulture));
				(kfnode as XmlElement).SetAttribute("OutTangent", kf.outTangent.ToString(CultureInfo.InvariantCulture));
				(kfnode as XmlElement).SetAttribute("TangentMode", kf.tangentMode.ToString());
				(kfnode as XmlElement).SetAttribute("Time", kf.time.ToString(CultureInfo.InvariantCulture));
				(kfnode as XmlElement).SetAttribute("Value", kf.value.ToString(CultureInfo.InvariantCulture));
				Ed.AppendChild(kfnode);
			}

			(S as XmlElement).SetAttribute("Stiffness", m_Stiffness.ToString(CultureInfo.InvariantCulture));
			foreach (Keyframe kf in m_StiffnessDistrib)
			{
				XmlNode kfnode = doc.CreateElement("KeyFrame");
				(kfnode as XmlElement).SetAttribute("InTangent", kf.inTangent.ToString(CultureInfo.InvariantCulture));
				(kfnode as XmlElement).SetAttribute("OutTangent", kf.outTangent.ToString(CultureInfo.InvariantCulture));
				(kfnode as XmlElement).SetAttribute("TangentMode", kf.tangentMode.ToString());
				(kfnode as XmlElement).SetAttribute("Time", kf.time.ToString(CultureInfo.InvariantCulture));
				(kfnode as XmlElement).SetAttribute("Value", kf.value.ToString(CultureInfo.InvariantCulture));
				Sd.AppendChild(kfnode);
			}

			(It as XmlElement).SetAttribute("Inert", m_Inert.ToString(CultureInfo.InvariantCulture));
			foreach (Keyframe kf in m_InertDistrib)
			{
				XmlNode kfnode = doc.CreateElement("KeyFrame");
				(kfnode as XmlElement).SetAttribute("InTangent", kf.inTangent.ToString(CultureInfo.InvariantCulture));
				(kfnode as XmlElement).SetAttribute("OutTangent", kf.outTangent.ToString(CultureInfo.InvariantCulture));
				(kfnode as XmlElement).SetAttribute("TangentMode", kf.tangentMode.ToString());
				(kfnode as XmlElement).SetAttribute("Time", kf.time.ToString(CultureInfo.InvariantCulture));
				(kfnode as XmlElement).SetAttribute("Value", kf.value.ToString(CultureInfo.InvariantCulture));
				Id.AppendChild(kfnode);
			}

			(R as XmlElement).SetAttribute("Radius", m_Radius.ToString(CultureInfo.InvariantCulture));
			foreach (Keyframe kf in m_RadiusDistrib)
			{
				XmlNode kfnode = doc.CreateElement("KeyFrame");
				(kfnode as XmlElement).SetAttribute("InTangent", kf.inTangent.ToString(CultureInfo.InvariantCulture));
				(kfnode as XmlElement).SetAttribute("OutTangent", kf.outTangent.ToString(CultureInfo.InvariantCulture));
				(kfnode as XmlElement).SetAttribute("TangentMode", kf.tangentMode.ToString());
				(kfnode as XmlElement).SetAttribute("Time", kf.time.ToString(CultureInfo.InvariantCulture));
				(kfnode as XmlElement).SetAttribute("Value", kf.value.ToString(CultureInfo.InvariantCulture));
				Rd.AppendChild(kfnode);
			}

			(EL as XmlElement).SetAttribute("EndLength", m_EndLength.ToString(CultureInfo.InvariantCulture));
			(EO as XmlElement).SetAttribute("X", m_EndOffset.x.ToString(CultureInfo.InvariantCulture));
			(EO as XmlElement).SetAttribute("Y", m_EndOffset.y.ToString(CultureInfo.InvariantCulture));
			(EO as XmlElement).SetAttribute("Z", m_EndOffset.z.ToString(CultureInfo.InvariantCulture));
			(G as XmlElement).SetAttribute("X", m_Gravity.x.ToString(CultureInfo.InvariantCulture));
			(G as XmlElement).SetAttribute("Y", m_Gravity.y.ToString(CultureInfo.InvariantCulture));
			(G as XmlElement).SetAttribute("Z", m_Gravity.z.ToString(CultureInfo.InvariantCulture));
			(F as XmlElement).SetAttribute("X", m_Force.x.ToString(CultureInfo.InvariantCulture));
			(F as XmlElement).SetAttribute("Y", m_Force.y.ToString(CultureInfo.InvariantCulture));
			(F as XmlElement).SetAttribute("Z", m_Force.z.ToString(CultureInfo.InvariantCulture));

			// One Collider child per stored name, in list order; repeated and empty names are
			// written as they are.
			foreach (string col in m_Colliders)
			{
				XmlNode colnode = doc.CreateElement("Collider");
				(colnode as XmlElement).SetAttribute("Name", col);
				Cols.AppendChild(colnode);
			}
			foreach (string exc in m_Exclusions)
			{
				XmlNode exnode = doc.CreateElement("Exclusion");
				(exnode as XmlElement).SetAttribute("Name", exc);
				Ex.AppendChild(exnode);
			}

			// The axis is written as its name rather than its numeric value; a value outside these
			// four cases gets no attribute, and reading that element back leaves the loaded field
			// unchanged.
			switch (m_FreezeAxis)
			{
				case DynamicBone.FreezeAxis.None:
					(Fre as XmlElement).SetAttribute("FreezeAxis", "None");
					break;
				case DynamicBone.FreezeAxis.X:
					(Fre as XmlElement).SetAttribute("FreezeAxis", "X");
					break;
				case DynamicBone.FreezeAxis.Y:
					(Fre as XmlElement).SetAttribute("FreezeAxis", "Y");
					break;
				case DynamicBone.FreezeAxis.Z:
					(Fre as XmlElement).SetAttribute("FreezeAxis", "Z");
					break;
			}

			(DisD as XmlElement).SetAttribute("DistantDisable", m_DistantDisable.ToString());
			(RefObj as XmlElement).SetAttribute("ReferenceObject", m_ReferenceObject);
			(Dist as XmlElement).SetAttribute("DistanceToObject", m_DistanceToObject.ToString(CultureInfo.InvariantCulture));
			// Append order fixes the order of children in the file, but DeserializeFromXmlNode
			// matches children by name, so reordering these lines does not break loading.
			root.AppendChild(obj);
			root.AppendChild(Rt);
			root.AppendChild(rate);
			root.AppendChild(D);
			root.AppendChild(Dd);
			root.AppendChild(E);
			root.AppendChild(Ed);
			root.AppendChild(S);
			root.AppendChild(Sd);
			root.AppendChild(It);
			root.AppendChild(Id);
			root.AppendChild(R);
			root.AppendChild(Rd);
			root.AppendChild(EL);
			root.AppendChild(EO);
			root.AppendChild(G);
			root.AppendChild(F);
			root.AppendChild(Cols);
			root.AppendChild(Ex);
			root.AppendChild(Fre);
			root.AppendChild(DisD);
			root.AppendChild(RefObj);
			root.AppendChild(Dist);
			parentnode.AppendChild(root);
		}
		/// <summary>
		/// Reads fields from an element written by SerializeToXmlNode. A null node or one with
		/// another name is ignored; unknown children are skipped and missing ones leave their
		/// fields as they were, so a partial file only overwrites what it contains.
		/// </summary>
		public void DeserializeFromXmlNode(XmlNode node)
		{
			if (node == null || node.Name != "DynamicBoneConfig") return;
			foreach (XmlNode child in node.ChildNodes)
			{
				switch (child.Name)
				{
					case "Object":
						m_object = (child as XmlElement).GetAttribute("Object");
						break;
					case "Root":
						m_Root = (child as XmlElement).GetAttribute("Root");
						break;
					case "UpdateRate":
						// GetAttribute returns an empty string for a missing attribute, which
						// float.Parse rejects; a bad value stops the load with the earlier fields
						// already assigned.
						m_UpdateRate = float.Parse((child as XmlElement).GetAttribute("UpdateRate"), CultureInfo.InvariantCulture);
						break;
					case "Damping":
						m_Damping = float.Parse((child as XmlElement).GetAttribute("Damping"), CultureInfo.InvariantCulture);
						break;
					case "DampingDistrib":
						{
							// Each child is cast to XmlElement and must carry all five KeyFrame
							// attributes. The list is copied into a new array, so an empty
							// DampingDistrib element gives an empty array rather than null; the
							// other four curves are read the same way.
							List<Keyframe> kfs = new List<Keyframe>();
							foreach (XmlNode cnode in child.ChildNodes)
							{
								Keyframe kf = new Keyframe();
								kf.inTangent = float.Parse((cnode as XmlElement).GetAttribute("InTangent"), CultureInfo.InvariantCulture);
								kf.outTangent = float.Parse((cnode as XmlElement).GetAttribute("OutTangent"), CultureInfo.InvariantCulture);
								kf.tangentMode = int.Parse((cnode as XmlElement).GetAttribute("TangentMode"));
								kf.time = float.Parse((cnode as XmlElement).GetAttribute("Time"), CultureInfo.InvariantCulture);
								kf.value = float.Parse((cnode as XmlElement).GetAttribute("Value"), CultureInfo.InvariantCulture);
								kfs.Add(kf);
							}
							m_DampingDistrib = new Keyframe[kfs.Count];
							for (int i = 0; i < kfs.Count; i++)
							{
								m_DampingDistrib[i] = kfs[i];
							}
							break;
						}
					case "Elasticity":
						m_Elasticity = float.Parse((child as XmlElement).GetAttribute("Elasticity"), CultureInfo.InvariantCulture);
						break;
					case "ElasticityDistrib":
						{
							List<Keyframe> kfs = new List<Keyframe>();
							foreach (XmlNode cnode in child.ChildNodes)
							{
								Keyframe kf = new Keyframe();
								kf.inTangent = float.Parse((cnode as XmlElement).GetAttribute("InTangent"), CultureInfo.InvariantCulture);
								kf.outTangent = float.Parse((cnode as XmlElement).GetAttribute("OutTangent"), CultureInfo.InvariantCulture);
								kf.tangentMode = int.Parse((cnode as XmlElement).GetAttribute("TangentMode"));
								kf.time = float.Parse((cnode as XmlElement).GetAttribute("Time"), CultureInfo.InvariantCulture);
								kf.value = float.Parse((cnode as XmlElement).GetAttribute("Value"), CultureInfo.InvariantCulture);
								kfs.Add(kf);
							}
							m_ElasticityDistrib = new Keyframe[kfs.Count];
							for (int i = 0; i < kfs.Count; i++)
							{
								m_ElasticityDistrib[i] = kfs[i];
							}
							break;
						}
					case "Stiffness":
						m_Stiffness = float.Parse((child as XmlElement).GetAttribute("Stiffness"), CultureInfo.InvariantCulture);
						break;
					case "StiffnessDistrib":
						{
							List<Keyframe> kfs = new List<Keyframe>();
							foreach (XmlNode cnode in child.ChildNodes)
							{
								Keyframe kf = new Keyframe();
								kf.inTangent = float.Parse((cnode as XmlElement).GetAttribute("InTangent"), CultureInfo.InvariantCulture);
								kf.outTangent = float.Parse((cnode as XmlElement).GetAttribute("OutTangent"), CultureInfo.InvariantCulture);
								kf.tangentMode = int.Parse((cnode as XmlElement).GetAttribute("TangentMode"));
								kf.time = float.Parse((cnode as XmlElement).GetAttribute("Time"), CultureInfo.InvariantCulture);
								kf.value = float.Parse((cnode as XmlElement).GetAttribute("Value"), CultureInfo.InvariantCulture);
								kfs.Add(kf);
							}
							m_StiffnessDistrib = new Keyframe[kfs.Count];
							for (int i = 0; i < kfs.Count; i++)
							{
								m_StiffnessDistrib[i] = kfs[i];
							}
							break;
						}
					case "Inert":
						m_Inert = float.Parse((child as XmlElement).GetAttribute("Inert"), CultureInfo.InvariantCulture);
						break;
					case "InertDistrib":
						{
							List<Keyframe> kfs = new List<Keyframe>();
							foreach (XmlNode cnode in child.ChildNodes)
							{
								Keyframe kf = new Keyframe();
								kf.inTangent = float.Parse((cnode as XmlElement).GetAttribute("InTangent"), CultureInfo.InvariantCulture);
								kf.outTangent = float.Parse((cnode as XmlElement).GetAttribute("OutTangent"), CultureInfo.InvariantCulture);
								kf.tangentMode = int.Parse((cnode as XmlElement).GetAttribute("TangentMode"));
								kf.time = float.Parse((cnode as XmlElement).GetAttribute("Time"), CultureInfo.InvariantCulture);
								kf.value = float.Parse((cnode as XmlElement).GetAttribute("Value"), CultureInfo.InvariantCulture);
								kfs.Add(kf);
							}
							m_InertDistrib = new Keyframe[kfs.Count];
							for (int i = 0; i < kfs.Count; i++)
							{
								m_InertDistrib[i] = kfs[i];
							}
							break;
						}
					case "Radius":
						m_Radius = float.Parse((child as XmlElement).GetAttribute("Radius"), CultureInfo.InvariantCulture);
						break;
					case "RadiusDistrib":
						{
							List<Keyframe> kfs = new List<Keyframe>();
							foreach (XmlNode cnode in child.ChildNodes)
							{
								Keyframe kf = new Keyframe();
								kf.inTangent = float.Parse((cnode as XmlElement).GetAttribute("InTangent"), CultureInfo.InvariantCulture);
								kf.outTangent = float.Parse((cnode as XmlElement).GetAttribute("OutTangent"), CultureInfo.InvariantCulture);
								kf.tangentMode = int.Parse((cnode as XmlElement).GetAttribute("TangentMode"));
								kf.time = float.Parse((cnode as XmlElement).GetAttribute("Time"), CultureInfo.InvariantCulture);
								kf.value = float.Parse((cnode as XmlElement).GetAttribute("Value"), CultureInfo.InvariantCulture);
								kfs.Add(kf);
							}
							m_RadiusDistrib = new Keyframe[kfs.Count];
							for (int i = 0; i < kfs.Count; i++)
							{
								m_RadiusDistrib[i] = kfs[i];
							}
							break;
						}
					case "EndLength":
						m_EndLength = float.Parse((child as XmlElement).GetAttribute("EndLength"), CultureInfo.InvariantCulture);
						break;
					case "EndOffset":
						{
							// All three components are parsed before the vector is built, so a bad
							// Y or Z leaves the old offset in place; Gravity and Force follow the
							// same pattern.
							float x = float.Parse((child as XmlElement).GetAttribute("X"), CultureInfo.InvariantCulture);
							float y = float.Parse((child as XmlElement).GetAttribute("Y"), CultureInfo.InvariantCulture);
							float z = float.Parse((child as XmlElement).GetAttribute("Z"), CultureInfo.InvariantCulture);
							m_EndOffset = new Vector3(x, y, z);
						}
						break;
					case "Gravity":
						{
							float x = float.Parse((child as XmlElement).GetAttribute("X"), CultureInfo.InvariantCulture);
							float y = float.Parse((child as XmlElement).GetAttribute("Y"), CultureInfo.InvariantCulture);
							float z = float.Parse((child as XmlElement).GetAttribute("Z"), CultureInfo.InvariantCulture);
							m_Gravity = new Vector3(x, y, z);
						}
						break;
					case "Force":
						{
							float x = float.Parse((child as XmlElement).GetAttribute("X"), CultureInfo.InvariantCulture);
							float y = float.Parse((child as XmlElement).GetAttribute("Y"), CultureInfo.InvariantCulture);
							float z = float.Parse((child as XmlElement).GetAttribute("Z"), CultureInfo.InvariantCulture);
							m_Force = new Vector3(x, y, z);
						}
						break;
					case "Colliders":
						// Names are appended without clearing the list, so loading into a config
						// that already holds names keeps them and can repeat them; Exclusions
						// behave the same.
						foreach (XmlNode cnode in child.ChildNodes)
						{
							string name = (cnode as XmlElement).GetAttribute("Name");
							m_Colliders.Add(name);
						}
						break;
					case "Exclusions":
						foreach (XmlNode cnode in child.ChildNodes)
						{
							string name = (cnode as XmlElement).GetAttribute("Name");
							m_Exclusions.Add(name);
						}
						break;
					case "FreezeAxis":
						// Text other than the four names, including a missing attribute, matches
						// no case and leaves m_FreezeAxis as it was.
						switch ((child as XmlElement).GetAttribute("FreezeAxis"))
						{
							case "None":
								m_FreezeAxis = DynamicBone.FreezeAxis.None;
								break;
							case "X":
								m_FreezeAxis = DynamicBone.FreezeAxis.X;
								break;
							case "Y":
								m_FreezeAxis = DynamicBone.FreezeAxis.Y;
								break;
							case "Z":
								m_FreezeAxis = DynamicBone.FreezeAxis.Z;
								break;
						}
						break;
					case "DistantDisable":
						// Only the exact text False turns the flag off; anything else, such as
						// false, an empty value or a missing attribute, turns it on. bool.ToString
						// writes True or False, so files written by SerializeToXmlNode read back
						// correctly.
						if ("False" == (child as XmlElement).GetAttribute("DistantDisable"))
						{
							m_DistantDisable = false;
						}
						else
						{
							m_DistantDisable = true;
						}
						break;
					case "ReferenceObject":
						m_ReferenceObject = (child as XmlElement).GetAttribute("ReferenceObject");
						break;
					case "DistanceToObject":
						m_DistanceToObject = float.Parse((child as XmlElement).GetAttribute("DistanceToObject"), CultureInfo.InvariantCulture);
						break;
				}
			}
		}
		/// <summary>
		/// Applies this config to a live hierarchy: finds the target by name among rootBone and its
		/// active descendants, reuses the DynamicBone already on it or adds one, then copies every
		/// field over while turning names into references. A null rootBone or an unmatched target
		/// name returns before any component is added.
		/// </summary>
		public void ConfigureComponent(Transform rootBone,DBONEQUELITY quality)
		{
			if (rootBone == null) return;
			Transform dynamicObj = null;
			// This one snapshot, rootBone included and inactive objects left out, is reused for
			// the root, exclusion and reference lookups below.
			Transform[] childObjs = rootBone.GetComponentsInChildren<Transform>();
			for (int i = 0; i < childObjs.Length; i++)
			{
				// The first match wins; later transforms with the same name are ignored.
				if (childObjs[i].name == m_object)
				{
					dynamicObj = childObjs[i];
					break;
				}
			}
			if (dynamicObj == null) return;

			DynamicBone dyb;
			if (dynamicObj.gameObject.GetComponent<DynamicBone>())
			{
				dyb = dynamicObj.gameObject.GetComponent<DynamicBone>();
			}
			else
			{
				dyb = dynamicObj.gameObject.AddComponent<DynamicBone>();
			}
			// Unlike the target search, this loop does not break, so when several transforms share
			// the name the last one in the array is used. With no match, dyb.m_Root keeps its
			// prior value: the reused component's old root or the new component's default.
			if (m_Root == rootBone.name)
			{
				dyb.m_Root = rootBone;
			}
			else
			{
				for (int i = 0; i < childObjs.Length; i++)
				{
					if (m_Root == childObjs[i].name)
					{
						dyb.m_Root = childObjs[i];
					}
				}
			}
			dyb.m_UpdateRate = m_UpdateRate;
			dyb.m_Damping = m_Damping;
			dyb.m_DampingDistrib = new AnimationCurve(m_DampingDistrib);
			dyb.m_Elasticity = m_Elasticity;
			dyb.m_ElasticityDistrib = new AnimationCurve(m_ElasticityDistrib);
			dyb.m_Stiffness = m_Stiffness;
			dyb.m_StiffnessDistrib = new AnimationCurve(m_StiffnessDistrib);
			dyb.m_Inert = m_Inert;
			dyb.m_InertDistrib = new AnimationCurve(m_InertDistrib);
			dyb.m_Radius = m_Radius;
			dyb.m_RadiusDistrib = new AnimationCurve(m_RadiusDistrib);
			dyb.m_EndLength = m_EndLength;
			dyb.m_EndOffset = m_EndOffset;
			dyb.m_Gravity = m_Gravity;
			dyb.m_Force = m_Force;
			// The collider list is replaced, not merged, so colliders already set on a reused
			// component are dropped. Candidates come only from DynamicBoneCollider components
			// under rootBone.
			dyb.m_Colliders = new List<DynamicBoneCollider>();
			DynamicBoneCollider[] cols = rootBone.GetComponentsInChildren<DynamicBoneCollider>();
			// With names stored, each name adds every candidate whose object has that name, so a
			// repeated name adds its colliders twice; with no names, every candidate is used.
			// Example: names {Head} over colliders on Head and Chest gives only Head, while an
			// empty list gives both.
			if(m_Colliders!=null && m_Colliders.Count>0)
			{
				foreach(string col in m_Colliders)
				{
					for(int i=0;i<cols.Length;i++)
					{
						if(col == cols[i].gameObject.name)
							dyb.m_Colliders.Add(cols[i]);
					}
				}
			}else
				dyb.m_Colliders.AddRange(cols);
			
			// Every transform named like an exclusion is added; rootBone is checked first and,
			// when it matches, descendants are not searched for that name. Names matching nothing
			// are skipped without notice.
			dyb.m_Exclusions = new List<Transform>();
			foreach (string exc in m_Exclusions)
			{
				if (rootBone.name == exc)
					dyb.m_Exclusions.Add(rootBone);
				else
				{
					for (int i = 0; i < childObjs.Length; i++)
					{
						if (childObjs[i].name == exc)
							dyb.m_Exclusions.Add(childObjs[i]);
					}
				}
			}
			dyb.m_FreezeAxis = m_FreezeAxis;
			dyb.m_DistantDisable = m_DistantDisable;
			// The default None finds a reference only if some object is literally named None;
			// otherwise, as with the root, the last match wins and no match keeps the component's
			// existing reference.
			if (rootBone.name == m_ReferenceObject)
				dyb.m_ReferenceObject = rootBone;
			else
			{
				for (int i = 0; i < childObjs.Length; i++)
				{
					if (childObjs[i].name == m_ReferenceObject)
						dyb.m_ReferenceObject = childObjs[i];
				}
			}

			// Quality is not part of the stored config, so every call must supply it.
			dyb.quality = quality;
		}
	}
}
