/// <summary>
/// A set of quality constants that indicate the quality of water rendering.
/// </summary>
public enum WaterQuality {
	/// <summary>
	/// Highest quality; render the reflection and refraction at a higher
	/// resolution than is used for screen-space rendering.
	/// </summary>
	High = 2,
	/// <summary>
	/// Medium quality; render the reflection and refraction at the same
	/// resolution as the screen-space rendering.
	/// </summary>
	Medium = 1,
	/// <summary>
	/// Low quality; render the reflection and refraction at a lower
	/// resolution than is used for screen-space rendering.
	/// </summary>
	Low = 0
};
