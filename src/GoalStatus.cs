/// <summary>
/// A goal starts inactive, becomes active when first processed and ends completed or failed.
/// </summary>
public enum GoalStatus {
	inactive,
	active,
	completed,
	failed
}
