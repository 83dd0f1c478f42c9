/*
 * Turns a template's sparse obstacle and boost lists into full grids sized width by height.
 */
using UnityEngine;

/// <summary>
/// Template lib item.
/// </summary>

[System.Serializable]
public class GTemplateLibItem : BaseLibItem 
{
    [SerializeField]
    public int width;
    
    [SerializeField]
    public int height;

	[SerializeField]
	public Template template;

    public void ReverseTemplate()
    {
        template.obstaclesReverse = new int[width, height];
        template.boostsReverse = new int[width, height];

        foreach (Garmerel.Extension.SArray obstacle in template.obstacles)
        {
            // Row height-1-h flips the grid: with height 6, an entry at height 0 goes to row 5.
            // Unlisted cells stay 0, and coordinates outside the grid throw.
            template.obstaclesReverse[obstacle.width, height - 1 - obstacle.height] = obstacle.val;
        }
        foreach (Garmerel.Extension.SArray boost in template.boosts)
        {
            template.boostsReverse[boost.width, height - 1 - boost.height] = boost.val;
        }
    }
}
