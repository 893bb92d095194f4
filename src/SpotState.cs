/// <summary>
/// A ball is pulled to its spot only while the spot is Active; Active is zero, the default value.
/// </summary>
public enum SpotState {
	Active,
	Animating,
}
