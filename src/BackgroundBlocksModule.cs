/*
 * Base class for the block operations that BackgroundBlocks picks in proportion to Weight. Execute
 * returns whether the block list changed and needs re-sorting.
 */
using UnityEngine;

public abstract class BackgroundBlocksModule : MonoBehaviour
{
	[SerializeField]
	private float weight = 1;
	
	public float Weight
	{
		get
		{
			return weight;
		}
	}
	
    public abstract bool Execute( BackgroundBlocks.Block block, BackgroundBlocks backgroundBlocks );
	
    void Start()
    {
    }
}
