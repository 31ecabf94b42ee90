using UnityEngine;
using UVector3 = UnityEngine.Vector3;

/// <summary>
/// Defines how to compute the converolution.
/// </summary>
public enum ConvoModes {
	/// <summary>
	/// Computes the diffuse convolution, which follows Lambertian reflection.
	/// </summary>
	Diffuse,
	/// <summary>
	/// Computes the specular convolution, which uses the Blinn-Phong model for specular reflection.
	/// </summary>
	Specular
};
