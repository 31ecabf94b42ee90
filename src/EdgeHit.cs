using UQuaternion = UnityEngine.Quaternion;
using UVector3 = UnityEngine.Vector3;

/// <summary>
/// Defines the point on an edge that should be split.
/// </summary>
public struct EdgeHit {
	/// <summary>
	/// From 0 to 1, how far along the edge (on its current line) does this split point lie.
	/// The left side (<see cref="splitA"/>) is dependent upon this being larger than 0, and
	/// the right side (<see cref="splitB"/>) is dependent upon this being smaller than 1.
	/// </summary>
	public float scalar;
	
	/// <summary>
	/// When the left side of this edge gets split, this is the configuration of the edge to use.
	/// </summary>
	public Edge splitA;
	
	/// <summary>
	/// When the right side of this edge gets split, this is the configuration of the edge to use.
	/// </summary>
	public Edge splitB;
}
