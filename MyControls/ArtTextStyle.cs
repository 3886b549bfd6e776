namespace MyControls
{
    /// <summary>
    /// None is zero, so an unset style field means plain text.
    /// </summary>
    public enum ArtTextStyle
    {
        /// <summary>
        /// Nessuno
        /// </summary>
        None,
        /// <summary>
        /// Bordo
        /// </summary>
        Border,
        /// <summary>
        /// Rilievo
        /// </summary>
        Relievo,
        /// <summary>
        /// Forma
        /// </summary>
        Forme
    }
}
