namespace DrateNo.Data
{
    /// <summary>
    /// Operation applied to a cube update's source cell; sent as its number.
    /// </summary>
    public enum CubeUpdateOperationType : int
    {
        /// <summary>
        /// Writes the source value to the source cell as it is.
        /// </summary>
        Set = 0
    }
}
