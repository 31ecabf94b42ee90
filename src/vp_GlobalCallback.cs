using UnityEngine;

/// <summary>
/// the general idea here is to create delegates that mimic generic
/// event callback forms, but with C# conventions involving events.
/// it is not recommended to remove the suffix "Callback" because it
/// keeps the file list neatly organized and clearly different from
/// other similar delegates that might have relevance in the project.
/// </summary>
public delegate void vp_GlobalCallback();
/// <summary>
/// Return-value versions end with R as the last type parameter, after the argument types.
/// </summary>
public delegate R vp_GlobalCallbackReturn<R>();

public delegate void vp_GlobalCallback<T>(T arg1);
public delegate R vp_GlobalCallbackReturn<T, R>(T arg1);

public delegate void vp_GlobalCallback<T, U>(T arg1, U arg2);
public delegate R vp_GlobalCallbackReturn<T, U, R>(T arg1, U arg2);

public delegate void vp_GlobalCallback<T, U, V>(T arg1, U arg2, V arg3);
public delegate R vp_GlobalCallbackReturn<T, U, V, R>(T arg1, U arg2, V arg3);
