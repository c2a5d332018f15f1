// The Dynamic Bone asset the avatar editer vendors (its quality is the editer's DBONEQUELITY): the spring-bone settings, kept as set (no simulation).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plain data holder: every setting is a public field with its default, and the class has no
/// methods, so nothing here reads or changes them.
/// </summary>
public class DynamicBone : MonoBehaviour
{
    public Transform m_Root = null;
    public float m_UpdateRate = 60.0f;
    public float m_Damping = 0.1f;
    /// <summary>
    /// Each Distrib curve pairs with the scalar field just above it and starts null.
    /// </summary>
    public AnimationCurve m_DampingDistrib = null;
    public float m_Elasticity = 0.1f;
    public AnimationCurve m_ElasticityDistrib = null;
    public float m_Stiffness = 0.1f;
    public AnimationCurve m_StiffnessDistrib = null;
    public float m_Inert = 0;
    public AnimationCurve m_InertDistrib = null;
    public float m_Radius = 0;
    public AnimationCurve m_RadiusDistrib = null;
    public float m_EndLength = 0;
    public Vector3 m_EndOffset = Vector3.zero;
    public Vector3 m_Gravity = Vector3.zero;
    public Vector3 m_Force = Vector3.zero;
    public List<DynamicBoneCollider> m_Colliders = null;
    public List<Transform> m_Exclusions = null;

    public enum FreezeAxis
    {
        None, X, Y, Z
    }
    /// <summary>
    /// Starts at None, meaning no axis is frozen.
    /// </summary>
    public FreezeAxis m_FreezeAxis = FreezeAxis.None;
    public bool m_DistantDisable = false;
    public Transform m_ReferenceObject = null;
    /// <summary>
    /// Defaults to 20, with m_DistantDisable false and m_ReferenceObject null.
    /// </summary>
    public float m_DistanceToObject = 20;
    /// <summary>
    /// Has no initializer, so it starts as the enum's zero value.
    /// </summary>
    public HDAvatarEditer.DBONEQUELITY quality;
}
