/*
 * Builds a background out of extruded rectangular blocks. An initial-creation component fills
 * Blocks. Weighted random picks among the enabled BackgroundBlocksModule children then rework the
 * first block again and again, and the list is re-sorted after each change. Each group of
 * overlapping, connected blocks then gets one shared color. Finally every block's faces are
 * written through a reused CachedMeshCreator into the MeshFilter's shared mesh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class BackgroundBlocks : Background
{
	[SerializeField]
	private BackgroundBlocksInitialCreation initialCreation;
	
	[SerializeField]
	private float blockHeight = 1;
	[SerializeField]
	private float spacing = 0.1f;
	
	[SerializeField]
	private BetweenFloat blacknessPercent;
	
	[SerializeField]
	private float zeroHeight;

	/// <summary>
	/// This caps how many modules are applied. The loop stops sooner once the first block in the
	/// list is locked.
	/// </summary>
	[SerializeField]
	private int iterations = 10;
	
	public List<Block> Blocks
	{
		get;
		private set;
	}
	
	public float BlockHeight
	{
		get
		{
			return blockHeight;
		}
	}
	
	CachedMeshCreator cachedMeshCreator;
	
	BackgroundPartNoise backgroundPartNoise;
	
	protected override void RefreshInternal()
	{
		// This color only feeds the optional noise texture. Block colors come from GetBlockColor
		// further down.
		Color color = colorGenerator.Randomize();
		
		backgroundPartNoise = GetComponent<BackgroundPartNoise>();
		if( backgroundPartNoise != null )
		{
			backgroundPartNoise.CreateNoiseTexture( color, Color.black );
		}

		// Clearing the list drops the blocks from any earlier refresh before initialCreation adds
		// the new set.
		if( Blocks == null )
		{
			Blocks = new List<Block>();
		}
		else
		{
			Blocks.Clear();
		}
	
		initialCreation.Execute( this );
		
		// Passing false skips inactive children, and the Where clause also drops disabled modules.
		// Only these modules count toward the weight total.
		var modules = GetComponentsInChildren<BackgroundBlocksModule>( false )
			.Where( module => module.enabled ).ToArray();
		
        if( modules.Length > 0 )
        {
            var totalWeigth = modules.Sum( module => module.Weight );
            
            for( int i = 0, iCount = iterations; i < iCount; i ++ )
            {
                // Blocks must not be empty here. After a sort, locked blocks sit last, so a locked
                // first block means every block is locked and nothing is left to work on.
                var block = Blocks[ 0 ];
                if( block.Locked )
                {
                    break;
                }
                
                // This is a weighted pick. For example, with weights 1 and 3 the total is 4. A
                // roll of 2.5 becomes 1.5 after the first module and -1.5 after the second, so the
                // second module runs.
                float random = UnityEngine.Random.Range( 0f, totalWeigth );
        
                for( int j = 0; j < modules.Length; j ++ )
                {
                    var module = modules[ j ];
                    random -= module.Weight;
                    
                    if( random <= 0 )
                    {
                        // The list is re-sorted only when the module reports a change. After a
                        // false return the same first block is tried again on the next iteration,
                        // possibly with a different module.
                        if( module.Execute( Blocks[ 0 ], this ) )
                        {
                            Blocks.Sort( BlockComparison );
                        }
                        
                        break;
                    }
                }
            }
        }
        
        // A block that already has a color was reached from an earlier block in its group, so it
        // is skipped. Each group gets a single GetBlockColor result.
        foreach( var block in Blocks )
        {
        	if( block.Color != null )
        	{
        		continue;
        	}

        	ColorConnectedBlocks( block, GetBlockColor() );
        }
        
        if( cachedMeshCreator == null )
        {
        	cachedMeshCreator = new CachedMeshCreator( Blocks.Count * 10, Blocks.Count * 40 );
       	}
       	else
       	{
       		cachedMeshCreator.Clear( true );
       	}
       	
        RefreshMesh();
	}
	
	/// <summary>
	/// Depth-first flood fill over ConnectedBlocks. The recursion depth can grow as large as the
	/// group, and blocks already colored stop the spread.
	/// </summary>
	void ColorConnectedBlocks( Block block, Color blockColor )
	{
    	block.Color = blockColor;
    	
    	for( int i = 0; i < block.ConnectedBlocks.Count; i ++ )
    	{
    		var connectedBlock = block.ConnectedBlocks[ i ];
    		if( connectedBlock.Color != null )
    		{
    			continue;
    		}
    		
    		ColorConnectedBlocks( connectedBlock, blockColor );
    	}
	}
	
	/// <summary>
	/// Unlocked blocks come before locked ones. Unlocked blocks are ordered by BiggerSide from
	/// largest to smallest, for example sizes 4 and 2 give -(4.CompareTo(2)) = -1, so the 4 comes
	/// first. Two locked blocks compare as equal.
	/// </summary>
	int BlockComparison( Block a, Block b )
	{
        if( a.Locked == b.Locked )
        {
            if( a.Locked )
            {
                return 0;
            }
            return -a.BiggerSide.CompareTo( b.BiggerSide );
        }
        else
        {
            return a.Locked ? 1 : -1;
        }
	}
	
	public void AddBlock( Block block )
	{
		Blocks.Add( block );
	}
	
	public Color GetBlockColor()
	{
		// This is the generator's base color, varied by a blackness percent drawn at random from
		// blacknessPercent.
		return colorGenerator.GetBaseColor( blacknessPercent.Random );
	}

	void RefreshMesh()
	{
		foreach( var block in Blocks )
		{
			block.AddOrUpdate( cachedMeshCreator );
		}


		var filter = GetComponent<MeshFilter>();
		// A mesh is created only on the first run. Later runs pass the existing shared mesh to
		// UpdateMesh and store whatever it returns.
		if( filter.sharedMesh == null )
		{
			filter.sharedMesh = new Mesh();
		}
        filter.sharedMesh = cachedMeshCreator.UpdateMesh( filter.sharedMesh );
        
        cachedMeshCreator.Clear( false );
	}

    /// <summary>
    /// A rectangle in the XY plane, extruded along Z. It keeps its parent to read that parent's
    /// spacing and zeroHeight.
    /// </summary>
    public class Block
    {
        public Block( Rect rect, float height, BackgroundBlocks parent, float z = 0 )
        {
            Rect = rect;
            Height = height;
			this.parent = parent;            
			Z = z;
			ConnectedBlocks = new List<Block>();
        }
		
		private BackgroundBlocks parent;

		public Rect Rect { get; set; }

		public float Height { get; set; }
		         
		public float Z { get; set; }
		
		public bool Locked { get; set; }
		
		public Color? Color { get; set; }
				        
		public List<Block> ConnectedBlocks { get; private set; }
		
		public void AddOrUpdate( CachedMeshCreator cachedMeshCreator )
        {
			var middle = ( Vector3 )Rect.center;
			// Each half-extent shrinks by spacing, so a block of width 2 with spacing 0.1 spans
			// ±0.9 around its center. Two touching blocks end up 2 × spacing apart.
			var xOffset = new Vector3( Rect.width / 2 - parent.spacing, 0 ); 
			var yOffset = new Vector3( 0, Rect.height / 2 - parent.spacing );
			
			// The base sits at z = -(zeroHeight + Z), and the high corners end up at z = -(Z +
			// Height). For example, Z 0, Height 1 and zeroHeight 0.5 put the base at -0.5 and the
			// top at -1. zeroHeight only moves the base.
			var zOffset = new Vector3( 0, 0, parent.zeroHeight + Z ); 
			var height = new Vector3( 0, 0, -parent.zeroHeight + Height );
         
			var leftDown = middle - xOffset + yOffset - zOffset;
			var rightDown = middle + xOffset + yOffset - zOffset;
			var rightUp = middle + xOffset - yOffset - zOffset;
			var leftUp = middle - xOffset - yOffset - zOffset;
			
			var leftDownHigh = leftDown - height;
			var rightDownHigh = rightDown - height;
			var rightUpHigh = rightUp - height;
			var leftUpHigh = leftUp - height;

			//Up
			AddQuad( cachedMeshCreator, leftDown, rightDown, rightDownHigh, leftDownHigh, Vector3.up );

			//Right
			AddQuad( cachedMeshCreator, rightDown, rightUp, rightUpHigh, rightDownHigh, Vector3.right );
			
			//Down
			AddQuad( cachedMeshCreator, rightUp, leftUp, leftUpHigh, rightUpHigh, Vector3.down );
			
			//Left
			AddQuad( cachedMeshCreator, leftUp, leftDown, leftDownHigh, leftUpHigh, Vector3.left );

			//Back
			AddQuad( cachedMeshCreator, leftDownHigh, rightDownHigh, rightUpHigh, leftUpHigh, Vector3.back );
		}

		private void AddQuad( CachedMeshCreator cachedMeshCreator, Vector3 a, Vector3 b, Vector3 c, Vector3 d, Vector3 normal )
		{
			// A block that never received a color is drawn white.
			Color color = Color == null ? UnityEngine.Color.white : ( Color )Color;
			var i1 = cachedMeshCreator.CreateOrUpdateVertex( a, normal, color );
			var i2 = cachedMeshCreator.CreateOrUpdateVertex( b, normal, color );
			var i3 = cachedMeshCreator.CreateOrUpdateVertex( c, normal, color );
			var i4 = cachedMeshCreator.CreateOrUpdateVertex( d, normal, color );
			cachedMeshCreator.AddOrUpdateQuad( i1, i2, i3, i4, true );
		}

        public float BiggerSide
        {
            get
            {
                return Mathf.Max( Rect.width, Rect.height );
            }
        }

        public float SmallerSide
        {
            get
            {
                return Mathf.Min( Rect.width, Rect.height );
            }
        }
    }
}
