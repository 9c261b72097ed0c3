/// <summary>
/// Where the player is in stepping over a low obstacle (PlayerDirection): not at all, lifting over
/// it, or just past it, which is held for a short while before going back to None.
/// </summary>
public enum StepOverState { None, SteppingOver, FinishedSteppingOver }
