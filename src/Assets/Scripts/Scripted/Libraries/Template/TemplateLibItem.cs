/*
 * Turns a template's sparse obstacle and boost lists into fixed 3 by 6 grids.
 */
using UnityEngine;

/// <summary>
/// Template lib item.
/// </summary>

[System.Serializable]
public class TemplateLibItem : BaseLibItem 
{
	[SerializeField]
	public Template template;

    public void ReverseTemplate()
    {
        template.obstaclesReverse = new int[3, 6];
        template.boostsReverse = new int[3, 6];

		foreach (Garmerel.Extension.SArray obstacle in template.obstacles)
		{
			// 5 - h flips the rows, so an entry at height 0 lands in row 5 and one at height 5 in
			// row 0. Width must be 0 to 2, and unlisted cells stay 0.
			template.obstaclesReverse[obstacle.width, 5 - obstacle.height] = obstacle.val;
		}
		foreach (Garmerel.Extension.SArray boost in template.boosts)
		{
			template.boostsReverse[boost.width, 5 - boost.height] = boost.val;
		}
    }
}
