/*
 * Fills the screen's world area, widened by overflow on each side, with blocks laid out on a grid
 * of cells. Optional noise marks some cells as filled before any block is placed. The free cells
 * are then visited in random order. Each unfilled cell seeds a block that grows to a random size
 * through neighbouring free cells and is then jittered in position. Blocks whose rectangles
 * overlap are linked both ways as ConnectedBlocks, which BackgroundBlocks later uses to color them
 * as one group.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using LibNoiseUnity;
using LibNoise;

public class BackgroundBlocksInitialCreationIterativeGridFill : BackgroundBlocksInitialCreation
{
	[SerializeField]
	private float cellSize = 1f;

	[SerializeField]
	private float overflow;
	

	[SerializeField]
	private BetweenInt blockSize = new BetweenInt( 2, 6 );
	
	[SerializeField]
	private AnimationCurve blockSizeCurve;
	
	[SerializeField]
	private float extraSizeChance;
	
	[SerializeField]
	private LibNoiseUnity.LNModule preFillGenerator;
	
	[SerializeField]
	private BetweenFloat preFillThreshold;
	
	[SerializeField]
	private bool preFillInvert;
	
	[SerializeField]
	private float offsetXY;
	
	[SerializeField]
	private float offsetZ;
	
	private BackgroundBlocks backgroundBlocks;
	/// <summary>
	/// True marks a cell as taken, either by the noise pre-fill or by a block that has already been
	/// grown.
	/// </summary>
	private bool[ , ] filledCells;
	
    public override void Execute( BackgroundBlocks backgroundBlocks )
    {
		BackgroundSupport support = BackgroundSupport.Instance;

		float width;
		float height;
		support.GetScreenWorldSize( out width, out height, overflow * 2 );

        // The clamped value is written back into the serialized field, so cellSize never drops
        // below 0.1.
        cellSize = Mathf.Max( cellSize, 0.1f );

        // Rounding up makes the grid cover the whole area. For example, a width of 10.5 with
        // cellSize 1 gives 11 columns.
        int gridWidth = Mathf.CeilToInt( width / cellSize );
        int gridHeight = Mathf.CeilToInt( height / cellSize );

        this.backgroundBlocks = backgroundBlocks;
        filledCells = new bool[ gridWidth, gridHeight ];
        
        LibNoise.IModule generator = null;
        // Noise pre-fill only happens when a generator is assigned and the threshold range is
        // positive.
        if( preFillGenerator != null && preFillThreshold.Range > 0 )
        {
        	generator = preFillGenerator.CreateModule();
        }

        float maxSize = Mathf.Max( gridWidth, gridHeight );

        List<Vector2i> freeCells = new List<Vector2i>();

        for( int i = 0; i < gridWidth; i ++ )
        {
            for( int j = 0; j < gridHeight; j ++ )
            {
                if( generator != null )
                {
                    // The noise is sampled at each cell's center. Both axes are divided by the
                    // larger grid side to keep the aspect ratio, and Y is flipped. The result is
                    // then mapped to value / 2 + 0.5, so -1 becomes 0 and 1 becomes 1.
                    var value = ( float )( generator.GetValue( ( i + 0.5f ) / maxSize, ( gridHeight - ( j + 0.5f ) ) / maxSize, 0 ) / 2f ) + 0.5f;
                    // When preFillInvert is false, values inside the threshold range fill the
                    // cell. When it is true, values outside the range fill it.
                    if( preFillInvert != preFillThreshold.IsInRange( value ) )
                    {
                        filledCells[ i, j ] = true;
                        continue ;
                    }
                }

                freeCells.Add( new Vector2i( i, j ) );
            }
        }

        // Using these half sizes as the start position centers the grid on the world origin.
        float withHalf = gridWidth / 2f * cellSize;
        float heightHalf = gridHeight / 2f * cellSize;

        while( freeCells.Count > 0 )
        {
            int randomIndex = UnityEngine.Random.Range( 0, freeCells.Count );

            Vector2i randomCell = freeCells[ randomIndex ];
            freeCells.RemoveAt( randomIndex );

            // Cells covered by an earlier block's growth are still in the list, so they are
            // skipped here.
            if( filledCells[ randomCell.X, randomCell.Y ] )
            {
                continue;
            }

            int desiredSizeX = GetRandomBlockSize();
            int desiredSizeY = GetRandomBlockSize();

            CreateNewBlock( randomCell.X, randomCell.Y, desiredSizeX, desiredSizeY, -withHalf, -heightHalf );
        }
    }
    
	int GetRandomBlockSize()
	{
		// The curve output is scaled by Range + 1, truncated, and added to From. For example, From
		// 2, Range 4 and a curve value of 0.5 give 2 + (int)2.5 = 4.
		return blockSize.From + ( int )( ( blockSize.Range + 1 ) * blockSizeCurve.Evaluate( UnityEngine.Random.value ) );
	}
    
    void CreateNewBlock( int cellIndexX, int cellIndexY, int desiredSizeX, int desiredSizeY,
        float blockStartPositionX, float blockStartPositionY )
    {
        int sizeX = 1;
        int sizeY = 1;

        filledCells[ cellIndexX, cellIndexY ] = true;

        // X grows on a coin flip while it is below its target, and always once Y has reached its
        // target. When a growth attempt fails, that axis's target is set to its current size, so
        // the loop always ends.
        while( sizeX < desiredSizeX || sizeY < desiredSizeY )
        {
            if( ( UnityEngine.Random.value < 0.5f && sizeX < desiredSizeX ) || sizeY == desiredSizeY )
            {
                if( CheckAndFill( cellIndexX + sizeX, cellIndexY, 0, 1, sizeY ) )
                {
                    sizeX ++;
                }
                else
                {
                    desiredSizeX = sizeX;
                }
            }
            else
            {
                if( CheckAndFill( cellIndexX, cellIndexY + sizeY, 1, 0, sizeX ) )
                {
                    sizeY ++;
                }
                else
                {
                    desiredSizeY = sizeY;
                }
            }
        }

        // The extra size widens only the rectangle and marks no cells, so such blocks can overlap
        // their neighbours.
        if( UnityEngine.Random.value < extraSizeChance )
        {
            sizeX ++;
        }

        if( UnityEngine.Random.value < extraSizeChance )
        {
            sizeY ++;
        }
		
		var randomCirclePoint = UnityEngine.Random.insideUnitCircle;
		// The position is jittered by up to offsetXY inside a circle, and Z gets a random value
		// within ±offsetZ that becomes the block's Z.
		var offset = ( Vector3 )randomCirclePoint * offsetXY + Vector3.forward * UnityEngine.Random.Range( -offsetZ, offsetZ );

        var rect = new Rect( blockStartPositionX + cellIndexX * cellSize + offset.x,
            blockStartPositionY + cellIndexY * cellSize + offset.y,
            sizeX * cellSize,
            sizeY * cellSize );

        var block = new BackgroundBlocks.Block( rect, backgroundBlocks.BlockHeight, backgroundBlocks, offset.z );

        // Overlap here includes the extra size and jitter. Links go both ways so that coloring
        // spreads across the whole group.
        foreach( var parentBlock in backgroundBlocks.Blocks )
        {
        	if( parentBlock.Rect.Overlaps( rect ) )
        	{
        		parentBlock.ConnectedBlocks.Add( block );
        		block.ConnectedBlocks.Add( parentBlock );
        	}
        }

        backgroundBlocks.AddBlock( block );
    }

    bool CheckAndFill( int startX, int startY, int directionX, int directionY, int count )
    {
        int curX = startX;
        int curY = startY;

        // Two passes make this all-or-nothing: the first pass checks every cell, and cells are
        // filled only if none is taken. Only upper bounds are checked, because the starts grow
        // from valid indices.
        for( int i = 0; i < count; i ++ )
        {
            if( curX >= filledCells.GetLength( 0 ) || curY >= filledCells.GetLength( 1 ) )
            {
                return false;
            }

            if( filledCells[ curX, curY ] )
            {
                return false;
            }

            curX += directionX;
            curY += directionY;
        }

        curX = startX;
        curY = startY;

        for( int i = 0; i < count; i ++ )
        {
            filledCells[ curX, curY ] = true;

            curX += directionX;
            curY += directionY;
        }

        return true;
    }

    [StructLayout( LayoutKind.Sequential )]
    private struct Vector2i
    {
        public Vector2i( int x, int y )
            : this()
        {
            X = x;
            Y = y;
        }

        public int X
        {
            get;
            private set;
        }

        public int Y
        {
            get;
            private set;
        }
    }
}
