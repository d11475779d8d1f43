/// <summary>
/// Information shared by the level's objects.
/// </summary>
public class S_Level_Info
{
	#region Cheese
	/// <summary>
	/// Where the cheese and its machine are. The value is also the speed of the machine animations
	/// (S_Brick_Manager.SetEnviromentAnimationSpeed): no cheese - the machine stands still, the cheese out - normal speed,
	/// and every bulb lit by a mouse pressing its button at the cheese makes it run faster.
	/// Saved as an int in the undo states (S_LevelState.CheeseInfo).
	/// </summary>
	public enum CheeseState
	{
		No_Cheese = 0,
		Cheese_Out = 1,
		One_Bulb = 2,
		Two_Bulbs = 3,
		Three_Bulbs = 4
	}
	#endregion
}
