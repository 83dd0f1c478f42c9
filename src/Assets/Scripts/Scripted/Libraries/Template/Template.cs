using System.Collections.Generic;
using Garmerel.Extension;

/// <summary>
/// Template: cells and boosts of a block.
/// </summary>
[System.Serializable]
public class Template
{
	public List<SArray> obstacles;
	public List<SArray> boosts;
	public int[,] obstaclesReverse;
	public int[,] boostsReverse;
}

namespace Garmerel.Extension
{
	[System.Serializable]
	public struct SArray
	{
		public int width;
		public int height;
		public int val;
	}
}
