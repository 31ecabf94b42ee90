using System.Runtime.CompilerServices;

/// <summary>
/// this lets us specify whether something should give warnings
/// at the console if it fails to call or respond to an event
/// via a function that specify this flag (optional).
/// </summary>
public enum vp_GlobalEventMode
{
    /// <summary>
    /// The default value is 0, so an unset mode means no listener is required.
    /// </summary>
    DONT_REQUIRE_LISTENER = 0,
    REQUIRE_LISTENER = 1
}
