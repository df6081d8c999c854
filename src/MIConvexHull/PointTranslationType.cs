namespace MIConvexHull
{
    /// <summary>
    /// Determines the handling of vertices that are outside of the point cloud.
    /// </summary>
    public enum PointTranslationType
    {
        /// <summary>
        /// None leaves outside vertices as they are; TranslateInternal applies translation.
        /// </summary>
        None,
        TranslateInternal
    }
}
