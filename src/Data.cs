/*
 * Inspector-editable spawn entry: an object, which axes to scale randomly, and the scale range.
 */
using System;
using UnityEngine;

[Serializable]
public class Data{
    public Transform m_transform;
    public bool ApplyOnX, ApplyOnY, ApplyOnZ;
    public float Scale_Min = 1f, Scale_Max = 1f;
}
