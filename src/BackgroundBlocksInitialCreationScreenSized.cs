/*
 * Adds one block that covers the screen's world-space area, enlarged through GetScreenWorldSize
 * with overflow. The block is centered on the origin and uses the parent's block height.
 */
using UnityEngine;

public class BackgroundBlocksInitialCreationScreenSized : BackgroundBlocksInitialCreation
{
	[SerializeField]
	float overflow;
	
    public override void Execute(BackgroundBlocks backgroundBlocks)
    {
		BackgroundSupport support = BackgroundSupport.Instance;

		float width;
		float height;
		support.GetScreenWorldSize( out width, out height, overflow );

        float withHalf = width / 2;
        float heightHalf = height / 2;

        backgroundBlocks.AddBlock( new BackgroundBlocks.Block(
                new Rect( -withHalf, -heightHalf, width, height ), backgroundBlocks.BlockHeight, backgroundBlocks ) );
    }
}
