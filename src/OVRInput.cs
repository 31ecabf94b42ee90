using UnityEngine;

/// <summary>
/// Generic callback
/// </summary>
public delegate void OVRCallback();

/// <summary>
/// More specialized callback
/// </summary>
public delegate void OVRCallback<T>(T arg1);

/// <summary>
/// More specialized callback
/// </summary>
public delegate void OVRCallback<T, U>(T arg1, U arg2);

/// <summary>
/// More specialized callback
/// </summary>
public delegate void OVRCallback<T, U, V>(T arg1, U arg2, V arg3);
