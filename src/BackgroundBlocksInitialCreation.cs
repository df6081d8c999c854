using UnityEngine;

public abstract class BackgroundBlocksInitialCreation : MonoBehaviour
{
    /// <summary>
    /// Must add at least one block, because the generation loop reads Blocks[0].
    /// </summary>
    public abstract void Execute( BackgroundBlocks backgroundBlocks );
}
