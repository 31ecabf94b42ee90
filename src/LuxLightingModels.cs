using VERTEX = UnityEngine.Vector4;
using Texture = UnityEngine.Texture;
using Texture2D = UnityEngine.Texture2D;
using Texture3D = UnityEngine.Texture3D;

/// <summary>
/// The method used to compute specular lighting.
/// </summary>
public enum LuxLightingModels {
	/// <summary>
	/// Implementes specular lighting by using the same mechanism as
	/// the original Phong lighting model, except the highlight is
	/// computed using the half vector.
	/// </summary>
	BlinnPhong,
	/// <summary>
	/// Implements specular lighting using Cook-Torrence's Beckmann
	/// distribution algorithm. This involves a convolution on a cube map.
	/// </summary>
	CookTorrence
};
