/*
 * Cuts a block in two along its longer side, with equal sides cutting vertically, at a fraction
 * drawn from the curve. The original keeps one part and the other part becomes a new block of the
 * same height.
 */
using UnityEngine;
using System;

public class BackgroundBlocksModuleDivide : BackgroundBlocksModule
{
	[SerializeField]
	private AnimationCurve oneSideSizePercent;

	public override bool Execute( BackgroundBlocks.Block block, BackgroundBlocks backgroundBlocks )
	{
		float percent = oneSideSizePercent.Evaluate( UnityEngine.Random.value );
		
		var original = block.Rect;
		var one = original;
		var two = original;
		
		if( original.width > original.height )
		{
			var width = original.width;
			one.width = width * percent;
			two.width = width * ( 1 - percent );
			
			// For example, width 10 and percent 0.3 give widths 3 and 7. The centers become c -
			// 3.5 and c + 1.5, so the parts span c-5..c-2 and c-2..c+5.
			one.center = original.center - Vector2.right * two.width / 2;
			two.center = original.center + Vector2.right * one.width / 2;
		}
		else
		{
			var height = original.height;
			one.height = height * percent;
			two.height = height * ( 1 - percent );
			
			// In the vertical case the first part is the upper one and stays with the original
			// block.
			one.center = original.center + Vector2.up * two.height / 2;
			two.center = original.center - Vector2.up * one.height / 2;
		}

		block.Rect = one;
		backgroundBlocks.AddBlock( new BackgroundBlocks.Block( two, block.Height, backgroundBlocks ) );
	
		return true;
	}
}
