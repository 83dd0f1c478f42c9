namespace BaRunner.Host
{
	/// <summary>LevelScene's objects (GAPS.md section 4).</summary>
	public static class Level
	{
		public static void Build()
		{
			Scenes.Canvas();
		}
	}
}
