using UHideInInspector = UnityEngine.HideInInspector;
using UMesh = UnityEngine.Mesh;
using UMeshFilter = UnityEngine.MeshFilter;
using UVector3 = UnityEngine.Vector3;

/// <summary>
/// Which kind of hull should be built.
/// </summary>
public enum HullType {
	/// <summary>
	/// The <see cref="FastHull"/>, which is quicker but cannot have vertex colors.
	/// </summary>
	FastHull,
	
	/// <summary>
	/// The <see cref="LegacyHull"/>, which is a bit more time-consuming but less memory intensive.
	/// It can also support vertex colors.
	/// </summary>
	LegacyHull
}

#region IHULL

/// <summary>
/// Defines a shatterable object and how it can be split into two shatterable objects.
/// </summary>
public interface IHull {
	/// <summary>
	/// Whether there mesh is empty - has no triangles.
	/// This is used by <see cref="HullHelper"/> to determine when to retire a hull.
	/// </summary>
	bool IsEmpty { get; }
	
	/// <summary>
	/// Grabs the actual mesh that comprises this hull in local space.
	/// Used by the renderer, now wrapped.
	/// </summary>
	/// <returns>The mesh that represents this hull in world space.</returns>
	UMesh GetMesh();
	
	/// <summary>
	/// Splits this hull into two new hulls, each of which is cut along the same plane.
	/// </summary>
	/// <param name='localPointOnPlane'>
	/// A point in local space that lies on the split plane.
	/// </param>
	/// <param name='localPlaneNormal'>
	/// The normal of the plane on which this hull is being split.
	/// </param>
	/// <param name='fillCut'>
	/// For hulls that may support it, whether the cut should be triangulated to form a face.
	/// </param>
	/// <param name='uvGenerator'>
	/// If triangulation is needed, this function must be non-null and will be queried
	/// repeatedly for UV coordinates on the split plane. It is in the form
	/// (Vector3 position, Vector3 normal), outputting a Vector2. The function is
	/// provided a local position lying on the split plane and the split plane's normal.
	/// </param>
	/// <param name='resultA'>
	/// The first new <see cref="Hull"/> to be created, which will lie left of the plane.
	/// </param>
	/// <param name='resultB'>
	/// The second new <see cref="Hull"/> to be created, which will lie right of the plane.
	/// </param>
	void Split(UVector3 localPointOnPlane, UVector3 localPlaneNormal, bool fillCut, UvMapper uvMapper, out IHull resultA, out IHull resultB);
}
#endregion
