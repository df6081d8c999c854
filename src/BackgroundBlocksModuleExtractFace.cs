/*
 * Insets a block by border on all sides and adds the inset rectangle as a new block that is taller
 * by addHeight. The original is locked, which sorts it last. Blocks whose smaller side is below 2
 * × border + minResultSize are rejected, so border 1 with minResultSize 1 needs at least 3.
 */
using UnityEngine;

public class BackgroundBlocksModuleExtractFace : BackgroundBlocksModule
{
	[SerializeField]
	private float border = 1;
	
	[SerializeField]
	private float addHeight = 1;
	
	[SerializeField]
	private float minResultSize = 1;

	public override bool Execute( BackgroundBlocks.Block block, BackgroundBlocks backgroundBlocks )
	{
		if( block.SmallerSide < ( border * 2 + minResultSize ) )
		{
			return false;
		}
		
		var original = block.Rect;
		var result = new Rect();
		
		result.width = original.width - border * 2;
		result.height = original.height - border * 2;			
		result.center = original.center;

		block.Locked = true;
		backgroundBlocks.AddBlock( new BackgroundBlocks.Block( result, block.Height + addHeight, backgroundBlocks ) );
		return true;
	}
}
