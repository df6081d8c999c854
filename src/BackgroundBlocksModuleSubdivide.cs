/*
 * Slices a block along its longer side into a random number of equal parts, taken inclusively from
 * subdivisionCount. The original keeps the first slice and each remaining slice becomes a new
 * block of the same height. A count of 1 leaves the rectangle as it was, but Execute still reports
 * a change.
 */
using UnityEngine;

public class BackgroundBlocksModuleSubdivide : BackgroundBlocksModule
{
	[SerializeField]
	private BetweenInt subdivisionCount = new BetweenInt( 2, 4 );
	
	public override bool Execute( BackgroundBlocks.Block block, BackgroundBlocks backgroundBlocks )
	{
		int count = subdivisionCount.RandomInclusive;
		
		var original = block.Rect;
		var result = original;

		var offset = new Vector2();
		if( original.width > original.height )
		{
			result.width = original.width / count;
			result.x = original.x;
			offset.x = original.width / count;
		}
		else
		{
			result.height = original.height / count;
			result.y = original.y;
			offset.y = original.height / count;
		}
		
		block.Rect = result;
		for( int i = 1; i < count; i ++ )
		{
			// Each step moves the slice one slice-width further. For example, width 9 and count 3
			// put slices at x, x+3 and x+6.
			result.center += offset;
			backgroundBlocks.AddBlock( new BackgroundBlocks.Block( result, block.Height, backgroundBlocks ) );
		}
		
		return true;
	}
}
